using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Prilaria.Controls.Wpf
{
    /// <summary>
    /// Der sichtbare Inhalt der AutoCompleteBox: die Reihe der gewählten Einträge, das Eingabefeld
    /// mit DropDown-Knopf, Lade- und Warteanzeige und Hinweis, die Vorschlagsliste im Popup und die
    /// Fehlermeldung. Sind Einträge zusammenzufassen (Zusammenfassen) und passen sie nicht mehr in
    /// eine Zeile, stehen sie nur noch im Popup und an ihrer Stelle "n Einträge".
    /// </summary>
    public partial class AutoCompleteBoxContent : UserControl
    {
        private readonly Dictionary<object, double> _eintragBreiten = new Dictionary<object, double>();
        private bool _zusammenfassen;

        /// <summary>
        /// Eine Zeile der Vorschlagsliste wurde angeklickt oder mit der Eingabetaste gewählt.
        /// </summary>
        public event EventHandler GridSelektiert;

        public AutoCompleteBoxContent()
        {
            InitializeComponent();
            Rahmen.SizeChanged += (sender, e) => OnEintragStackChanged();
            // Verlässt der Fokus die Box samt Popup, schließt sich die Vorschlagsliste.
            IsKeyboardFocusWithinChanged += (sender, e) =>
            {
                if (!(bool)e.NewValue)
                    PopUpOpen = false;
            };
        }

        public bool PopUpOpen
        {
            get { return VorschlaegePopUp.IsOpen; }
            set { VorschlaegePopUp.IsOpen = value; }
        }

        public bool Zusammenfassen
        {
            get { return _zusammenfassen; }
            set
            {
                _zusammenfassen = value;
                OnEintragStackChanged();
            }
        }

        /// <summary>
        /// Die Einträge sind gerade zusammengefasst und in der Reihe ausgeblendet.
        /// </summary>
        public bool Collapsed { get; private set; }

        public void OnEintragStackChanged()
        {
            // Breiten kennt man nur von Einträgen, die schon einmal sichtbar waren.
            var breite = EintragStack.Children.Cast<object>().Sum(c => _eintragBreiten.TryGetValue(c, out var b) ? b : 0);
            Collapsed = Zusammenfassen && EintragStack.Children.Count > 1 && breite > Rahmen.ActualWidth;

            foreach (UIElement eintrag in EintragStack.Children)
                eintrag.Visibility = Collapsed ? Visibility.Collapsed : Visibility.Visible;

            ZusammenfassungText.Text = EintragStack.Children.Count + " Einträge";
            ZusammenfassungText.Visibility = Collapsed ? Visibility.Visible : Visibility.Collapsed;
            EintragPopupStack.Visibility = ZusammenfassungText.Visibility;
        }

        public void NeuerEintrag_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.NewSize.Width > 0)
            {
                _eintragBreiten[sender] = e.NewSize.Width + ((FrameworkElement)sender).Margin.Right;
                OnEintragStackChanged();
            }
        }

        public void NeuerEintrag_Unloaded(object sender, RoutedEventArgs e)
        {
            _eintragBreiten.Remove(sender);
            OnEintragStackChanged();
        }

        /// <summary>
        /// Lässt den Hinweis "n / max" kurz blinken, wenn kein Eintrag mehr hinzukommen darf.
        /// </summary>
        public void HinweisHervorheben()
        {
            Hinweis.BeginAnimation(OpacityProperty, new DoubleAnimation(0.2, 1, TimeSpan.FromMilliseconds(200)) { RepeatBehavior = new RepeatBehavior(3) });
        }

        private void AutoCommpleteDataGrid_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (ItemsControl.ContainerFromElement(AutoCommpleteDataGrid, e.OriginalSource as DependencyObject) is DataGridRow)
                GridSelektiert?.Invoke(this, EventArgs.Empty);
        }

        private void AutoCommpleteDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                GridSelektiert?.Invoke(this, EventArgs.Empty);
            }
        }

        private void ZusammenfassungText_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            PopUpOpen = !PopUpOpen;
        }
    }
}
