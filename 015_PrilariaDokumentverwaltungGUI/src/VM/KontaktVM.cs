/*
 * Exposes a Kontakt's type and value to bindings, writing each change through to the wrapped
 * Kontakt and raising its change notification.
 */
using Prilaria.Common;
using Prilaria.Dokumentverwaltung.DataClasses;
using System;
using Prilaria.TI.Ihe;

namespace Prilaria.Dokumentverwaltung.GUI.VM
{
    public class KontaktVM : BindableBase
    {

        public KontaktVM()
        {
            Kontakt = new Kontakt();
        }
        /// <summary>
        /// Replacing Kontakt itself raises no notification, so Typ and Wert bindings are not
        /// refreshed.
        /// </summary>
        public Kontakt Kontakt { get; set; }

        public KontaktTyp Typ
        {
            get => Kontakt.Typ;
            set
            {
                Kontakt.Typ = value;
                RaisePropertyChanged(nameof(Typ));
            }
        }

        public String Wert
        {
            get => Kontakt.Wert;
            set
            {
                Kontakt.Wert = value;
                RaisePropertyChanged(nameof(Wert));
            }
        }

    }
}
