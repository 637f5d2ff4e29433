// Stand-in for the outside eMP editor, which is not in the tree: a window over the eMP's XML in which the user
// edits it. "Speichern" takes the text over when it is well-formed XML (the caller takes it into the eMP; a
// text it refuses keeps the window open with the reason); closing the window any other way is a cancel.
using System;
using System.Windows;
using System.Windows.Controls;
using System.Xml.Linq;

namespace EmpEditor
{
    public class EmpEditorFenster : Window
    {
        private readonly TextBox _text;
        private readonly TextBlock _meldung;
        private bool _gespeichert;

        public EmpEditorFenster(string xml)
        {
            Title = "eMP bearbeiten";
            Width = 800;
            Height = 600;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            _text = new TextBox
            {
                Text = xml ?? "",
                AcceptsReturn = true,
                AcceptsTab = true,
                TextWrapping = TextWrapping.NoWrap,
                FontFamily = new System.Windows.Media.FontFamily("Consolas"),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            _meldung = new TextBlock { Margin = new Thickness(10, 0, 10, 0), TextWrapping = TextWrapping.Wrap, Foreground = System.Windows.Media.Brushes.DarkRed };
            var speichern = new Button { Content = "Speichern", Margin = new Thickness(10), MinWidth = 90 };
            speichern.Click += (s, e) => Speichern();
            var abbrechen = new Button { Content = "Abbrechen", Margin = new Thickness(0, 10, 10, 10), MinWidth = 90, IsCancel = true };
            abbrechen.Click += (s, e) => Close();

            var knoepfe = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
            knoepfe.Children.Add(speichern);
            knoepfe.Children.Add(abbrechen);
            var unten = new StackPanel();
            unten.Children.Add(_meldung);
            unten.Children.Add(knoepfe);
            var panel = new DockPanel();
            DockPanel.SetDock(unten, Dock.Bottom);
            panel.Children.Add(unten);
            panel.Children.Add(_text);
            Content = panel;

            Closed += (s, e) =>
            {
                if (!_gespeichert)
                {
                    Abgebrochen?.Invoke(this, EventArgs.Empty);
                }
            };
        }

        /// <summary>
        /// The edited XML.
        /// </summary>
        public string Xml => _text.Text;

        /// <summary>
        /// Raised by "Speichern" with well-formed XML; an exception from a handler keeps the window open.
        /// </summary>
        public event EventHandler Gespeichert;

        /// <summary>
        /// Raised when the window closes without saving.
        /// </summary>
        public event EventHandler Abgebrochen;

        private void Speichern()
        {
            try
            {
                XDocument.Parse(Xml);
                Gespeichert?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                _meldung.Text = "Der eMP kann nicht gespeichert werden: " + ex.Message;
                return;
            }
            _gespeichert = true;
            Close();
        }
    }
}
