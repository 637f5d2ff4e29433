namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Eventargumente für den Aufruf der Methodenausfürungshanders für den TI-Zugriff.
    /// </summary>
    class UebertragungStatusEventArgs
    {
        /// <summary>
        /// Fehlercode carries the adapter error code, which can be passed to
        /// SetzenAufKarteNachFehlercode.
        /// </summary>
        public UebertragungStatusEventArgs(UebertragungStatus status, string fehler, int code)
        {
            Status = status;
            Fehlermeldung = fehler;
            Fehlercode = code;
        }

        public UebertragungStatus Status { get; set; }

        public string Fehlermeldung { get; set; }

        public int Fehlercode { get; set; }
    }

    /// <summary>
    /// Eventarumente für Hinweis-Meldungen beim die Übertragen der Karten-eMP-Daten bei einem Karten-Nieveaudelta.
    /// </summary>
    class UebertragungHinweisEventArgs
    {
        public UebertragungHinweisEventArgs(string hinweis)
        {
            Hinweis = hinweis;
        }

        public string Hinweis { get; set; }
    }

}
