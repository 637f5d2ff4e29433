/*
 * Builds a combined tooltip from an element's CompositeToolTip and the tooltips of its visual
 * ancestors. Setting the property installs a StackPanel as the element's ToolTip. Each time it
 * opens, ToolTipOpening clears the panel and refills it with the element's own content, then
 * ancestor contents separated by gray lines, until it reaches an ancestor with an ordinary
 * ToolTip. UIElement content is wrapped in Decorators carrying the owner's DataContext and
 * detached again when needed elsewhere, because an element can have only one parent.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Windows = System.Windows.Window;
using Panel = System.Windows.Controls.Panel;

namespace x.common.WPF.Tools
{
    public static class ToolTipHelper
    {
        #region CompositeToolTip

        public static readonly DependencyProperty CompositeToolTipProperty =
            DependencyProperty.RegisterAttached("CompositeToolTip", typeof(object), typeof(ToolTipHelper),
            new PropertyMetadata(null, OnCompositeToolTipChanged));

        public static object GetCompositeToolTip(DependencyObject obj)
        {
            return obj.GetValue(CompositeToolTipProperty);
        }

        public static void SetCompositeToolTip(DependencyObject obj, object value)
        {
            obj.SetValue(CompositeToolTipProperty, value);
        }

        /// <summary>
        /// Unsubscribing before subscribing keeps one handler of each kind when the value changes
        /// from one non-null value to another. An existing StackPanel is kept. Setting null removes
        /// the whole ToolTip, including one assigned separately.
        /// </summary>
        private static void OnCompositeToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement element)
            {
                if (e.NewValue != null)
                {
                    if (!(element.ToolTip is StackPanel))
                    {
                        element.ToolTip = new StackPanel();
                    }

                    element.ToolTipOpening -= ToolTipOpening;
                    element.ToolTipClosing -= ToolTipClosing;

                    element.ToolTipOpening += ToolTipOpening;
                    element.ToolTipClosing += ToolTipClosing;
                }
                else
                {
                    element.ToolTip = null;
                    element.ToolTipOpening -= ToolTipOpening;
                    element.ToolTipClosing -= ToolTipClosing;
                }
            }
        }

        /// <summary>
        /// Each ancestor with a CompositeToolTip adds its part, and the walk continues from it. The
        /// first ancestor with only a plain ToolTip adds that and ends the walk. Example: a button
        /// inside a panel, both with CompositeToolTip, inside a grid with ToolTip "Grid" shows the
        /// button part, a line, the panel part, a line, then a TextBlock reading Grid.
        /// </summary>
        private static void ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (sender is FrameworkElement element && element.ToolTip is StackPanel toolTip)
            {
                toolTip.Children.Clear();

                object compositeToolTip = GetCompositeToolTip(element);
                AddToolTipElement(toolTip, compositeToolTip, element.DataContext);

                FrameworkElement lastElement = element;
                while (true)
                {
                    FrameworkElement parentElement = VisualTreeTools.GetVisualParent<FrameworkElement>(
                        lastElement,
                        false,
                        c => c.ToolTip != null || GetCompositeToolTip(c) != null);

                    if (parentElement == null)
                    {
                        break;
                    }

                    object parentCompositeToolTip = GetCompositeToolTip(parentElement);
                    AddSeparator(toolTip);

                    if (parentCompositeToolTip != null)
                    {
                        AddToolTipElement(toolTip, parentCompositeToolTip, parentElement.DataContext);
                        lastElement = parentElement;
                    }
                    else
                    {
                        AddToolTipElement(toolTip, parentElement.ToolTip, parentElement.DataContext);

                        // A plain UIElement tooltip borrowed from the parent now sits in this
                        // panel's Decorator. The one-shot handler detaches it when the parent's
                        // own tooltip opens, so it can be shown there again. Removing before
                        // adding prevents duplicate handlers across repeated openings.
                        parentElement.ToolTipOpening -= OnParentToolTipOpening;
                        parentElement.ToolTipOpening += OnParentToolTipOpening;
                        break;
                    }
                }
            }
        }

        private static void OnParentToolTipOpening(object sender, ToolTipEventArgs e)
        {
            if (sender is FrameworkElement element)
            {
                element.ToolTipOpening -= OnParentToolTipOpening;
                UnparentElement(element.ToolTip);
            }
        }

        private static void AddSeparator(StackPanel newToolTip)
        {
            newToolTip.Children.Add(new Border
            {
                BorderThickness = new Thickness(0, 1, 0, 0),
                Margin = new Thickness(0, 4.0, 0, 4.0),
                BorderBrush = Brushes.Gray
            });
        }

        /// <summary>
        /// Strings become TextBlocks. UIElements other than ToolTip instances are detached from any
        /// previous Decorator and wrapped in a new one carrying dataContext, so their bindings
        /// resolve against the owning element. Any other value is ignored.
        /// </summary>
        private static void AddToolTipElement(StackPanel newToolTip, object toolTip, object dataContext)
        {
            UIElement element = null;

            if (toolTip is string s)
            {
                element = new TextBlock { Text = s };
            }
            else if (!(toolTip is ToolTip) && toolTip is UIElement e)
            {
                UnparentElement(toolTip);

                // Assigning Child throws if the element still has another parent that
                // UnparentElement could not clear. The error is traced, and that part is left out
                // of the panel.
                try
                {
                    element = new Decorator { DataContext = dataContext, Child = e };
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Fehler in AddToolTipElement: " + ex);
                }
            }

            if (element != null)
            {
                newToolTip.Children.Add(element);
            }
        }

        /// <summary>
        /// Only children that are not FrameworkElements are released on close. UnparentElement
        /// relies on FrameworkElement.Parent, so it could not find their Decorator later.
        /// </summary>
        private static void ToolTipClosing(object sender, ToolTipEventArgs e)
        {
            if (sender is FrameworkElement element && element.ToolTip is StackPanel toolTip)
            {
                UnparentNonFrameworkElementChildren(toolTip);
            }
        }

        private static void UnparentElement(object element)
        {
            if (element is FrameworkElement frameworkElement && frameworkElement.Parent is Decorator decorator)
            {
                decorator.Child = null;
            }
        }

        private static void UnparentNonFrameworkElementChildren(StackPanel stackPanel)
        {
            foreach (object child in stackPanel.Children)
            {
                if (child is Decorator decorator && decorator.Child != null && !(decorator.Child is FrameworkElement))
                {
                    decorator.Child = null;
                }
            }
        }

        #endregion
    }
}
