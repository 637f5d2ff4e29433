/*
 * Wraps the outcome of an operation: a payload of any type, a type tag, a status text and an
 * optional error. A new instance starts as a warning with an empty type tag, so the status only
 * reads OK after a caller sets it.
 */
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("A4346DB8-3064-475E-9C3F-12636C0E3DD1")]
    [ClassInterface(ClassInterfaceType.None)]
    public class Ergebnis : IErgebnis
    {
        public enum Result { OK, Warning };
       
        /// <summary>
        /// StatusResult is a string, filled from the enum's name, so it holds the text Warning and
        /// not a number.
        /// </summary>
        public Ergebnis()
        {
            StatusResult = Result.Warning.ToString();
            Typ = string.Empty;
        }

        /// <summary>
        /// Typed as object so that any result type fits; Typ is the only hint of what it holds, and
        /// it starts empty.
        /// </summary>
        public object Objekt
        {
            get;
            set;
        }
        
        public string Typ
        {
            get;
            set;
        }

        public Fehler StatusError
        {
            get;
            set;
        }

        public string StatusResult
        {
            get;
            set;
        }
    }
}
