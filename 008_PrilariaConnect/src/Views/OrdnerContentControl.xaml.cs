/*
 * Picks a DataTemplate for a folder item by matching its Name against four fixed folder names and
 * returning the matching one of four templates set from XAML. Items that are not OrdnerViewModel
 * fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;
using Prilaria.Connect.ViewModels;

namespace Prilaria.Connect.Views
{
    public class OrdnerTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Inbox { get; set; }
        public DataTemplate Sent { get; set; }
        public DataTemplate Draft { get; set; }
        public DataTemplate Outbox { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var o = item as OrdnerViewModel;
            if (o != null)
            {
                switch (o.Name)
                {
                    case "Posteingang":
                        return this.Inbox;
                    case "Postausgang":
                        return this.Outbox;
                    case "Gesendet":
                        return this.Sent;
                    case "Entwurf":
                        return this.Draft;
                    // A folder view model with any other name gets null, not the base selector's
                    // choice, so WPF uses its default presentation.
                    default:
                        return null;
                }
            }
            return base.SelectTemplate(item, container);
        }
    }
}
