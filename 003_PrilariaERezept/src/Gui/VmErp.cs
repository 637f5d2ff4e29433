/*
 * View model for a dialog that signs prescriptions with a health professional card (HBA). Init
 * must run first: it asks the Prozess for information on each medication ID, keeps the usable
 * items in a collection exposed through a default collection view, and records errors on the
 * process result. It then loads the cards through EinlesenHba and preselects one by the issuer's
 * name. The signing, preview and unlock actions are passed on to the same Prozess, which gets the
 * busy-indicator callbacks and, while signing, pushes waiting texts back through SetzenWartenText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Data;
using System.Runtime.CompilerServices;

using Prilaria.TiAdapter;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Daten;

namespace Prilaria.ERezept.Gui
{
    internal class VmErp : INotifyPropertyChanged
    {
        /// <summary>
        /// Holds only items whose status is Ok; EnabledSignieren and the count text read from it.
        /// </summary>
        private ObservableCollection<MedikationItem> _medikationen;
        private Prozess _prozess;
        private Karte _aktuellerHba;
        private bool _statusKomfortSignatur;
        /// <summary>
        /// ICCSNs for the issuer's LANR, fetched once; Init replaces a null list with an empty one
        /// so the filter in EinlesenHba can always call Contains.
        /// </summary>
        private List<string> _hbaIccsn;
        private string _warteText;
        private Arzt _aussteller;
        private bool _alleHbaAnzeigen;

        /// <summary>
        /// AlleHba starts as an empty list, so the visibility and enable properties can be read
        /// before Init without a null check.
        /// </summary>
        public VmErp()
        {
            IstInitFehler = false;
            _warteText = "";
            NamenSindGleich = true;
            _alleHbaAnzeigen = false;

            _medikationen = new ObservableCollection<MedikationItem>();
            AlleHba = new List<Karte>();
            AnsichtKomfortsignatur = Visibility.Collapsed;
        }

        public void Init(Prozess prozess, string[] medikationIds)
        {
            _prozess = prozess;

            // The first issuer is kept; a later medication with a different LANR records an error
            // and ends the loop, so the remaining IDs are not examined.
            foreach (var mediInfo in _prozess.ErmittelnMedikationInfo(medikationIds))
            {
                if(_aussteller==null)
                    _aussteller = mediInfo.Aussteller;
                else
                {
                    // Hinweis: Kommt praktisch nie vor, da Ausstellung von anderem Arzt ohne Stellvertretung nicht möglich ist
                    if(_aussteller.Lanr!=mediInfo.Aussteller.Lanr)
                    {
                        _prozess.ErgebnisAktuell.SetzenFehlerMeldung("Für die Medikationen sind mehrere verschiedene Aussteller angegeben. Die Signierung mit einem HBA somit nicht möglich.", "");
                        break;
                    }
                }

                if(mediInfo.Status== MedikationInfoStatusTyp.Ok)
                {
                    // TestenSignieren is passed to the item, so the item can make the view
                    // re-evaluate EnabledSignieren.
                    var item = new MedikationItem(mediInfo, TestenSignieren);

                    // Looked up only for the first Ok item; the LANR check above means one lookup
                    // serves every item.
                    if (_hbaIccsn == null)
                        _hbaIccsn = _prozess.GibHbaIccsn(mediInfo.Aussteller.Lanr);

                    _medikationen.Add(item);
                }
                else
                {
                    // Any non-Ok status sets the flag; a status not listed in the switch sets it
                    // without a message.
                    IstInitFehler = true;

                    switch(mediInfo.Status)
                    {
                        case MedikationInfoStatusTyp.KeineId:
                            _prozess.ErgebnisAktuell.SetzenFehlerMeldung("Es ist keine Medikations-ID vorhanden.", "");
                            break;
                        case MedikationInfoStatusTyp.KeineBeschreibung:
                            _prozess.ErgebnisAktuell.SetzenFehlerMeldung("Es ist keine Medikationsbeschreibung vorhanden. (Medikations-ID: " + mediInfo.Id + ").", mediInfo.Id);
                            break;
                        case MedikationInfoStatusTyp.KeineLanr:
                            _prozess.ErgebnisAktuell.SetzenFehlerMeldung("Es ist keine LANR für den ausstellenden Arzt vorhanden. (Medikations-ID: " + mediInfo.Id + ").", mediInfo.Id);
                            break;
                        case MedikationInfoStatusTyp.FehlerMvo:
                            var fehlerMvo = mediInfo.FehlerMehrfachverordnung + " (Medikations-ID: " + mediInfo.Id + ").";
                            // Line breaks are turned into spaces so the message stays on one line.
                            fehlerMvo = fehlerMvo.Replace(Environment.NewLine, " ");
                            _prozess.ErgebnisAktuell.SetzenFehlerMeldung(fehlerMvo, mediInfo.Id);
                            break;
                    }
                }
            }

            MedikationCollectionView = CollectionViewSource.GetDefaultView(_medikationen);

            if (_hbaIccsn == null)
                _hbaIccsn = new List<String>();

            // After an init error no cards are loaded, so AnsichtKeinHba becomes visible and
            // EnabledSignieren stays false.
            if (!IstInitFehler)
                EinlesenHba();
            else
                AlleHba = new List<Karte>();

            // Angabe in GUI, wie viele Medikationen von wie vielen signiert werden
            if (medikationIds.Length>1)
                RezeptAnzahlText = "Es können " + _medikationen.Count.ToString() + " von " + medikationIds.Length.ToString() + " übergebenen Rezepten signiert werden.";
            else
                RezeptAnzahlText = "Es kann " + _medikationen.Count.ToString() + " von " + medikationIds.Length.ToString() + " übergebenen Rezept signiert werden.";

            // An empty property name tells WPF bindings that all properties have changed.
            OnPropertyChanged(string.Empty);
        }


        #region Properties

        public string RezeptAnzahlText { get; private set; }

        public bool IstInitFehler { get; private set; }

        public AktionTyp AktionAktuell
        {
            get { return _prozess.AktionAktuell; }
        }

        public string Aussteller
        {
            get
            {
                if (_aussteller == null)
                    return "";

                return _aussteller.Namen.GesamtName;
            }
        }

        public List<Karte> AlleHba { get; private set; }

        public Karte AktuellerHba
        {
            get { return _aktuellerHba; }
            set
            {
                // Only a first card or a card with a different ICCSN is stored and passed to the
                // process; the setter raises no change event itself.
                if (_aktuellerHba == null || value.Iccsn != _aktuellerHba.Iccsn)
                {
                    _aktuellerHba = value;
                    _prozess.HbaAktuell = _aktuellerHba;
                }
            }
        }

        public bool NamenSindGleich { get; private set; }

        public ICollectionView MedikationCollectionView { get; private set; }

        public bool EnabledSignieren
        {
            get
            {
                // True only with at least one card, at least one item and at least one selected
                // item.
                if (AlleHba.Count > 0 && _medikationen.Count > 0)
                    return _medikationen.Count(m => m.IstAusgewaehlt) > 0;
                else
                    return false;
            }
        }
        #endregion


        #region Methods

        public void TestenSignieren()
        {
            OnPropertyChanged("EnabledSignieren");
        }

        public void EinlesenHba()
        {
            var alleHba = _prozess.GibAlleHba();

            // Without AlleHbaAnzeigen, only cards whose ICCSN belongs to the issuer's LANR are
            // listed.
            if (!AlleHbaAnzeigen)   // nur passende HBAs anzeigen
                AlleHba = alleHba.Where(k => _hbaIccsn.Contains(k.Iccsn)).ToList();
            else                    // alle/alle pdf-signatur-fähigen HBAs anzeigen
                AlleHba = alleHba;

            // Wenn alter ausgewählter HBA nicht in aktueller Liste => auf null setzen. D.h. wenn z.B. alle gezeigt wurden und aktueller einer war der von AISgT
            if (_aktuellerHba != null && !AlleHba.Any(k => k.Iccsn == _aktuellerHba.Iccsn))
                _aktuellerHba = null;

            // Stays false when the new list is empty; it is set true only once a card has been
            // chosen.
            AktivierenSignieren = false;

            // Setzen des aktuellen HBA aus der neuen Liste. Bei mehreren versuchen Nachname+Vorname Übereinstimmung zu finden
            if (AlleHba.Count>0)
            {
                // Defaults to the first card. Among cards whose holder contains the issuer's
                // surname (case-insensitive), the first that also contains the first name wins,
                // otherwise the first surname match. Example: holders A and B both contain the
                // surname and only B the first name, so B is chosen.
                var aktuellerHba = AlleHba[0];
                var testHba = AlleHba.Where(h => h.Inhaber.ToLower().Contains(_aussteller.Namen.Nachname.ToLower()));
                if (testHba != null && testHba.Count() > 0)
                {
                    var testHba2 = testHba.FirstOrDefault(h => h.Inhaber.ToLower().Contains(_aussteller.Namen.Vorname.ToLower()));
                    if (testHba2 != null)
                        aktuellerHba = testHba2;
                    else
                        aktuellerHba = testHba.ElementAt(0); // ohne Vorname => markiert den ersten HBA Treffer nach Nachname                            
                }

                // Goes through the property setter so the process also receives the chosen card.
                AktuellerHba = aktuellerHba;
                AktivierenSignieren = true;
            }

            // All of these derive from the new card list, so each binding is refreshed.
            OnPropertyChanged("AlleHba");
            OnPropertyChanged("AktuellerHba");
            OnPropertyChanged("AnsichtSignatur");
            OnPropertyChanged("AnsichtKeinHba");
            OnPropertyChanged("AktivierenSignieren");
            OnPropertyChanged("EnabledSignieren");
        }

        public string WartenText
        {
            get { return _warteText; }
            set
            {
                _warteText = value;
                OnPropertyChanged("WartenText");
            }
        }

        /// <summary>
        /// Shows a preview for the collection view's current item; with nothing selected it returns
        /// an empty string without calling the process.
        /// </summary>
        public async Task<string> AnzeigeMedikation(Action startBusyIndicatorAction, Action stopBusyIndicatorAction)
        {
            string fehlerMeldung = "";
            var mediItem = (MedikationItem)MedikationCollectionView.CurrentItem;

            if (mediItem != null)
                fehlerMeldung = await _prozess.AnzeigenMedikationVorschau(mediItem.Id, startBusyIndicatorAction, stopBusyIndicatorAction);

            return fehlerMeldung;
        }

        public async Task<string> SignierenUndAktivieren(Action startBusyIndicatorAction, Action stopBusyIndicatorAction)
        {
            string fehlerMeldung = "";

            // The result's error message is returned only when the process call returns true;
            // otherwise an empty string is returned.
            if (await _prozess.SignierenUndAktivieren(startBusyIndicatorAction, stopBusyIndicatorAction, SetzenWartenText))
                fehlerMeldung = _prozess.ErgebnisAktuell.FehlerMeldung;

            return fehlerMeldung;
        }
        /// <summary>
        /// Callback the process uses during signing; the WartenText setter raises the change event
        /// for the view.
        /// </summary>
        private void SetzenWartenText(string neuerText)
        {
            WartenText = neuerText;
        }

        /// <summary>
        /// Unlocks the current card through the process and returns the process's text unchanged.
        /// </summary>
        public string FreischaltenHba()
        {
            return _prozess.FreischaltenAktuellenHba();
        }

        /// <summary>
        /// Only assigned in the constructor, where it is set to Collapsed.
        /// </summary>
        public Visibility AnsichtKomfortsignatur { get; private set; }

        public Visibility AnsichtSignatur
        {
            get
            {
                if (AlleHba.Count > 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        public Visibility AnsichtKeinHba
        {
            get
            {
                if (AlleHba.Count == 0)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Every assignment reloads and reselects the cards at once, even when the value is
        /// unchanged.
        /// </summary>
        public bool AlleHbaAnzeigen
        {
            get
            {
                return _alleHbaAnzeigen;
            }
            set
            {
                _alleHbaAnzeigen = value;
                EinlesenHba();
            }
        }

        /// <summary>
        /// Plain backing field; no change event is raised.
        /// </summary>
        public bool StatusKomfortSignatur
        {
            get { return _statusKomfortSignatur; }
            set { _statusKomfortSignatur = value; }
        }

        public bool AktivierenSignieren { get; private set; }

        #endregion


        #region INotify

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name when no name is given; nothing is
        /// raised when there are no subscribers.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
