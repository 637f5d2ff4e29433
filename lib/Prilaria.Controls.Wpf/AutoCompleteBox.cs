using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;

namespace Prilaria.Controls.Wpf
{
    /// <summary>
    /// Eingabefeld mit Vorschlägen: nach WarteZeit ms ohne Tastendruck wird AutoCompleteCommand mit dem
    /// eingegebenen Text ausgeführt; der Befehl liefert die Treffer über ErgebnisQuelle. Ein gewählter
    /// Treffer (Klick oder Eingabetaste) kommt in Eintraege und steht als entfernbarer Eintrag vor dem Feld.
    /// </summary>
    public class AutoCompleteBox<T> : UserControl
    {
        public static readonly DependencyProperty SuchCommandProperty =
            DependencyProperty.Register("AutoCompleteCommand", typeof(ICommand), typeof(AutoCompleteBox<T>));

        public static readonly DependencyProperty ErgebnisQuelleProperty =
            DependencyProperty.Register("ErgebnisQuelle", typeof(List<T>), typeof(AutoCompleteBox<T>),
                new PropertyMetadata((d, e) => ((AutoCompleteBox<T>)d).ZeigeErgebnisse()));

        public static readonly DependencyProperty EintraegeProperty =
            DependencyProperty.Register("Eintraege", typeof(ObservableCollection<T>), typeof(AutoCompleteBox<T>),
                new PropertyMetadata((d, e) => ((AutoCompleteBox<T>)d)._eintragListe.ItemsSource = (ObservableCollection<T>)e.NewValue));

        public static readonly DependencyProperty AnzeigePropertyNameProperty =
            DependencyProperty.Register("AnzeigePropertyName", typeof(string), typeof(AutoCompleteBox<T>),
                new PropertyMetadata((d, e) =>
                {
                    var box = (AutoCompleteBox<T>)d;
                    box._vorschlaege.DisplayMemberPath = (string)e.NewValue;
                    box._eintragListe.ItemTemplate = box.EintragVorlage();
                }));

        public static readonly DependencyProperty WarteZeitProperty =
            DependencyProperty.Register("WarteZeit", typeof(int), typeof(AutoCompleteBox<T>), new PropertyMetadata(300));

        private readonly TextBox _eingabeBox = new TextBox { MinWidth = 150 };
        private readonly ListBox _vorschlaege = new ListBox { MaxHeight = 250 };
        private readonly Popup _popup = new Popup { StaysOpen = false };
        private readonly ItemsControl _eintragListe = new ItemsControl();
        private readonly DispatcherTimer _timer = new DispatcherTimer();

        public AutoCompleteBox()
        {
            MinHeight = 28;
            _popup.PlacementTarget = _eingabeBox;
            _popup.Child = _vorschlaege;

            var panel = new FrameworkElementFactory(typeof(WrapPanel));
            _eintragListe.ItemsPanel = new ItemsPanelTemplate(panel);
            _eintragListe.ItemTemplate = EintragVorlage();

            var dock = new DockPanel();
            DockPanel.SetDock(_eintragListe, Dock.Left);
            dock.Children.Add(_eintragListe);
            dock.Children.Add(_eingabeBox);
            dock.Children.Add(_popup);
            Content = dock;

            _eingabeBox.TextChanged += (s, e) => { _timer.Stop(); _timer.Interval = TimeSpan.FromMilliseconds(WarteZeit); _timer.Start(); };
            _eingabeBox.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.Down && _popup.IsOpen) { _vorschlaege.Focus(); }
                if (e.Key == Key.Return && _vorschlaege.Items.Count == 1) { Uebernehmen(_vorschlaege.Items[0]); }
            };
            _vorschlaege.MouseLeftButtonUp += (s, e) => Uebernehmen(_vorschlaege.SelectedItem);
            _vorschlaege.KeyDown += (s, e) => { if (e.Key == Key.Return) Uebernehmen(_vorschlaege.SelectedItem); };
            _timer.Tick += (s, e) =>
            {
                _timer.Stop();
                if (!string.IsNullOrEmpty(_eingabeBox.Text) && AutoCompleteCommand?.CanExecute(_eingabeBox.Text) == true)
                {
                    AutoCompleteCommand.Execute(_eingabeBox.Text);
                }
            };
        }

        public ICommand AutoCompleteCommand
        {
            get => (ICommand)GetValue(SuchCommandProperty);
            set => SetValue(SuchCommandProperty, value);
        }

        public List<T> ErgebnisQuelle
        {
            get => (List<T>)GetValue(ErgebnisQuelleProperty);
            set => SetValue(ErgebnisQuelleProperty, value);
        }

        public ObservableCollection<T> Eintraege
        {
            get => (ObservableCollection<T>)GetValue(EintraegeProperty);
            set => SetValue(EintraegeProperty, value);
        }

        public string AnzeigePropertyName
        {
            get => (string)GetValue(AnzeigePropertyNameProperty);
            set => SetValue(AnzeigePropertyNameProperty, value);
        }

        public int WarteZeit
        {
            get => (int)GetValue(WarteZeitProperty);
            set => SetValue(WarteZeitProperty, value);
        }

        private void ZeigeErgebnisse()
        {
            _vorschlaege.ItemsSource = ErgebnisQuelle;
            _popup.IsOpen = ErgebnisQuelle != null && ErgebnisQuelle.Count > 0 && _eingabeBox.IsKeyboardFocusWithin;
        }

        private void Uebernehmen(object gewaehlt)
        {
            if (gewaehlt is T eintrag && Eintraege != null && !Eintraege.Contains(eintrag))
            {
                Eintraege.Add(eintrag);
            }

            _popup.IsOpen = false;
            _eingabeBox.Clear();
            _eingabeBox.Focus();
        }

        /// <summary>
        /// Ein Eintrag: Anzeigetext und eine Schaltfläche "x", die ihn aus Eintraege entfernt.
        /// </summary>
        private DataTemplate EintragVorlage()
        {
            var stack = new FrameworkElementFactory(typeof(StackPanel));
            stack.SetValue(StackPanel.OrientationProperty, Orientation.Horizontal);
            stack.SetValue(MarginProperty, new Thickness(0, 0, 4, 0));
            var text = new FrameworkElementFactory(typeof(TextBlock));
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(AnzeigePropertyName ?? ""));
            stack.AppendChild(text);
            var entfernen = new FrameworkElementFactory(typeof(Button));
            entfernen.SetValue(ContentProperty, "x");
            entfernen.AddHandler(Button.ClickEvent, new RoutedEventHandler((s, e) =>
            {
                if (((FrameworkElement)s).DataContext is T eintrag)
                {
                    Eintraege?.Remove(eintrag);
                }
            }));
            stack.AppendChild(entfernen);
            return new DataTemplate { VisualTree = stack };
        }
    }
}
