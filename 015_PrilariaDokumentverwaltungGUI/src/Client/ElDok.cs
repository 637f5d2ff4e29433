/*
 * Holds a set of document values as plain get/set properties, exposed to COM under a fixed GUID
 * with no generated class interface, so COM callers reach it through IElDok. There is no logic or
 * validation; each property stores whatever is assigned.
 */
using System;
using System.Runtime.InteropServices;

namespace Prilaria.Dokumentverwaltung.GUI.Client
{
    /// <summary>
    /// C# Klasse ElDok
    /// ReSharper disable once InconsistentNaming
    /// </summary>
    [ComVisible(true)]
    [Guid("50FF8DD6-2B30-4AEB-8728-6CB70591D3A8")]
    [ClassInterface(ClassInterfaceType.None)]
    public class ElDok : IElDok
    {
        public string Te__pat { get; set; }
        public DateTime Te__dat { get; set; }
        public string Te_text { get; set; }
        public string Te__bed { get; set; }
        public string Te_spec { get; set; }
        public string Te_save { get; set; }
        public string Te__gyr { get; set; }
        public string Te__pro { get; set; }
        public string Te_dtim { get; set; }
        public bool Epa { get; set; }
        public string GUID { get; set; }
        public bool WurdeGeloescht { get; set; }
        public string Typ { get; set; }
        public string Status { get; set; }
    }
}
