// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit), which no registry serves. Written from
// its caller in 003 (ErpWindow): BusyIndicator with IsBusy and BusyContent, under the toolkit's
// XAML namespace. While IsBusy is set, the content is covered and BusyContent is shown on top.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    public class BusyIndicator : ContentControl
    {
        public static readonly DependencyProperty IsBusyProperty =
            DependencyProperty.Register("IsBusy", typeof(bool), typeof(BusyIndicator), new PropertyMetadata(false));

        public static readonly DependencyProperty BusyContentProperty =
            DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata(null));

        public bool IsBusy
        {
            get { return (bool)GetValue(IsBusyProperty); }
            set { SetValue(IsBusyProperty, value); }
        }

        public object BusyContent
        {
            get { return GetValue(BusyContentProperty); }
            set { SetValue(BusyContentProperty, value); }
        }

        static BusyIndicator()
        {
            // Vorlage: Inhalt, darüber bei IsBusy eine halbdurchsichtige Fläche mit BusyContent
            var raster = new FrameworkElementFactory(typeof(Grid));
            var inhalt = new FrameworkElementFactory(typeof(ContentPresenter));
            inhalt.SetValue(UIElement.IsEnabledProperty, new TemplateBindingExtension(IsBusyProperty) { Converter = new NichtKonverter() });
            raster.AppendChild(inhalt);

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0xFF, 0xFF, 0xFF)));
            overlay.SetValue(UIElement.VisibilityProperty, new TemplateBindingExtension(IsBusyProperty) { Converter = new System.Windows.Controls.BooleanToVisibilityConverter() });
            var text = new FrameworkElementFactory(typeof(ContentPresenter));
            text.SetValue(ContentPresenter.ContentProperty, new TemplateBindingExtension(BusyContentProperty));
            text.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
            text.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
            overlay.AppendChild(text);
            raster.AppendChild(overlay);

            TemplateProperty.OverrideMetadata(typeof(BusyIndicator),
                new FrameworkPropertyMetadata(new ControlTemplate(typeof(BusyIndicator)) { VisualTree = raster }));
        }

        private class NichtKonverter : System.Windows.Data.IValueConverter
        {
            public object Convert(object value, System.Type t, object p, System.Globalization.CultureInfo c) => !(bool)value;
            public object ConvertBack(object value, System.Type t, object p, System.Globalization.CultureInfo c) => !(bool)value;
        }
    }
}
