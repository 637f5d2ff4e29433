using System;
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Controls
{
    /// <summary>
    /// A decorator that's size is limited by its child's size, unlike others which are limited by their parent's size.<para/>
    /// Its purpose is to not extend its parent but to be resized by it.
    /// <para/>Setting any property to <c>true</c> causes the decorator to shrink on a measure(e.g. by column Width="Auto" or IsDropDownOpen = false).<para/>
    /// Their default value is <c>true</c>.
    /// </summary>
    public class ModestDecorator : Decorator
    {
        public static readonly DependencyProperty IsHorizontallyModestProperty
            = DependencyProperty.Register(nameof(IsHorizontallyModest),
            typeof(bool),
            typeof(ModestDecorator),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public bool IsHorizontallyModest
        {
            get => (bool)GetValue(IsHorizontallyModestProperty);
            set => SetValue(IsHorizontallyModestProperty, value);
        }

        public static readonly DependencyProperty IsVerticallyModestProperty
            = DependencyProperty.Register(nameof(IsVerticallyModest),
            typeof(bool),
            typeof(ModestDecorator),
            new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public bool IsVerticallyModest
        {
            get => (bool)GetValue(IsVerticallyModestProperty);
            set => SetValue(IsVerticallyModestProperty, value);
        }

        /// <summary>
        /// Starts at infinity so the first measure is limited only by the constraint.
        /// </summary>
        private Size _lastArrangeSize = new Size(double.PositiveInfinity, double.PositiveInfinity);

        /// <summary>
        /// The child is measured within the last arranged size, but the decorator reports 0 in each
        /// modest direction so the parent alone decides its size. Example: arranged at 200 wide
        /// with a child wanting 300, the child is measured at 200 and 0 width is reported.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            var childSize = base.MeasureOverride(new Size(
                IsHorizontallyModest ? Math.Min(_lastArrangeSize.Width, constraint.Width) : constraint.Width,
                IsVerticallyModest ? Math.Min(_lastArrangeSize.Height, constraint.Height) : constraint.Height));

            return new Size(
                IsHorizontallyModest ? 0 : childSize.Width,
                IsVerticallyModest ? 0 : childSize.Height);
        }

        protected override Size ArrangeOverride(Size arrangeSize)
        {
            // When the arranged size changes in a modest direction, the new size is stored and the
            // child is measured against it before arranging, so it fits the space it actually
            // gets.
            if ((IsHorizontallyModest && _lastArrangeSize.Width != arrangeSize.Width)
                || (IsVerticallyModest && _lastArrangeSize.Height != arrangeSize.Height))
            {
                _lastArrangeSize = arrangeSize;
                base.MeasureOverride(arrangeSize); //In order to work when clipToBounds = false
            }

            return base.ArrangeOverride(arrangeSize);
        }
    }
}
