/*
 * Shows a text in full inside its own window. Show creates the window through the private
 * constructor, sets its size limits, and then either blocks with ShowDialog or uses
 * ModalWindow.ShowModalToOwner. The layout is a DockPanel with an optional header on top, the
 * close button at the bottom, and a scroll viewer filling the remaining space.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Documents;

namespace x.common.WPF.Dialogs
{
    /// <summary>
    /// Zeigt einen (abgeschnittenen) Text vollständig in einem eigenen Fenster: oben die Meldung, darunter der Text
    /// bzw. seine Inlines, scrollbar.
    /// </summary>
    internal class TextDisplayDialogInternal : ModalWindow
    {
        private TextDisplayDialogInternal(string message, string text, IEnumerable<Inline> inlines)
        {
            var content = new TextBlock { TextWrapping = TextWrapping.Wrap, Margin = new Thickness(12) };
            // Inlines take precedence over the plain text, which is then ignored.
            if (inlines != null)
            {
                foreach (var inline in inlines) content.Inlines.Add(inline);
            }
            else
            {
                content.Text = text;
            }
            var panel = new DockPanel();
            // A null or empty message leaves the header out entirely.
            if (!string.IsNullOrEmpty(message))
            {
                var header = new TextBlock { Text = message, FontWeight = FontWeights.SemiBold, Margin = new Thickness(12, 12, 12, 0), TextWrapping = TextWrapping.Wrap };
                DockPanel.SetDock(header, Dock.Top);
                panel.Children.Add(header);
            }
            var close = new Button { Content = "Schließen", IsCancel = true, IsDefault = true, MinWidth = 80, Margin = new Thickness(12), HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (o, e) => Close();
            DockPanel.SetDock(close, Dock.Bottom);
            // The close button is added before the ScrollViewer because a DockPanel's last child
            // fills whatever space remains.
            panel.Children.Add(close);
            panel.Children.Add(new ScrollViewer { Content = content, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
            Content = panel;
        }

        /// <param name="isModal">true: blockiert bis zum Schließen; false: sperrt nur das Besitzerfenster.</param>
        public static void Show(Window owner, string message, string text, string title, IEnumerable<Inline> inlines,
            double defaultWidth, double? maxWidth, string automationId, bool isModal)
        {
            // The height follows the content up to 80% of the work area. With a work area 1000
            // high, the window stops at 800 and the text scrolls beyond that.
            var dialog = new TextDisplayDialogInternal(message, text, inlines)
            {
                Title = title,
                Width = defaultWidth,
                MaxHeight = SystemParameters.WorkArea.Height * 0.8,
                SizeToContent = SizeToContent.Height
            };
            // Without maxWidth only defaultWidth applies.
            if (maxWidth.HasValue) dialog.MaxWidth = maxWidth.Value;
            if (!string.IsNullOrEmpty(automationId)) AutomationProperties.SetAutomationId(dialog, automationId);
            // Modal means ShowDialog blocks until the window closes. The owner may be null here.
            if (isModal)
            {
                dialog.Owner = owner;
                dialog.ShowDialog();
            }
            else
            {
                // This returns at once. With a null owner, ShowModalToOwner centers the window on
                // the screen and shows it without disabling any window.
                dialog.ShowModalToOwner(owner);
            }
        }
    }
}
