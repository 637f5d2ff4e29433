using System;
using System.Collections.Generic;
using System.Xml;
using Prilaria.Amts.Interface.Fehler;
using Prilaria.TiAdapter;
using TiVerbindung = Prilaria.TiAdapter.TiVerbindungTyp;

namespace Prilaria.Amts.Bo.Ti
{
    /// <summary>
    /// Die Datenklasse eines Dienstes eines Konnektors 
    /// </summary>
    class Dienst
    {
        private string _name;

        //--------------------------------------------------------------------------------
        
        public Dienst()
        {
            Name = "";
            DienstVersion = new Version(0, 0, 0);
            Url = "";
            UrlTls = "";
        }
        
        /// <summary>
        /// Die ID des Dienstes
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Der Name des Dienstes, wird in die ID überführt
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                // The ID is the name in lower case with spaces trimmed, so lookups must use this
                // same form. A null name throws here.
                Id = _name.ToLower().Trim();
            }
        }
        
        /// <summary>
        /// Die Version des Dienstes
        /// </summary>
        public Version DienstVersion { get; set; }
        
        
        /// <summary>
        /// Die Adresse des Dienstes
        /// </summary>
        public string Url { get; set; }
        
        
        /// <summary>
        /// Die tls-Adresse des Dienstes
        /// </summary>
        public string UrlTls { get; set; }
        //--------------------------------------------------------------------------------
    }

    //****************************************************************
    /// <summary>
    /// Die Datenklasse um die Dienste der Konnektoren zu verwalten
    /// </summary>
    class DienstVerwaltung
    {
        private Dictionary<string, Dienst> _dienste;

        //--------------------------------------------------------------------------------
        /// <summary>
        /// Konstruktor
        /// </summary>
        public DienstVerwaltung()
        {
            _dienste = new Dictionary<string, Dienst>();
        }
        
        /// <summary>
        /// Hinzufügen/Aktualisieren von Diensten 
        /// </summary>
        /// <param name="dienst">Der Dienst</param>
        public void HinzufuegenDienst(Dienst dienst)
        {
            // A service with the same ID replaces the existing one, so the entry added last wins.
            if (_dienste.ContainsKey(dienst.Id))
            {
                _dienste[dienst.Id] = dienst;
                return;
            }
            _dienste.Add(dienst.Id, dienst);
        }

        /// <summary>
        /// Die Adresse des angefragten Dienst
        /// </summary>
        /// <param name="dienstId">Die ID des Dienstes</param>
        /// <param name="verbindung">Ob die http- oder die tls-Adresse benötigt wird</param>
        /// <returns>Die Adresse des Dienstes</returns>
        public string GibDienstAdresse(string dienstId, TiVerbindung verbindung)
        {
            if (_dienste.ContainsKey(dienstId))
            {
                // Any value other than KeinTls selects the TLS address.
                if (verbindung == TiVerbindung.KeinTls)
                {
                    return _dienste[dienstId].Url;
                }                
                return _dienste[dienstId].UrlTls;
            }
            // An unknown service gives an empty address and version 0.0.0, not an exception, so
            // callers must check for these values.
            return "";
        }

        /// <summary>
        /// Die Version des angefragten Dienst
        /// </summary>
        /// <param name="dienstId">Die ID des Dienstes</param>
        /// <returns>Die Version des Dienstes</returns>
        public Version GibDienstVersion(string dienstId)
        {
            if (_dienste.ContainsKey(dienstId))
            {
                return _dienste[dienstId].DienstVersion;
            }
            return new Version(0, 0, 0);
        }
        //--------------------------------------------------------------------------------
    }

    //****************************************************************
    
    /// <summary>
    /// Eine Instanz, welche die Aktionsergebnisse der PIN-Aktionen (Versicherter/Vertreter 
    /// Freischalten/Deaktivieren/Ändern ) sowie Statusmeldungen des TI angibt
    /// </summary>
    class PinAktionErgebnis
    {
        //--------------------------------------------------------------------------------

        public PinAktionErgebnis()
        {
            // This starts at 3 and only changes if the TI result sets it.
            PinVersuche = 3;
            Ergebnis = PinErgebnisTyp.Unbekannt;
            Status = PinStatusTyp.Unbekannt;
            Fehler = null;
        }
        
        /// <summary>
        /// Anzahl der möglichen PIN-Versuche falls Status ungleich OK
        /// </summary>
        public int PinVersuche { get; set; }

        /// <summary>
        /// Ergebnis oder Aktionsergebnis der zuletzt ausgeführten Operation
        /// </summary>
        public PinErgebnisTyp Ergebnis { get; set; }
       
        /// <summary>
        /// Markiert den PIN-Status einer PIN auf der eGK
        /// </summary>
        public PinStatusTyp Status{ get; set; }

        /// <summary>
        /// Wenn Fehler auftreten, so enthält das den Fehler, ansonsten ist Fehler = null
        /// </summary>
        public IFehlerItem Fehler { get; set; }
        //--------------------------------------------------------------------------------
    }

    //****************************************************************
    /// <summary>
    /// Die Datenklasse eines Konnektors
    /// </summary>
    class Konnektor
    {
        //--------------------------------------------------------------------------------

        public Konnektor()
        {
            Id = 0;
            Url = "";
            ServiceDienstVerbindung = TiVerbindung.KeinTls;
            ServiceDienstPort = 80;
            ServicesVerbindung = TiVerbindung.KeinTls;
            TlsPort = 443;
            ClientId = "elwin";
            ZertifikatPfad = "";
            ClientZertifikatPfad = "";
            ClientZertfikatPasswort = "";
        }
        
        /// <summary>
        /// Die ID des Konnektors
        /// </summary>
        public int Id { get; set; }
        
        
        /// <summary>
        /// Der Url des Konnektors
        /// </summary>
        public string Url { get; set; }
        
       
        /// <summary>
        /// Die Verbindungsart zum Dienst über Http oder Https
        /// </summary>
        public TiVerbindung ServiceDienstVerbindung { get; set; }
        
        
        /// <summary>
        /// Die Verbindungsart zu den Diensten über Http oder Https
        /// </summary>
        public TiVerbindung ServicesVerbindung { get; set; }

        
        /// <summary>
        /// Die Client-ID des Arbeitsplatzes
        /// </summary>
        public string ClientId { get; set; }


        /// <summary>
        /// Der ServicesDienst Port
        /// </summary>
        public int ServiceDienstPort { get; set; }


        /// <summary>
        /// Der TLS-Port
        /// </summary>
        public int TlsPort { get; set; }


        /// <summary>
        /// Der Pfad der Zertifikate
        /// </summary>
        public string ZertifikatPfad { get; set; }


        /// <summary>
        /// Die Version des ProduktTyp
        /// </summary>
        public Version ProduktTypVersion { get; set; }

        /// <summary>
        /// Der Pfad des zu verwendenden Clientzertifikats
        /// </summary>
        public string ClientZertifikatPfad { get; set; }
       
        
        /// <summary>
        /// Das Passwort des Clientzertifikats
        /// </summary>
        public string ClientZertfikatPasswort { get; set; }
        //--------------------------------------------------------------------------------
    }

    //****************************************************************
    /// <summary>
    /// Die Datenklasse um die Logeinträge des Konnektors auszulesen
    /// </summary>
    class Logeintrag
    {
        public Logeintrag()
        {
            Id = 0;
            KonnektorId = 0;
            Ergebnis = "";
            MessageId = "";
            Methode = "";
            Parameter = "";
            ServerZeit = DateTime.MinValue;
            Trace = "";
        }

        /// <summary>
        /// Id des Logeintrages
        /// </summary>
        public int Id { get; set; }
        
        
        /// <summary>
        /// Die Konnektor-Id
        /// </summary>
        public int KonnektorId { get; set; }


        /// <summary>
        /// Wenn erfolgreich, dann OK, ansonsten Fehlermeldung
        /// </summary>
        public string Ergebnis { get; set; }
        
   
        /// <summary>
        /// Die MessageID des Aufrufes
        /// </summary>
        public string MessageId { get; set; }

      
        /// <summary>
        /// Die Methode des Aufrufs
        /// </summary>
        public string Methode { get; set; }
       
        
        /// <summary>
        /// Die Parameter des Aufrufs
        /// </summary>
        public string Parameter { get; set; }
       
      
        /// <summary>
        /// Der Zeitpunkt der Meldung
        /// </summary>
        public DateTime ServerZeit { get; set; }
       
        
        /// <summary>
        /// Ausgabemeldung
        /// </summary>
        public string Trace { get; set; }
    }

    //****************************************************************
    /// <summary>
    /// Die Datenklasse für das Ergebnis einer TI-Operation
    /// </summary>
    class TiErgebnis
    {
        /// <summary>
        /// The value is kept clamped to the range 0 to 100 by the Nutzungsgrad setter.
        /// </summary>
        private int _nutzung;

        //--------------------------------------------------------------------------------
        
        public TiErgebnis()
        {
            ErgebnisTyp = TiErgebnisTyp.Unbekannt;
            // By default the result is not OK and the card is not valid, so an object that is
            // never filled in counts as a failure.
            ErgebnisIstOk = false;
            Fehler = null;
            Xml = "";
            EgkIstGueltig = false;
            Nutzungsgrad = 0;
        }
        
        /// <summary>
        /// Der Ergebnistyp zeigt welches Datum zurückgegeben wird
        /// </summary>
        public TiErgebnisTyp ErgebnisTyp { get; set; }

        
        /// <summary>
        /// Ergebnis ist OK
        /// </summary>
        public bool ErgebnisIstOk { get; set; }

       
        /// <summary>
        /// Wenn Fehler auftreten, so der Fehler, ansonsten ist Fehler = null
        /// </summary>
        public IFehlerItem Fehler { get; set; }

        
        /// <summary>
        /// Enthält XML mit dem Ergebnis
        /// </summary>
        public string Xml { get; set; }

        
        /// <summary>
        /// Kartenstatus
        /// </summary>
        public bool EgkIstGueltig { get; set; }


        /// <summary>
        /// Speicherplatzbelegung der gelesenen Karte in Prozent
        /// </summary>
        public int Nutzungsgrad
        {
            get
            {
                return _nutzung;
            }
            set
            {
                _nutzung = value;
                // Example: 130 is stored as 100 and -5 is stored as 0.
                if (_nutzung < 0) _nutzung = 0;
                if (_nutzung > 100) _nutzung = 100;
            }
        }
        //--------------------------------------------------------------------------------
    }
}
