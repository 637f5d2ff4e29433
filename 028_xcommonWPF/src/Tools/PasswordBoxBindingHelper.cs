/*
 * Makes PasswordBox.Password bindable through the attached BindablePassword property and keeps the
 * two values in step in both directions. The property's default is a sentinel string. The first
 * change away from the sentinel hooks the box's PasswordChanged event, so a box whose property is
 * never set gets no handler. A property change writes Password, and typing writes the property
 * back. Each side compares the values before writing, which keeps the two updates from feeding
 * each other endlessly.
 */
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Tools
{
    public class PasswordBoxBindingHelper
    {
        /// <summary>
        /// Sentinel that marks a box as not yet hooked; it is also the registered default value.
        /// </summary>
        private const string DummyPassword = "\0";

        public static readonly DependencyProperty BindablePasswordProperty =
            DependencyProperty.RegisterAttached("BindablePassword", typeof (string), typeof (PasswordBoxBindingHelper),
                                                new FrameworkPropertyMetadata(DummyPassword,
                                                                              FrameworkPropertyMetadataOptions.
                                                                                  BindsTwoWayByDefault,
                                                                              BindablePasswordChanged));

        private static void BindablePasswordChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Direct cast: attaching the property to anything other than a PasswordBox throws
            // here.
            var passwordBox = (PasswordBox) d;
            var oldPwd = (string) e.OldValue;
            if (oldPwd == DummyPassword)
            {
                BindPasswordBox(passwordBox);
            }
            if (passwordBox.Password != (string) e.NewValue)
            {
                passwordBox.Password = (string) e.NewValue;
            }
        }

        public static void SetBindablePassword(PasswordBox element, string value)
        {
            element.SetValue(BindablePasswordProperty, value);
        }

        public static string GetBindablePassword(PasswordBox element)
        {
            return (string) element.GetValue(BindablePasswordProperty);
        }

        private static void BindPasswordBox(PasswordBox element)
        {
            // Removing before adding leaves exactly one subscription, even if this runs more than
            // once for the same box.
            element.PasswordChanged -= PasswordChanged;
            element.PasswordChanged += PasswordChanged;
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            var passwordBox = (PasswordBox) sender;
            if (passwordBox.Password != GetBindablePassword(passwordBox))
            {
                SetBindablePassword(passwordBox, passwordBox.Password);
            }
        }
    }
}
