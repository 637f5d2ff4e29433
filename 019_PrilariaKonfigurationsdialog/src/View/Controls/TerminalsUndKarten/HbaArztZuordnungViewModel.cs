/*
 * Assigns a health professional card's ICCSN to the selected doctor's entry, either as the main
 * card or as the reserve card. All doctor records live in one list, which is saved as a whole and
 * then fetched again. Initialisieren must run first, and GewaehlteArztDaten must be set before
 * either assignment method is called.
 */
using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Model;
using Prilaria.TiAdapter;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Prilaria.Konfigurationsdialog.View.Controls.TerminalsUndKarten
{
    class HbaArztZuordnungViewModel : INotifyPropertyChanged
    {
        private DataManager _datamanager;
        public List<HbaDaten> AlleHbaDaten { get; set; }
        public HbaDaten GewaehlteArztDaten { get; set; }
        public KarteModel GewaehlteHba { get; set; }

        public HbaArztZuordnungViewModel()
        {
        }

        public void Initialisieren(DataManager dataManager, KarteModel gewaehlteHba)
        {
            _datamanager = dataManager;
            GewaehlteHba = gewaehlteHba;
            AlleHbaDaten = _datamanager.GibAlleHbaDaten();
            OnPropertyChanged(string.Empty);

        }

        internal void AktualisiereMitDatenabruf()
        {
            AlleHbaDaten = _datamanager.GibAlleHbaDaten();
            OnPropertyChanged(nameof(AlleHbaDaten));
        }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        public event PropertyChangedEventHandler PropertyChanged;


        /// <summary>
        /// Makes the ICCSN the selected doctor's reserve card. If it was also that doctor's main
        /// card, the main slot is cleared. For example, main A and reserve B become main empty and
        /// reserve A when A is assigned as reserve.
        /// </summary>
        internal void IccsnAlsReserveHbaEintragen(string gewaehlteIccsn, string alterArztName)
        {

            if (alterArztName == string.Empty)
            {
                GewaehlteArztDaten.IccsnReserveHba = gewaehlteIccsn;
                GewaehlteArztDaten.IccsnHba = gewaehlteIccsn == GewaehlteArztDaten.IccsnHba ? string.Empty : GewaehlteArztDaten.IccsnHba;
            }
            else
            {
                // Only the first doctor with that name is changed. An unknown name skips this
                // step, but the selected doctor is still updated.
                var arzt = AlleHbaDaten.Where(x => x.Name == alterArztName).FirstOrDefault();
                if (arzt != null)
                {
                    // The previous holder loses the ICCSN from both slots, while a different card
                    // in either slot is kept.
                    arzt.IccsnHba = gewaehlteIccsn == arzt.IccsnHba ? string.Empty : arzt.IccsnHba;
                    arzt.IccsnReserveHba = gewaehlteIccsn == arzt.IccsnReserveHba ? string.Empty : arzt.IccsnReserveHba;
                }
                GewaehlteArztDaten.IccsnReserveHba = gewaehlteIccsn;
                GewaehlteArztDaten.IccsnHba = gewaehlteIccsn == GewaehlteArztDaten.IccsnHba ? string.Empty : GewaehlteArztDaten.IccsnHba;
            }

            // The whole list is saved and then fetched again, which raises a change for
            // AlleHbaDaten.
            _datamanager.SpeichernHbaDaten(AlleHbaDaten);
            AktualisiereMitDatenabruf();
        }

        /// <summary>
        /// Works like the reserve method with the slots swapped: the ICCSN becomes the main card
        /// and is removed from the reserve slot if it was there.
        /// </summary>
        internal void IccsnAlsNormaleHbaEintragen(string gewaehlteIccsn, string alterArztName)
        {
            if (alterArztName == string.Empty)
            {
                GewaehlteArztDaten.IccsnHba = gewaehlteIccsn;
                GewaehlteArztDaten.IccsnReserveHba = GewaehlteArztDaten.IccsnReserveHba == gewaehlteIccsn ? string.Empty : GewaehlteArztDaten.IccsnReserveHba;
            }
            else
            {
                // Only the first doctor with that name is changed. An unknown name leaves just the
                // selected doctor to update.
                var arzt = AlleHbaDaten.Where(x => x.Name == alterArztName).FirstOrDefault();
                if (arzt != null)
                {
                    arzt.IccsnHba = gewaehlteIccsn == arzt.IccsnHba ? string.Empty : arzt.IccsnHba;
                    arzt.IccsnReserveHba = gewaehlteIccsn == arzt.IccsnReserveHba ? string.Empty : arzt.IccsnReserveHba;
                }
                GewaehlteArztDaten.IccsnHba = gewaehlteIccsn;
                GewaehlteArztDaten.IccsnReserveHba = gewaehlteIccsn == GewaehlteArztDaten.IccsnReserveHba ? string.Empty : GewaehlteArztDaten.IccsnReserveHba;
            }

            _datamanager.SpeichernHbaDaten(AlleHbaDaten);
            AktualisiereMitDatenabruf(); 

        }
    }
}
