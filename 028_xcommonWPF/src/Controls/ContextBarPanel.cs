namespace x.common.WPF.Controls
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Linq;

    /// <summary>
    /// A panel used for the ContextBar. Arranges its sub panels and collapses buttons when space is short.
    /// </summary>
    public class ContextBarPanel : Panel
    {
        /// <summary>
        /// Computes total height and width desired by the children
        /// </summary>
        /// <param name="availableSize">The available Size.</param>
        /// <returns>Size the panel needs.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Filled by InitialMeasureControls with every visible button, in visual order, then
            // sorted for collapsing.
            List<ContextBarButton> buttonsByImportance = new List<ContextBarButton>();

            // Define the Size to pass to the children's Measure() method. Use infinite size in order to see how long the lines need to be.
            Size childrenAvailableSize = new Size(10000, availableSize.Height);

            double totalWidth;
            double maxHeight;
            // Measures every child at its natural width; totalWidth is the sum of the visible
            // items' widths inside the sub panels.
            this.InitialMeasureControls(buttonsByImportance, childrenAvailableSize, out totalWidth, out maxHeight);

            /* If not enough width, collapse buttons with lowest importance*/
            CollapseButtons(availableSize, buttonsByImportance, ref totalWidth);

            /* No room. Eg not room to fit entire "op. worksheet" (no buttons to shrinks).
             Need to collapse it all. Shrink "to zero" first */
            this.ShrinkNonCollapsibleItems(availableSize, ref totalWidth);

            /* Report our size needs only to the extend that space is available.
             * Any overflow will be dealt with in Arrange.
             * Measure our children too, or some of them will be infinite size themselves on WidthFirstLine (eg separators) */
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement uiElement = this.Children[i];
                // Children are measured with a width of 10001, one more than before, so the
                // measure is not skipped as unchanged and the sub panels pick up the new
                // CollapsedWidths.
                uiElement.Measure(new Size(childrenAvailableSize.Width + 1, childrenAvailableSize.Height));
            }

            Size requestedSize = availableSize;
            requestedSize.Width = totalWidth;
            // The panel asks for no more than the available width; anything still too wide is
            // clipped at arrange time.
            if (!double.IsInfinity(availableSize.Width) && requestedSize.Width > availableSize.Width)
            {
                requestedSize.Width = availableSize.Width;
            }

            requestedSize.Height = maxHeight;

            return requestedSize;
        }

        /// <summary>
        /// Try collapsing non-collapsible items to just their image, since no buttons are left to collapse
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <param name="totalWidth">The total width.</param>
        private void ShrinkNonCollapsibleItems(Size availableSize, ref double totalWidth)
        {
            // Two pixels of slack are kept, so shrinking starts when the content comes within 2 of
            // the available width.
            if (totalWidth > availableSize.Width - 2)
            {
                List<FrameworkElement> shrinkableItems = new List<FrameworkElement>();

                /* Look for possible items to shrink */
                for (int i = 0; i < this.Children.Count; i++)
                {
                    if (this.Children[i] is ContextBarSubPanel && this.Children[i].Visibility != Visibility.Collapsed)
                    {
                        ContextBarSubPanel panel = this.Children[i] as ContextBarSubPanel;

                        for (int j = 0; j < panel.Children.Count; j++)
                        {
                            UIElement uiElement = panel.Children[j];

                            /* Don't shrink too small items (ie separators)*/
                            if (uiElement.Visibility == Visibility.Visible && uiElement.DesiredSize.Width > 25 && uiElement is FrameworkElement)
                            {
                                if (!(uiElement is ContextBarButton) || ((ContextBarButton)uiElement).ImageSource == null)
                                {
                                    shrinkableItems.Add((FrameworkElement)uiElement);
                                }
                            }
                        }
                    }
                }

                int itemsLeft = shrinkableItems.Count;

                /* Try shrinking each item until we fit space */
                foreach (FrameworkElement shrinkableItem in shrinkableItems)
                {
                    if (totalWidth <= availableSize.Width - 2)
                    {
                        break;
                    }

                    double previousWidth = shrinkableItem.DesiredSize.Width;
                    // The remaining overflow is split evenly over the items not yet shrunk.
                    // Example: overflow 60 over 3 items takes 20 from this one; if it can only
                    // give less, later items take more.
                    double neededWidth = shrinkableItem.DesiredSize.Width -
                                        System.Math.Floor((totalWidth + 2 - availableSize.Width) / itemsLeft);

                    // 25 is the floor so that no shrunk item ends up narrower than the size limit
                    // used above.
                    if (neededWidth < 25)
                    {
                        neededWidth = 25;
                    }

                    (shrinkableItem.Parent as ContextBarSubPanel).CollapsedWidths[shrinkableItem] = neededWidth;

                    // The running total uses the new width, so later items only make up the
                    // overflow still left.
                    totalWidth = totalWidth - previousWidth + neededWidth;

                    if (shrinkableItem is ContextBarButton)
                    {
                        ((ContextBarButton)shrinkableItem).IsCollapsed = true;
                    }

                    itemsLeft--;
                }
            }
        }

        /// <summary>
        /// Collapse buttons to only be icon
        /// </summary>
        /// <param name="availableSize">Available size.</param>
        /// <param name="buttonsByImportance">Buttons ordered by importance.</param>
        /// <param name="totalWidth">Total width needed without collapsing.</param>
        private static void CollapseButtons(Size availableSize, List<ContextBarButton> buttonsByImportance, ref double totalWidth)
        {
            if (totalWidth > availableSize.Width - 2)
            {
                /* Collapse lowest importance buttons first*/
                buttonsByImportance = buttonsByImportance.OrderBy(b => b.Importance).ThenByDescending(b => b.VisibleButtonIndex).ToList();

                foreach (ContextBarButton button in buttonsByImportance)
                {
                    if (totalWidth <= availableSize.Width - 2)
                    {
                        break;
                    }

                    if (button.ImageSource != null)
                    {
                        double previousWidth = button.DesiredSize.Width;

                        // Set before the width is stored so the tooltip falls back to Text as soon
                        // as the text is hidden.
                        button.IsCollapsed = true;

                        // Collapsed width is the icon plus 10 for padding, plus 12 for a menu
                        // arrow and 18 for a separate menu part. Example: a 16 icon on a menu
                        // button gives 38.
                        double neededWidth = button.ImageSize + 10;
                        if (button.IsMenuButton)
                        {
                            neededWidth += 12;
                        }

                        if (button.IsButtonWithSeparateMenu)
                        {
                            neededWidth += 18;
                        }

                        (button.Parent as ContextBarSubPanel).CollapsedWidths[button] = neededWidth;
                        totalWidth = totalWidth - previousWidth + neededWidth;
                    }
                }
            }
        }

        /// <summary>
        /// Measure controls for default scenario.
        /// </summary>
        /// <param name="buttonsByImportance">Buttons ordered by importance.</param>
        /// <param name="childrenAvailableSize">Available size.</param>
        /// <param name="totalWidth">Total width needed without collapsing and without removing separators.</param>
        /// <param name="maxHeight">Max height needed.</param>
        private void InitialMeasureControls(List<ContextBarButton> buttonsByImportance, Size childrenAvailableSize, out double totalWidth, out double maxHeight)
        {
            totalWidth = 0;
            maxHeight = 0;

            int visibleButtonIndex = 0;

            /* Measure all children, and count total width*/
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];
                if (child is ContextBarSubPanel && !(child.Visibility == Visibility.Collapsed))
                {
                    /* Subpanel is responsible for collapsing buttons and removing double separators.
                     * Clear its state each re-measure */
                    ((ContextBarSubPanel)child).CollapsedWidths.Clear();

                    UIElementCollection elements = ((ContextBarSubPanel)child).Children;
                    UIElement lastVisibleUIElement = null;
                    for (int j = 0; j < elements.Count; j++)
                    {
                        // Remove double separators and leading separators
                        if (elements[j] is ContextBarSeparator)
                        {
                            bool isDouble = false;
                            // A separator right after another visible separator, or with nothing
                            // visible before it, is hidden.
                            if (lastVisibleUIElement == null || lastVisibleUIElement is ContextBarSeparator)
                            {
                                isDouble = true;
                            }
                            else
                            {
                                // Only a separator that stays visible becomes the last visible
                                // item, so runs of separators collapse to one.
                                lastVisibleUIElement = elements[j];
                            }

                            elements[j].Visibility = isDouble ? Visibility.Collapsed : Visibility.Visible;
                        }
                        else if (elements[j].Visibility == Visibility.Visible)
                        {
                            lastVisibleUIElement = elements[j];
                        }

                        if (elements[j] is ContextBarButton)
                        {
                            ContextBarButton button = (ContextBarButton)elements[j];
                            // Every button starts expanded each pass; collapsing later in this
                            // measure sets it again if still needed.
                            button.IsCollapsed = false;
                        }
                    }

                    // Remove last separator. This may throw off Panel.HorizontalAlignment="Right" on ContextBarPanels unless cleared
                    if (lastVisibleUIElement != null && lastVisibleUIElement is ContextBarSeparator)
                    {
                        lastVisibleUIElement.Visibility = Visibility.Collapsed;
                    }
                }

                // A child that is not a sub panel is measured too but does not count toward
                // totalWidth.
                child.Measure(childrenAvailableSize);

                if (child.DesiredSize.Height > maxHeight)
                {
                    maxHeight = child.DesiredSize.Height;
                }

                // Only sum requested space (will be adjusted later if too big)
                if (child is ContextBarSubPanel && !(child.Visibility == Visibility.Collapsed))
                {
                    UIElementCollection baseChildren = ((ContextBarSubPanel)child).Children;
                    for (int j = 0; j < baseChildren.Count; j++)
                    {
                        if (baseChildren[j].Visibility == Visibility.Visible)
                        {
                            if (baseChildren[j] is ContextBarButton)
                            {
                                ContextBarButton button = (ContextBarButton)baseChildren[j];
                                buttonsByImportance.Add(button);
                                // The index counts visible buttons across all sub panels, giving
                                // the left-to-right order used to break importance ties.
                                button.VisibleButtonIndex = visibleButtonIndex;
                                visibleButtonIndex++;
                            }

                            totalWidth += baseChildren[j].DesiredSize.Width;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Arrange UIElements on screen
        /// </summary>
        /// <param name="finalSize">Size for panel to use.</param>
        /// <returns>Actually used size.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            for (int i = 0; i < this.Children.Count; i++)
            {
                UIElement child = this.Children[i];

                Rect requestedPosition;

                if (child is FrameworkElement && ((FrameworkElement)child).HorizontalAlignment == HorizontalAlignment.Right)
                {
                    // Children aligned right are placed flush to the right edge; all others start
                    // at the left edge, so children overlap unless their widths allow otherwise.
                    requestedPosition = new Rect(finalSize.Width - child.DesiredSize.Width, 0, child.DesiredSize.Width, finalSize.Height);
                }
                else
                {
                    requestedPosition = new Rect(0, 0, child.DesiredSize.Width, finalSize.Height);
                }

                child.Arrange(requestedPosition);
            }

            return finalSize;
        }
    }
}
