/*
 * Binds a group of RadioButtons to one shared value. Each button carries the value it stands for
 * in ValueForTrue, and ValueBinding, which binds two-way by default, holds the current selection.
 * Checking a button writes its ValueForTrue into its ValueBinding. A change to ValueBinding checks
 * the button when the new value equals its ValueForTrue and unchecks it otherwise. Both defaults
 * are distinct new object instances, so a button with an unset ValueForTrue does not match an
 * unset ValueBinding.
 */
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Tools
{
    public class RadioButtonHelper
    {
        public static readonly DependencyProperty ValueForTrueProperty =
            DependencyProperty.RegisterAttached("ValueForTrue", typeof(object), typeof(RadioButtonHelper), new UIPropertyMetadata(new object(), (d, e) =>
            {
                var rb = d as RadioButton;
                if (rb != null)
                {
                    // Removing before adding keeps a single subscription when ValueForTrue is set
                    // repeatedly; this works because the same static delegate instance is used
                    // every time.
                    rb.Checked -= _checkedEventHandler;
                    rb.Unchecked -= _checkedEventHandler;

                    rb.Checked += _checkedEventHandler;
                    rb.Unchecked += _checkedEventHandler;

                    // Syncs at once, so a button that is already checked pushes its new
                    // ValueForTrue into ValueBinding.
                    RadioButton_CheckedChanged(d, null);
                }
            }));

        private static RoutedEventHandler _checkedEventHandler = new RoutedEventHandler(RadioButton_CheckedChanged);

        public static object GetValueForTrue(RadioButton obj)
        {
            return obj.GetValue(ValueForTrueProperty);
        }

        public static void SetValueForTrue(RadioButton obj, object value)
        {
            obj.SetValue(ValueForTrueProperty, value);
        }

        private static void RadioButton_CheckedChanged(object sender, RoutedEventArgs e)
        {
            var rb = sender as RadioButton;
            if (rb != null)
            {
                // IsChecked is nullable: unchecked and indeterminate states write nothing, so only
                // the checked button sets the shared value.
                if (rb.IsChecked != null && rb.IsChecked.Value)
                {
                    var val = GetValueForTrue(rb);
                    SetValueBinding(rb, val);
                }
            }
        }

        public static readonly DependencyProperty ValueBindingProperty =
            DependencyProperty.RegisterAttached("ValueBinding", typeof(object), typeof(RadioButtonHelper),
                                                new FrameworkPropertyMetadata(new object(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, (d, e) =>
                                                {
                                                    var rb = d as RadioButton;
                                                    if (rb != null)
                                                    {
                                                        // object.Equals handles null and uses the value's
                                                        // own equality, so equal boxed values such as two
                                                        // identical enum values match.
                                                        var isChecked = Equals(e.NewValue, GetValueForTrue(rb));
                                                        // Writing only on a real difference avoids raising
                                                        // Checked or Unchecked again for a state the button
                                                        // already has.
                                                        if (rb.IsChecked != isChecked)
                                                        {
                                                            rb.IsChecked = isChecked;
                                                        }
                                                    }
                                                }));

        public static object GetValueBinding(RadioButton obj)
        {
            return obj.GetValue(ValueBindingProperty);
        }

        public static void SetValueBinding(RadioButton obj, object value)
        {
            obj.SetValue(ValueBindingProperty, value);
        }
    }
}
