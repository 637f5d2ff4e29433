/*
 * Lets the user assign a health professional card (eHBA) to a physician, either as that
 * physician's normal card or as the reserve card. The window stores the data manager and the
 * selected card. Once it is initialized, it passes both to the view model taken from its
 * DataContext. On assignment it searches all HBA records for the chosen card's ICCSN. If a named
 * person already holds the card, the user must confirm the reassignment before the view model
 * records it.
 */
using Prilaria.Common.Wpf;
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.Konfigurationsdialog.MessageBoxen;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System;

namespace Prilaria.Konfigurationsdialog.View.Controls.TerminalsUndKarten
{
    /// <summary>
    /// Interaktionslogik für HbaArztZuordnungWindow.xaml
    /// </summary>
    public partial class HbaArztZuordnungWindow : WindowBase
    {
        /// <summary>
        /// Taken from DataContext in WindowBase_Initialized; EHbaZuordnen relies on it being set
        /// there.
        /// </summary>
        private HbaArztZuordnungViewModel _hbaArztZuordnungViewModel;
        private DataManager _dataManager;
        private KarteModel _gewaehlteKarte;

        internal HbaArztZuordnungWindow(DataManager datamanager, KarteModel ausgewaehlteKarte)
        {
            // Both fields are stored before InitializeComponent, so they are already set when
            // WindowBase_Initialized passes them to the view model.
            _dataManager = datamanager;
            _gewaehlteKarte = ausgewaehlteKarte;
            InitializeComponent();
        }

        private void EHbaZuordnen(object sender, RoutedEventArgs e)
        {
            // The ICCSN identifies the card. Below, it is compared with both the normal and the
            // reserve ICCSN of every record.
            var gewaehlteIccsn = _hbaArztZuordnungViewModel.GewaehlteHba.Iccsn;
            string nameDerArztlichenPersonDesZugeordnetenHba = string.Empty;
            string alsWelcherArtDerHbaWurdeZugeordnet = string.Empty;
            // The normal slot is checked first, so a card listed in both slots is reported as a
            // normal eHBA. Example: record A holds 123 as normal and record B holds 123 as
            // reserve; choosing 123 yields A's name and "normale eHBA".
            if(_hbaArztZuordnungViewModel.AlleHbaDaten.Any(x => x.IccsnHba == gewaehlteIccsn))
            {
                // Any has already proven a match exists, so FirstOrDefault returns a record here.
                // A null Name becomes an empty string.
                nameDerArztlichenPersonDesZugeordnetenHba = _hbaArztZuordnungViewModel.AlleHbaDaten.Where(x => x.IccsnHba == gewaehlteIccsn).FirstOrDefault().Name ?? "";
                alsWelcherArtDerHbaWurdeZugeordnet = "normale eHBA";
            }
            else if(_hbaArztZuordnungViewModel.AlleHbaDaten.Any(x => x.IccsnReserveHba == gewaehlteIccsn))
            {
                nameDerArztlichenPersonDesZugeordnetenHba = _hbaArztZuordnungViewModel.AlleHbaDaten.Where(x => x.IccsnReserveHba == gewaehlteIccsn).FirstOrDefault().Name ?? "";
                alsWelcherArtDerHbaWurdeZugeordnet = "Reserve-eHBA";
            }
            // Empty means either that no record holds this card or that the matching record has no
            // name. Both cases assign directly, without asking.
            if (nameDerArztlichenPersonDesZugeordnetenHba == string.Empty)
            {
                try
                {
                    // The radio button decides which slot is written. IsChecked is a nullable
                    // bool, and reading Value while it is null throws; the catch below reports
                    // that as a save error.
                    if (RadioButtonNormaleHbaZuordnen.IsChecked.Value)
                    {
                        _hbaArztZuordnungViewModel.IccsnAlsNormaleHbaEintragen(gewaehlteIccsn, nameDerArztlichenPersonDesZugeordnetenHba);
                    }
                    else
                    {
                        _hbaArztZuordnungViewModel.IccsnAlsReserveHbaEintragen(gewaehlteIccsn, nameDerArztlichenPersonDesZugeordnetenHba);
                    }
                }
                catch
                {
                    XceedMessagebox.NeueFehlerMessagebox("Beim Speichern der HBA-Daten ist ein Fehler aufgetreten", "Fehler beim Speichern", true);
                }
            }
            else
            {
                var frageNeuZuordnung = $"Der ausgewählte eHBA ist bereits {nameDerArztlichenPersonDesZugeordnetenHba} als {alsWelcherArtDerHbaWurdeZugeordnet} zugewiesen.\nMöchten Sie diesen eHBA stattdessen {_hbaArztZuordnungViewModel.GewaehlteArztDaten.Name} zuweisen?";
                // Only the Yes button reassigns. No and Abbrechen both leave the stored data
                // unchanged.
                if(XceedMessagebox.MessageboxMitEntscheidung(this, frageNeuZuordnung, "eHBA neu zuweisen?", "Ja, neu zuweisen", "Nein, nicht neu zuweisen", "Abbrechen") == MessageBoxResult.Yes)
                {
                    if (RadioButtonNormaleHbaZuordnen.IsChecked.Value)
                    {
                        _hbaArztZuordnungViewModel.IccsnAlsNormaleHbaEintragen(gewaehlteIccsn, nameDerArztlichenPersonDesZugeordnetenHba);
                    }
                    else
                    {
                        _hbaArztZuordnungViewModel.IccsnAlsReserveHbaEintragen(gewaehlteIccsn, nameDerArztlichenPersonDesZugeordnetenHba);
                    }
                }
            }
        }

        private void WindowBase_Initialized(object sender, EventArgs e)
        {
            // The cast throws if DataContext is not of this view model type.
            _hbaArztZuordnungViewModel = (HbaArztZuordnungViewModel)DataContext;
            _hbaArztZuordnungViewModel.Initialisieren(_dataManager, _gewaehlteKarte);
        }
    }
}
