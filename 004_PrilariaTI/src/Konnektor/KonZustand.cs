/*
 * Holds one state entry: the error condition with its severity and type, the time from which it
 * holds, and a boolean value.
 */
using System;

using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{
    [ComVisible(true)]
    [Guid("A0019A03-E6EC-4511-BEE9-C3A4A5AFDA46")]
    [ClassInterface(ClassInterfaceType.None)]
    public class KonZustand : IKonZustand
    {
        public string ErrorCondition { get; set; }
        public string ErrorStateSeverity { get; set; }
        public string ErrorStateType { get; set; }
        public DateTime ValidFrom { get; set; }
        public bool Value { get; set; }



    }
}
