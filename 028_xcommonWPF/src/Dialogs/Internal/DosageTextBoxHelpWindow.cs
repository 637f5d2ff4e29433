/*
 * Builds a fixed-width help window in code. A wrapping text block explains how to enter a dosage,
 * and a close button sits beneath it in a vertical stack.
 */
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Dialogs.Internal
{
    /// <summary>
    /// Hilfe (F1) zum Dosierungsfeld: wie strukturierte und freie Dosierungen eingegeben werden.
    /// </summary>
    internal class DosageTextBoxHelpWindow : ModalWindow
    {
        public DosageTextBoxHelpWindow()
        {
            Title = "Hilfe zur Dosierung";
            Width = 420;
            // Only the height follows the content, so with the width fixed at 420 the text wraps
            // and the window grows downwards.
            SizeToContent = SizeToContent.Height;
            ResizeMode = ResizeMode.NoResize;
            var text = new TextBlock
            {
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(12),
                Text = "Strukturierte Dosierung: morgens-mittags-abends-nachts mit Bindestrichen eingeben, z.B. \"1-0-1-0\" oder \"½-0-1\". "
                     + "Erlaubt sind je Feld eine Zahl (auch mit Komma, z.B. \"0,5\"), ein Bruch (\"1/2\") oder ein Bruchzeichen.\n\n"
                     + "Jeder andere Text wird als freie Dosierung übernommen (höchstens 20 Zeichen).\n\n"
                     + "Mit den Pfeiltasten wechselt man zwischen den Feldern."
            };
            // Being both default and cancel, the button reacts to Enter and Escape. The Click
            // handler closes the window whether it was shown with ShowDialog or without blocking.
            var close = new Button { Content = "Schließen", IsCancel = true, IsDefault = true, MinWidth = 80, Margin = new Thickness(12, 0, 12, 12), HorizontalAlignment = HorizontalAlignment.Right };
            close.Click += (o, e) => Close();
            var panel = new StackPanel();
            panel.Children.Add(text);
            panel.Children.Add(close);
            Content = panel;
        }
    }
}
