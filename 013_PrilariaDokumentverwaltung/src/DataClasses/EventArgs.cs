using System;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    /// <summary>
    /// A message for the status bar. Busy toasts carry an ID that the toast ending them repeats;
    /// ToastTime is in seconds, 0 keeps the toast open.
    /// </summary>
    public class ToastEventArgs : EventArgs
    {
        public ToastType Typ { get; set; }
        public int? ID { get; set; }
        public string MainMessage { get; set; }
        public string SubMessage { get; set; }
        public int ToastTime { get; set; }
        public Exception Exc { get; set; }
    }

    public class BusyEventArgs : EventArgs
    {
        public bool Busy { get; set; }
        public string Text { get; set; }
    }

    /// <summary>Switches the hint adorner of one metadata field on or off.</summary>
    public class AdornerEventArgs : EventArgs
    {
        public HinzuPropertyTyp Property { get; set; }
        public bool Activate { get; set; }
    }

    /// <summary>Asks for the metadata dialog in the given mode for a document.</summary>
    public class MetadatenEventArgs : EventArgs
    {
        public Dokument Dokument { get; set; }
        public HinzuVmEnum Funktion { get; set; }
    }
}
