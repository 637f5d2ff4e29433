// Stand-in for Xceed.Wpf.Toolkit.BusyIndicator (no registry serves the toolkit): shows its content and,
// while IsBusy is set, a grey overlay with BusyContent over it.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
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
            DependencyProperty.Register("BusyContent", typeof(object), typeof(BusyIndicator), new PropertyMetadata("Bitte warten..."));

        public BusyIndicator()
        {
            var rahmen = new FrameworkElementFactory(typeof(Grid));
            rahmen.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter)));

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0xC0, 0xC0, 0xC0)));
            overlay.SetBinding(VisibilityProperty, new Binding("IsBusy") { RelativeSource = RelativeSource.TemplatedParent, Converter = new BooleanToVisibilityConverter() });
            var busyText = new FrameworkElementFactory(typeof(ContentPresenter));
            busyText.SetBinding(ContentPresenter.ContentProperty, new Binding("BusyContent") { RelativeSource = RelativeSource.TemplatedParent });
            busyText.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            busyText.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
            overlay.AppendChild(busyText);
            rahmen.AppendChild(overlay);

            Template = new ControlTemplate(typeof(BusyIndicator)) { VisualTree = rahmen };
        }

        public bool IsBusy
        {
            get => (bool)GetValue(IsBusyProperty);
            set => SetValue(IsBusyProperty, value);
        }

        public object BusyContent
        {
            get => GetValue(BusyContentProperty);
            set => SetValue(BusyContentProperty, value);
        }
    }
}
