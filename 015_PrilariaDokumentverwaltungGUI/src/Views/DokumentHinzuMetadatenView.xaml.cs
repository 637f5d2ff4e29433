/*
 * Shows and hides hint adorners over the input controls of the document metadata form, driven by
 * the DokumentHinzuVM set as DataContext. When such a view model arrives, the view subscribes to
 * its AdornerEvent. Each event names one HinzuPropertyTyp field and whether its hint is on, and
 * OnAdornerEvent maps that field to the matching control and adorner. Title and comment hints also
 * react to focus: they vanish while the box is focused and return on leaving it only if the last
 * event turned them on. Two buttons move a zoom slider in steps of 60.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Prilaria.Common.Wpf;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.GUI.VM;

// ReSharper disable once IdentifierTypo
namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// Interaction logic for DokumentHinzuMetadatenView.xaml
    /// </summary>
    public partial class DokumentHinzuMetadatenView : UserControl
    {
        /// <summary>
        /// A new value for each instance, printed in the constructor so console lines can be
        /// matched to instances.
        /// </summary>
        public Guid ATestGuid { get; set; }

        /// <summary>
        /// One adorner per form control, created in InitAdorners; if TitelBox was null at that
        /// point they all stay null, and the add and hide helpers then do nothing.
        /// </summary>
        private Controls.HintAdorner TitelAdorner { get; set; }
        private Controls.HintAdorner ZeitpunktAdorner { get; set; }
        private Controls.HintAdorner TypAdorner { get; set; }
        private Controls.HintAdorner ArtAdorner { get; set; }
        private Controls.HintAdorner SpracheAdorner { get; set; }
        private Controls.HintAdorner ArtDerEinrichtungAdorner { get; set; }
        private Controls.HintAdorner FachrichtungAdorner { get; set; }
        private Controls.HintAdorner FormatAdorner { get; set; }
        private Controls.HintAdorner VertraulichkeitAdorner { get; set; }
        private Controls.HintAdorner AutorenAdorner { get; set; }
        private Controls.HintAdorner KommentarAdorner { get; set; }
        private Controls.HintAdorner EreignisseAdorner { get; set; }
        private Controls.HintAdorner BeginnEreignisAdorner { get; set; }
        private Controls.HintAdorner EndeEreignisAdorner { get; set; }

        /// <summary>
        /// Hold the view model's last request for the comment and title hints, so the focus
        /// handlers can restore a hint after hiding it on focus.
        /// </summary>
        private bool _kommentarAdornerActive;
        private bool _titelAdornerActive;

        public DokumentHinzuMetadatenView()
        {
            ATestGuid = Guid.NewGuid();
            Console.WriteLine("New DokumentHinzuMetadatenView: " + ATestGuid.ToString());
            _kommentarAdornerActive = false;
            _titelAdornerActive = false;
            // Hooked before InitializeComponent, so a DataContext set while the XAML loads is also
            // seen.
            this.DataContextChanged += DokumentHinzuMetadatenView_DataContextChanged;
            InitializeComponent();
            // Has to follow InitializeComponent, because the adorners wrap the named controls it
            // creates.
            InitAdorners();
            this.Unloaded += DokumentHinzuMetadatenView_Unloaded;
        }

        /// <summary>
        /// On unload the flags are cleared and the add-author button is shown again; only the date
        /// and author hints are removed explicitly here.
        /// </summary>
        private void DokumentHinzuMetadatenView_Unloaded(object sender, RoutedEventArgs e)
        {
            AutorHinzuButton.Visibility = Visibility.Visible;
            _kommentarAdornerActive = false;
            _titelAdornerActive = false;
            ToggleAdorner(false, CreationTimePicker, ZeitpunktAdorner);
            ToggleAdorner(false, AutorenControl, AutorenAdorner);
        }

        /// <summary>
        /// Each adorner gets its own HintText, since a WPF element can have only one visual parent.
        /// </summary>
        private Controls.HintText GibAdornerTextBlock()
        {
            return new Controls.HintText();
        }

        private void InitAdorners()
        {
            // TitelBox is the only control checked here; if it is null, no adorners are created at
            // all.
            if (TitelBox == null)
            {
                return;
            }
            TitelAdorner = new Controls.HintAdorner(TitelBox) { Child = GibAdornerTextBlock() };
            ZeitpunktAdorner = new Controls.HintAdorner(CreationTimePicker) { Child = GibAdornerTextBlock() };
            TypAdorner = new Controls.HintAdorner(TypBox) { Child = GibAdornerTextBlock() };
            ArtAdorner = new Controls.HintAdorner(ArtBox) { Child = GibAdornerTextBlock() };
            SpracheAdorner = new Controls.HintAdorner(SpracheBox) { Child = GibAdornerTextBlock() };
            ArtDerEinrichtungAdorner = new Controls.HintAdorner(FacilityTypeBox) { Child = GibAdornerTextBlock() };
            FachrichtungAdorner = new Controls.HintAdorner(PracticeSettingBox) { Child = GibAdornerTextBlock() };
            FormatAdorner = new Controls.HintAdorner(FormatCodeBox) { Child = GibAdornerTextBlock() };
            VertraulichkeitAdorner = new Controls.HintAdorner(VertraulichkeitsBox) { Child = GibAdornerTextBlock() };
            AutorenAdorner = new Controls.HintAdorner(AutorenControl) { Child = GibAdornerTextBlock() };
            KommentarAdorner = new Controls.HintAdorner(KommentBox) { Child = GibAdornerTextBlock() };

            EreignisseAdorner = new Controls.HintAdorner(EventComboBox) { Child = GibAdornerTextBlock() };
            BeginnEreignisAdorner = new Controls.HintAdorner(BeginBox) { Child = GibAdornerTextBlock() };
            EndeEreignisAdorner = new Controls.HintAdorner(EndeBox) { Child = GibAdornerTextBlock() };

            // Detaching before attaching means a repeated call of InitAdorners cannot register any
            // handler twice.
            KommentBox.GotFocus -= KommentBox_GotFocus;
            KommentBox.GotFocus += KommentBox_GotFocus;
            KommentBox.LostFocus -= KommentBox_LostFocus;
            KommentBox.LostFocus += KommentBox_LostFocus;

            TitelBox.GotFocus -= TitelBox_GotFocus;
            TitelBox.GotFocus += TitelBox_GotFocus;
            TitelBox.LostFocus -= TitelBox_LostFocus;
            TitelBox.LostFocus += TitelBox_LostFocus;
        }

        private void TitelBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // A focused title box never shows its hint, whatever the view model last requested.
            HideAdorner(TitelBox, TitelAdorner);
        }

        private void TitelBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // The hint comes back only if the last AdornerEvent for Titel turned it on.
            if (_titelAdornerActive)
            {
                AddAdorner(TitelBox, TitelAdorner);
            }
        }

        /// <summary>
        /// Same focus rule as for the title box, based on _kommentarAdornerActive.
        /// </summary>
        private void KommentBox_GotFocus(object sender, RoutedEventArgs e)
        {
            HideAdorner(KommentBox, KommentarAdorner);
        }

        private void KommentBox_LostFocus(object sender, RoutedEventArgs e)
        {
            if (_kommentarAdornerActive)
            {
                AddAdorner(KommentBox, KommentarAdorner);
            }
        }

        private void DokumentHinzuMetadatenView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Each time a DokumentHinzuVM becomes the DataContext, OnAdornerEvent is added to that
            // view model's AdornerEvent.
            if (this.DataContext is DokumentHinzuVM vm)
            {
                vm.AdornerEvent += OnAdornerEvent;
            }
        }

        private void OnAdornerEvent(object sender, AdornerEventArgs e)
        {
            // Fields without a case are ignored. For Titel and Kommentar the flag is stored before
            // toggling so the focus handlers follow the latest event; for example, Titel with
            // Activate true sets _titelAdornerActive and shows the hint, and focusing then leaving
            // the box hides and then restores it.
            switch (e.Property)
            {
                case HinzuPropertyTyp.Typ:
                    ToggleAdorner(e.Activate, TypBox, TypAdorner);
                    break;
                case HinzuPropertyTyp.Art:
                    ToggleAdorner(e.Activate, ArtBox, ArtAdorner);
                    break;
                case HinzuPropertyTyp.Sprache:
                    ToggleAdorner(e.Activate, SpracheBox, SpracheAdorner);
                    break;
                case HinzuPropertyTyp.Titel:
                    _titelAdornerActive = e.Activate;
                    ToggleAdorner(e.Activate, TitelBox, TitelAdorner);
                    break;
                case HinzuPropertyTyp.Zeitpunkt:
                    ToggleAdorner(e.Activate, CreationTimePicker, ZeitpunktAdorner);
                    break;
                case HinzuPropertyTyp.ArtDerEinrichtung:
                    ToggleAdorner(e.Activate, FacilityTypeBox, ArtDerEinrichtungAdorner);
                    break;
                case HinzuPropertyTyp.Fachrichtung:
                    ToggleAdorner(e.Activate, PracticeSettingBox, FachrichtungAdorner);
                    break;
                case HinzuPropertyTyp.Formatcode:
                    ToggleAdorner(e.Activate, FormatCodeBox, FormatAdorner);
                    break;
                case HinzuPropertyTyp.Vertraulichkeit:
                    ToggleAdorner(e.Activate, VertraulichkeitsBox, VertraulichkeitAdorner);
                    break;
                case HinzuPropertyTyp.Autoren:
                    ToggleAdorner(e.Activate, AutorenControl, AutorenAdorner);
                    // While the author hint shows, the add-author button is hidden; Hidden keeps
                    // its layout space, so the form does not shift.
                    if (e.Activate)
                        AutorHinzuButton.Visibility = Visibility.Hidden;
                    else
                        AutorHinzuButton.Visibility = Visibility.Visible;
                    break;
                case HinzuPropertyTyp.Kommentar:
                    _kommentarAdornerActive = e.Activate;
                    ToggleAdorner(e.Activate, KommentBox, KommentarAdorner);
                    break;
                case HinzuPropertyTyp.Ereignis:
                    ToggleAdorner(e.Activate, EventComboBox, EreignisseAdorner);
                    break;
                case HinzuPropertyTyp.BeginnEreignis:
                    ToggleAdorner(e.Activate, BeginBox, BeginnEreignisAdorner);
                    break;
                case HinzuPropertyTyp.EndeEreignis:
                    ToggleAdorner(e.Activate, EndeBox, EndeEreignisAdorner);
                    break;
            }
        }

        /// <summary>
        /// Sends the request to AddAdorner or HideAdorner; both return early on a null control or
        /// adorner and when the control has no adorner layer.
        /// </summary>
        private void ToggleAdorner(bool show, Control control, Adorner adorner)
        {
            if (show)
            {
                AddAdorner(control, adorner);
            }
            else
            {
                HideAdorner(control, adorner);
            }
        }

        private void HideAdorner(Control control, Adorner adorner)
        {
            if (adorner == null || control == null)
            {
                return;
            }
            // GetAdornerLayer returns null when no AdornerDecorator sits above the control, for
            // example before it is in the visual tree; then nothing is removed.
            var layer = AdornerLayer.GetAdornerLayer(control);
            layer?.Remove(adorner);
        }

        private void AddAdorner(Control control, Adorner adorner)
        {
            if (adorner == null || control == null)
            {
                return;
            }

            // Removing first keeps the adorner from being added twice. As in HideAdorner, a null
            // layer means nothing happens.
            var layer = AdornerLayer.GetAdornerLayer(control);
            if (layer == null)
            {
                return;
            }
            layer.Remove(adorner);
            layer.Add(adorner);
        }

        private void MinusZoomButton_Click(object sender, RoutedEventArgs e)
        {
            // Each click moves the zoom slider by 60, and the Slider keeps Value within its
            // Minimum and Maximum; the plus button does the same upwards.
            slidy.Value -= 60;
        }

        private void PlusZoomButton_Click(object sender, RoutedEventArgs e)
        {
            slidy.Value += 60;
        }
    }
}
