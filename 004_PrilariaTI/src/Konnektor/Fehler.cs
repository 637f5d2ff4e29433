/*
 * Holds an error: a message id, a timestamp and a list of trace entries with the details.
 */
using System;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("A8FA1E9E-3E84-457B-B92C-4C8AB563FA60")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Fehler : IFehler
    {
        public string MessageID { get; set; }

        public DateTime Timestamp { get; set; }

        /// <summary>
        /// Stays null until assigned; Timestamp is DateTime.MinValue if never set.
        /// </summary>
        public FehlerTrace[] Trace { get; set; }
    }
}
