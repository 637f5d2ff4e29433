/*
 * Wraps a consent record so a GUI can bind to its name and address fields and edit them. Each
 * setter writes the value into the wrapped record and then calls TestenString. TestenString sets
 * the Hinweis message, raises PropertyChanged and fires ChangedHandler with the record.
 * UebernehmenArztdaten copies the physician's data in through the same setters while
 * ChangedHandler is held back. EinwilligungWurdeGespeichert clears the message.
 */
using System.ComponentModel;
using System;
using Prilaria.Amts.Bo;
using Prilaria.Amts.Interface.Logging;

namespace Prilaria.Amts.Gui
{
    class VmEinwilligung : INotifyPropertyChanged
    {
        public VmEinwilligung(Einwilligung einwilligung, Arztdaten arztdaten, IAmtsLogger logger)
        {
            _blockAenderung = false;
            // Null arguments are replaced by fresh objects, so the getters and
            // UebernehmenArztdaten never dereference null.
            _einwilligung = einwilligung ?? new Einwilligung();
            _arztdaten = arztdaten ?? new Arztdaten();
            _logger = logger;
            _istAenderbar = true;
        }

        Einwilligung _einwilligung;
        IAmtsLogger _logger;
        Arztdaten _arztdaten;

        bool _istAenderbar;
        public bool IstAenderbar
        {
            get
            {
                return _istAenderbar;
            }
            set
            {
                _istAenderbar = value;
                OnChanged("IstAenderbar");
            }
        }

        /// <summary>
        /// Raises no change notification, so bound views see a new value only when another property
        /// change makes them read it again.
        /// </summary>
        public bool IstLeer { get { return _einwilligung.IstLeer; } }

        /// <summary>
        /// Written only by TestenString and EinwilligungWurdeGespeichert, each of which raises
        /// PropertyChanged for it.
        /// </summary>
        public string Hinweis { get; private set; }

        public string Vorname
        {
            get { return _einwilligung.Vorname; }
            set
            {
                _einwilligung.Vorname = value;
                // The raw value and the value the record now holds are passed to TestenString, so
                // it can tell whether the record kept fewer characters.
                TestenString(value, _einwilligung.Vorname, "Vorname");
                OnChanged("Vorname");
            }
        }
        public string Nachname
        {
            get { return _einwilligung.Nachname; }
            set
            {
                _einwilligung.Nachname = value;
                TestenString(value, _einwilligung.Nachname, "Nachname");
                OnChanged("Nachname");
            }
        }
        public string Ort
        {
            get { return _einwilligung.Ort; }
            set
            {
                _einwilligung.Ort = value;
                TestenString(value, _einwilligung.Ort, "Ort");
                OnChanged("Ort");
            }
        }
        public string Plz
        {
            get { return _einwilligung.Plz; }
            set
            {
                _einwilligung.Plz = value;
                TestenString(value, _einwilligung.Plz, "Postleitzahl");
                OnChanged("Plz");
            }
        }
        public string Strasse
        {
            get { return _einwilligung.Strasse; }
            set
            {
                _einwilligung.Strasse = value;
                TestenString(value, _einwilligung.Strasse, "Straße");
                OnChanged("Strasse");
            }
        }
        public string Hausnummer
        {
            get { return _einwilligung.Hausnummer; }
            set
            {
                _einwilligung.Hausnummer = value;
                TestenString(value, _einwilligung.Hausnummer, "Hausnummer");
                OnChanged("Hausnummer");
            }
        }
        public string Anschriftenzusatz
        {
            get { return _einwilligung.Anschriftenzusatz; }
            set
            {
                _einwilligung.Anschriftenzusatz = value;
                TestenString(value, _einwilligung.Anschriftenzusatz, "Anschriftenzusatz");
                OnChanged("Anschriftenzusatz");
            }
        }
        public string LaenderCode
        {
            get { return _einwilligung.LaenderCode; }
            set
            {
                _einwilligung.LaenderCode = value;
                TestenString(value, _einwilligung.LaenderCode, "Wohnsitzländercode");
                OnChanged("LaenderCode");
            }
        }

        /// <summary>
        /// Every setter here still updates Hinweis and PropertyChanged, but ChangedHandler is held
        /// back by _blockAenderung. Clearing the block before LaenderCode means the whole copy
        /// fires ChangedHandler once, and the record it carries already holds all the copied
        /// fields.
        /// </summary>
        public void UebernehmenArztdaten()
        {
            _blockAenderung = true;

            Vorname = _arztdaten.Vorname;
            Nachname = _arztdaten.Nachname;
            Ort = _arztdaten.Ort;
            Plz = _arztdaten.Plz;
            Strasse = _arztdaten.Strasse;
            Hausnummer = _arztdaten.Hausnummer;
            // The physician data supplies no address addition, so any earlier value is cleared.
            Anschriftenzusatz = "";

            _blockAenderung = false;
            LaenderCode = "D"; //lt. IK-Katalog für Deutschland
        }

        public void EinwilligungWurdeGespeichert()
        {
            // Clears the pending-changes notice shown since the last edit.
            Hinweis = "";
            OnChanged("Hinweis");
        }

        private void TestenString(string alt, string neu, string name)
        {
            string hinweisTeil = "";
            // For example, if 40 characters were passed and the record stored 30, the notice says
            // the field was shortened; any other case, including equal lengths, says it was
            // adjusted.
            if (alt.Length > neu.Length)
                hinweisTeil = name + " wurde gekürzt\n";
            else
                hinweisTeil = name + " wurde angepasst\n";

            Hinweis = hinweisTeil + "Die Daten der Einwilligung wurden geändert, sind aber noch nicht auf der eGK gespeichert!";
            OnChanged("Hinweis");

            // Fires only outside UebernehmenArztdaten's copy loop.
            if (!_blockAenderung && ChangedHandler != null)
                ChangedHandler(this, new EinwilligungChangedArgs(_einwilligung));
        }

        /// <summary>
        /// A public delegate field rather than an event, so callers can replace it by plain
        /// assignment as well as combine handlers with +=.
        /// </summary>
        public EventHandler<EinwilligungChangedArgs> ChangedHandler;

        private bool _blockAenderung;

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Every caller in this class passes a property name. A null name would tell WPF-style
        /// listeners that all properties changed.
        /// </summary>
        private void OnChanged(String propertyName = null)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
