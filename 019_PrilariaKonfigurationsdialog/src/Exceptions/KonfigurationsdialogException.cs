/*
 * Serializable exception for this configuration dialog that offers the three usual Exception
 * constructors, each forwarding its message and inner exception to the base class.
 */
using System;

namespace Prilaria.Konfigurationsdialog.Exceptions
{
    [Serializable]
    public class KonfigurationsdialogException : Exception
    {
        public KonfigurationsdialogException() { }
        public KonfigurationsdialogException(string message) : base(message) { }
        public KonfigurationsdialogException(string nachricht, Exception innerException): base(nachricht, innerException) { }
    }
}
