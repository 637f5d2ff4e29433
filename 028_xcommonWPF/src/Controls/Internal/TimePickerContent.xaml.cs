/*
 * Code-behind for a time picker's flyout content, where an hour spinner and a minute spinner wrap
 * past their ends so values cycle around the clock. Clicking a clock face moves focus to its
 * spinner. Double-clicking a clock item, pressing Return, or clicking the close button closes the
 * flyout attached to this content, if there is one, and marks the event handled.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Tools;

namespace x.common.WPF.Controls.Internal
{
    internal partial class TimePickerContent : UserControl
    {
        public TimePickerContent()
        {
            this.InitializeComponent();
        }

        private void HourSpinner_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Wraps the hour around: stepping down from 0 gives -1, which becomes 23, and stepping
            // up from 23 gives 24, which becomes 0.
            if (this.HourSpinner.Value == -1)
            {
                this.HourSpinner.Value = 23;
            }
            if (this.HourSpinner.Value == 24)
            {
                this.HourSpinner.Value = 0;
            }
        }

        private void MinuteSpinner_ValueChanged(object sender, RoutedEventArgs e)
        {
            // Same wrap for minutes: -1 becomes 59 and 60 becomes 0.
            if (this.MinuteSpinner.Value == -1)
            {
                this.MinuteSpinner.Value = 59;
            }
            if (this.MinuteSpinner.Value == 60)
            {
                this.MinuteSpinner.Value = 0;
            }
        }

        private void HourClock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusHelper.SetFocusTo(this.HourSpinner);
        }

        private void MinuteClock_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FocusHelper.SetFocusTo(this.MinuteSpinner);
        }

        private void Clock_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.OriginalSource is DependencyObject originalSource)
            {
                // Only double-clicks inside an ItemsControl within this content close the flyout;
                // double-clicks elsewhere stay unhandled.
                var itemsControl = originalSource.GetVisualParent<ItemsControl>(true);
                if (itemsControl != null)
                {
                    var parent = itemsControl.GetVisualParent<TimePickerContent>(true);
                    if (parent != null)
                    {
                        var flyoutBase = FlyoutBase.GetFlyout(this);
                        if (flyoutBase != null)
                        {
                            flyoutBase.IsOpen = false;

                            e.Handled = true;
                        }
                    }
                }
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);

            // This runs in the tunneling preview phase, so once Return closes the flyout and is
            // marked handled, the bubbling KeyDown never reaches inner controls.
            if (e.Key == Key.Return)
            {
                var flyout = FlyoutBase.GetFlyout(this);
                if (flyout != null)
                {
                    flyout.IsOpen = false;

                    e.Handled = true;
                }
            }
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            var flyoutBase = FlyoutBase.GetFlyout(this);
            if (flyoutBase != null)
            {
                flyoutBase.IsOpen = false;

                e.Handled = true;
            }
        }
    }
}
