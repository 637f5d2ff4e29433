using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using x.common.WPF.Controls.Flyouts;
using x.common.WPF.Controls.Internal;

namespace x.common.WPF.Controls.Validation
{
    /// <summary>
    /// Blase unter einem ungültigen Control, die seine Validierungsfehler zeigt (siehe ValidationAdorner).
    /// </summary>
    public class ValidationErrorFlyout : NonFocusedFlyoutBase
    {
        public static readonly DependencyProperty ValidationErrorsProperty = DependencyProperty.Register(
            nameof(ValidationErrors), typeof(string[]), typeof(ValidationErrorFlyout), new PropertyMetadata(null));

        public string[] ValidationErrors
        {
            get { return (string[])GetValue(ValidationErrorsProperty); }
            set { SetValue(ValidationErrorsProperty, value); }
        }

        protected override Control GetContent()
        {
            var text = new TextBlock { Foreground = Brushes.DarkRed, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 };
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(nameof(ValidationErrors))
            {
                Source = this,
                Converter = new JoinLinesConverter()
            });
            return new FlyoutContentBubble(text);
        }

        private sealed class JoinLinesConverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => value is string[] lines ? string.Join(Environment.NewLine, lines) : null;

            public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
                => throw new NotSupportedException();
        }
    }
}
