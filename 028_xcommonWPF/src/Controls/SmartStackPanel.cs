/*
 * Stacks children top to bottom. When their combined desired height exceeds the space, elements
 * taller than an even share are measured again to split what the smaller ones leave.
 * MeasureOverride may record each child's resulting height by index in _exactFractions, and
 * ArrangeOverride then uses those heights instead of desired sizes. Otherwise ArrangeOverride adds
 * the height left over to children marked IsFillingRemainingSpace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// Represents a panel that stacks child elements vertically, shrinks the largest elements when space runs short and lets marked elements fill the remaining space.
    /// </summary>
    public class SmartStackPanel : Panel
    {
        /// <summary>
        /// Heights per child index from the last measure; null unless IsArrangingAtExactFractions,
        /// and filled only when the children overflowed.
        /// </summary>
        private List<double> _exactFractions;

        #region Static fields
        /// <summary>
        /// Provides information about the IsArrangingAtExactFractions dependency property.
        /// </summary>
        public static readonly DependencyProperty IsArrangingAtExactFractionsProperty =
          DependencyProperty.Register("IsArrangingAtExactFractions", typeof(bool), typeof(SmartStackPanel),
          new UIPropertyMetadata(false));

        /// <summary>
        /// Provides information about the IsFillingRemainingSpace attached dependency property.
        /// </summary>
        public static readonly DependencyProperty IsFillingRemainingSpaceProperty =
            DependencyProperty.RegisterAttached("IsFillingRemainingSpace", typeof(bool), typeof(SmartStackPanel), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsParentArrange));
        #endregion Static fields

        #region Properties
        /// <summary>
        /// Gets or sets the IsArrangingAtExactFractions.
        /// </summary>
        public bool IsArrangingAtExactFractions
        {
            get { return (bool)GetValue(IsArrangingAtExactFractionsProperty); }
            set { SetValue(IsArrangingAtExactFractionsProperty, value); }
        }

        /// <summary>
        /// Gets or sets the IsFillingRemainingSpace attached property.
        /// </summary>
        public static bool GetIsFillingRemainingSpace(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFillingRemainingSpaceProperty);
        }

        /// <summary>
        /// Sets the IsFillingRemainingSpace attached property.
        /// </summary>
        public static void SetIsFillingRemainingSpace(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFillingRemainingSpaceProperty, value);
        }

        #endregion Properties

        #region Derived Methods
        protected override Size MeasureOverride(Size availableSize)
        {
            // Resets the recorded heights at every measure, so arrange never reads values from an
            // earlier pass.
            InitializeExactFractions();

            double totalHeight = 0;
            double totalWidth = 0;

            // The even share per child, e.g. 300 / 3 = 100; with no children the loops below do
            // not run.
            double fairHeight = availableSize.Height / InternalChildren.Count;

            foreach (UIElement child in InternalChildren)
            {
                // The first pass offers each child the full available size to learn its natural
                // height.
                child.Measure(availableSize);

                var elementHeight = child.DesiredSize.Height;
                totalHeight += elementHeight;
                totalWidth = Math.Max(totalWidth, child.DesiredSize.Width);
            }

            var exceededHeightAvailable = false;
            // Example: 300 available, children wanting 50, 200 and 250 total 500. The 50 fits its
            // share of 100, leaving 250 for the two big ones.
            if (totalHeight > availableSize.Height)
            {
                exceededHeightAvailable = true;

                var totalHeightLeft = availableSize.Height;
                var numberBigElementsLeft = 0;
                foreach (UIElement child in InternalChildren)
                {
                    var elementHeight = child.DesiredSize.Height;
                    if (elementHeight > fairHeight)
                    {
                        numberBigElementsLeft += 1;
                    }
                    else
                    {
                        totalHeightLeft -= elementHeight;
                    }
                }

                var count = totalHeight - availableSize.Height;
                if (count > 0)
                {
                    // Children are visited from smallest to largest desired height, keeping their
                    // original index. A big element needing less than its share leaves the surplus
                    // to the larger ones after it.
                    foreach (var pair in InternalChildren.Cast<UIElement>().Select((element, index) => new KeyValuePair<int, UIElement>(index, element)).OrderBy(pair => pair.Value.DesiredSize.Height).ToList())
                    {
                        UIElement child = pair.Value;
                        var elementHeight = child.DesiredSize.Height;
                        if (elementHeight > fairHeight)
                        {
                            // In the example, the 200 child gets 250 / 2 = 125, then the 250 child
                            // gets the remaining 125 / 1 = 125, for 50 + 125 + 125 = 300 in all.
                            elementHeight = totalHeightLeft / numberBigElementsLeft;
                            if (UseLayoutRounding)
                            {
                                elementHeight = Math.Round(elementHeight);
                            }
                            // An element never gets more than it asked for, so any surplus stays
                            // in totalHeightLeft for the remaining big elements.
                            if (elementHeight > child.DesiredSize.Height)
                            {
                                elementHeight = child.DesiredSize.Height;
                            }
                            child.Measure(new Size(availableSize.Width, Math.Max(0, elementHeight)));
                            totalHeightLeft -= elementHeight;
                            numberBigElementsLeft -= 1;
                        }
                        // Small elements are recorded at their desired height, big ones at their
                        // reduced height.
                        SetExactFraction(pair.Key, elementHeight);
                    }
                }
            }

            // Width is the widest child only when unbounded; height is capped to the available
            // height when the children overflowed.
            Size desiredSize = new Size(double.IsPositiveInfinity(availableSize.Width) ? totalWidth : availableSize.Width, exceededHeightAvailable ? availableSize.Height : totalHeight);

            return desiredSize;
        }

        /// <summary>
        /// Stores a child's height at its index, padding skipped indices with 0 so the list stays
        /// indexable; does nothing outside exact-fraction mode.
        /// </summary>
        private void SetExactFraction(int index, double childHeight)
        {
            if (_exactFractions != null)
            {
                if (index >= _exactFractions.Count)
                {
                    //fill up the missing elements
                    for (int i = _exactFractions.Count; i < index; i++)
                    {
                        _exactFractions.Add(0);
                    }
                    _exactFractions.Add(childHeight);
                }
                else
                {
                    _exactFractions[index] = childHeight;
                }
            }
        }

        /// <summary>
        /// Creates or empties the list when exact fractions are on, and drops it when they are off.
        /// </summary>
        private void InitializeExactFractions()
        {
            if (IsArrangingAtExactFractions)
            {
                if (_exactFractions == null)
                {
                    _exactFractions = new List<double>();
                }
                else
                {
                    _exactFractions.Clear();
                }
            }
            else
            {
                _exactFractions = null;
            }
        }

        /// <summary>
        /// Places children one below another at full width. Each child's height is its recorded
        /// exact fraction when one exists, else its desired height, plus an equal part of any
        /// leftover height if it fills remaining space.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var pos = 0d;
            var index = 0;
            bool inExactFractionMode = IsArrangingAtExactFractions;

            double heigthWithoutFillUpElements = finalSize.Height;
            int numberOfFillUpElements = 0;
            foreach (UIElement child in InternalChildren)
            {
                // Leftover height is computed from rounded desired heights, so the parts handed
                // out below come out as whole numbers.
                heigthWithoutFillUpElements -= Math.Round(child.DesiredSize.Height);
                // In exact-fraction mode no child counts as filling, so the leftover is never
                // handed out.
                if (GetIsFillingRemainingSpace(child) && !inExactFractionMode)
                {
                    numberOfFillUpElements++;
                }
            }

            foreach (UIElement child in InternalChildren)
            {
                var childHeight = child.DesiredSize.Height;
                if (inExactFractionMode && _exactFractions != null && index < _exactFractions.Count)
                {
                    childHeight = _exactFractions[index];
                }

                if (numberOfFillUpElements > 0 && heigthWithoutFillUpElements > 0 && GetIsFillingRemainingSpace(child))
                {
                    // Math.Round rounds halves to even: a leftover of 201 over two fillers gives
                    // round(100.5) = 100 to the first, then 101 to the last, which takes whatever
                    // remains.
                    var newHeight = Math.Round(heigthWithoutFillUpElements / numberOfFillUpElements);
                    childHeight += newHeight;
                    heigthWithoutFillUpElements -= newHeight;
                    numberOfFillUpElements -= 1;
                }

                // Children are stacked from pos, so heights larger than the final size run past
                // the bottom.
                child.Arrange(new Rect(0, pos, finalSize.Width, childHeight));

                pos += childHeight;
                index++;
            }

            // Always reports the final size it was given, whatever height the children used.
            return new Size(finalSize.Width, finalSize.Height);
        } 
        #endregion Methods
    }
}
