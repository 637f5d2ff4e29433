/*
 * Tracks where the displayed eMP and consent data came from and reports changes to a subscriber.
 * Each setter stores a new DatenQuelleOrt and invokes OrtHandler only when the value actually
 * differs, with IstEmp telling which of the two sources changed. Anzeige combines both sources
 * into one text line through GibOrt.
 */
using System;

namespace Prilaria.Amts.Bo
{
    class DatenQuelleEventArgs
    {
        public DatenQuelleEventArgs(DatenQuelleOrt ort, bool istEmp)
        {
            Ort = ort;
            IstEmp = istEmp;
        }

        public DatenQuelleOrt Ort { get; set; }

        public bool IstEmp { get; set; }
    }

    /// <summary>
    /// Dient zu Anzeige der Daten.
    /// </summary>
    class DatenQuelle
    {
        DatenQuelleOrt _empOrt;
        DatenQuelleOrt _einwilligungOrt;
        /// <summary>
        /// Public delegate field rather than an event, so any caller can replace or invoke it
        /// directly; it may be null, hence the null-conditional invoke.
        /// </summary>
        public EventHandler<DatenQuelleEventArgs> OrtHandler;

        public DatenQuelle()
        {
            // Fields are set directly, so construction fires no OrtHandler notification.
            _empOrt = DatenQuelleOrt.NichtVorhanden;
            _einwilligungOrt = DatenQuelleOrt.NichtVorhanden;
        }

        public DatenQuelleOrt EmpQuelle
        {
            get => _empOrt;
            set
            {
                // Assigning the current value again raises nothing, so subscribers see only real
                // changes.
                if (value != _empOrt)
                {
                    _empOrt = value;
                    OrtHandler?.Invoke(this, new DatenQuelleEventArgs(_empOrt, true));
                }
            }
        }

        public DatenQuelleOrt EinwilligungQuelle
        {
            get => _einwilligungOrt;
            set
            {
                if (value != _einwilligungOrt)
                {
                    _einwilligungOrt = value;
                    // IstEmp is false here so a handler can tell a consent change from an eMP
                    // change.
                    OrtHandler?.Invoke(this, new DatenQuelleEventArgs(_einwilligungOrt, false));
                }
            }
        }


        public string Anzeige
        {
            get => " Einwilligung: " + GibOrt(EinwilligungQuelle) + "  --  eMP: " + GibOrt(EmpQuelle);
        }

        /// <summary>
        /// Maps each known source to German display text; any value not listed yields an empty
        /// string.
        /// </summary>
        string GibOrt(DatenQuelleOrt quelle)
        {
            var ergebnis = "";
            switch (quelle)
            {
                case DatenQuelleOrt.NichtVorhanden:
                    ergebnis = "keine Quelle vorhanden";
                    break;
                case DatenQuelleOrt.Karte:
                    ergebnis = "von eGK";
                    break;
                case DatenQuelleOrt.LokalErstellung:
                    ergebnis = "aus EL (Erstellungsdaten)";
                    break;
                case DatenQuelleOrt.LokalKarte:
                    ergebnis = "aus EL (alte eGK-Daten)";
                    break;
                case DatenQuelleOrt.Bmp:
                    ergebnis = "von BMP";
                    break;
            }
            return ergebnis;

        }

        

    }
}
