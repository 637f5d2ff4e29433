/*
 * Lets the user pick a from/to range by month and year, offering only years and months that occur
 * in the bound DateTimes collection, and publishes the chosen span through ZeitspanneErgebnis.
 * Setting DateTimes fills all four option lists. Choosing a year rebuilds that side's months and
 * narrows the other side's years. Choosing a month narrows the other side's months when both years
 * match. Each of these changes ends by recomputing the span. Zero in any selected field means
 * nothing is chosen and is replaced by the widest bound when the span is built, and a
 * DatumFilterEntferntEvent from a DokumentListeVM data context clears the combos and rebuilds the
 * lists.
 */
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Prilaria.Dokumentverwaltung.GUI.VM;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// Interaction logic for VarDateRangePicker.xaml
    /// </summary>
    /// 
    /// <example>
    /// <controls:VarDateRangePicker x:Name="DateRangePicker" DateTimes="{Binding VarDateBesteTreffer}" ZeitspanneErgebnis="{Binding VarDateZeitspanneErgebnis}"/>
    /// </example> 
    public partial class VarDateRangePicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Option collections behind the combos; the year lists are sorted ascending by their
        /// setters, and the month dictionaries map a month number to the current culture's month
        /// name.
        /// </summary>
        private List<int> _vonJahre;
        private List<int> _bisJahre;
        private Dictionary<int, string> _vonMonate;
        private Dictionary<int, string> _bisMonate;
        /// <summary>
        /// Current selections, where zero means no choice; the narrowing methods and
        /// ZeitspanneAnpassen test for that zero.
        /// </summary>
        private int _selectedVonMonat;
        private int _selectedVonJahr;
        private int _selectedBisMonat;
        private int _selectedBisJahr;

        /// <summary>
        /// Input collection of year/month entries; assigning a new collection runs
        /// OnDateTimesChanged, which rebuilds all option lists.
        /// </summary>
        public static readonly DependencyProperty DateTimesProperty =
            DependencyProperty.Register("DateTimes", typeof(IEnumerable<VarDateTime>), typeof(VarDateRangePicker), new PropertyMetadata(new PropertyChangedCallback(OnDateTimesChanged)));
        public IEnumerable<VarDateTime> DateTimes
        {
            get => (IEnumerable<VarDateTime>)GetValue(DateTimesProperty);
            set => SetValue(DateTimesProperty, value);
        }

        /// <summary>
        /// Output pair (from, to) written by ZeitspanneAnpassen; it is registered without metadata,
        /// so setting it from outside runs no callback here.
        /// </summary>
        public static readonly DependencyProperty ZeitspanneErgebnisProperty =
            DependencyProperty.Register("ZeitspanneErgebnis", typeof(System.Tuple<System.DateTime, System.DateTime>), typeof(VarDateRangePicker));
        public System.Tuple<System.DateTime, System.DateTime> ZeitspanneErgebnis
        {
            get => (System.Tuple<System.DateTime, System.DateTime>)GetValue(ZeitspanneErgebnisProperty);
            set => SetValue(ZeitspanneErgebnisProperty, value);
        }


        public List<int> VonJahre
        {
            get => _vonJahre;
            // Sorts the incoming list in place before storing it, so the caller's list is
            // reordered as well.
            set
            {
                value.Sort();
                _vonJahre = value;
                OnPropertyChanged();
            }
        }
        public List<int> BisJahre
        {
            get => _bisJahre;
            set
            {
                value.Sort();
                _bisJahre = value;
                OnPropertyChanged();
            }
        }

        public Dictionary<int, string> VonMonate
        {
            get => _vonMonate;
            set
            {
                _vonMonate = value;
                OnPropertyChanged();
            }
        }
        public Dictionary<int, string> BisMonate
        {
            get => _bisMonate;
            set
            {
                _bisMonate = value;
                OnPropertyChanged();
            }
        }

        public int SelectedVonMonat
        {
            get => _selectedVonMonat;
            set
            {
                // Unlike the year setters, no change notification is raised here; the new value
                // only narrows the Bis months and recomputes the span.
                if (_selectedVonMonat != value)
                {
                    _selectedVonMonat = value;
                    MonateEinschraenken(Enums.VonBisTyp.Von);
                    ZeitspanneAnpassen();
                }
            }
        }

        public int SelectedVonJahr
        {
            get => _selectedVonJahr;
            set
            {
                // Order matters: the Von months for the new year are rebuilt first, which also
                // resets the Von month to 0, then the Bis years are narrowed, and the span is
                // computed last so it sees the reset month.
                if (_selectedVonJahr != value)
                {
                    _selectedVonJahr = value;
                    MonatWertebereichAnpassen(value, Enums.VonBisTyp.Von);
                    JahrWertebereichAnpassen(value, Enums.VonBisTyp.Von);
                    OnPropertyChanged();
                    ZeitspanneAnpassen();
                }
            }
        }

        public int SelectedBisMonat
        {
            get => _selectedBisMonat;
            set
            {
                if (_selectedBisMonat != value)
                {
                    _selectedBisMonat = value;
                    MonateEinschraenken(Enums.VonBisTyp.Bis);
                    ZeitspanneAnpassen();
                }
            }
        }

        public int SelectedBisJahr
        {
            get => _selectedBisJahr;
            set
            {
                // Mirror of SelectedVonJahr for the Bis side: rebuilds the Bis months, narrows the
                // Von years, notifies, then recomputes the span.
                if (_selectedBisJahr != value)
                {
                    _selectedBisJahr = value;
                    MonatWertebereichAnpassen(value, Enums.VonBisTyp.Bis);
                    JahrWertebereichAnpassen(value, Enums.VonBisTyp.Bis);
                    OnPropertyChanged();
                    ZeitspanneAnpassen();
                }
            }
        }

        public VarDateRangePicker()
        {
            InitializeComponent();
            // The handler subscribes to the view model's filter-removed event each time the data
            // context changes.
            DataContextChanged += DateRangePicker_DataContextChanged;
        }

        private void DateRangePicker_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a DokumentListeVM context is wired up; any other context leaves the control
            // without reset handling.
            if (DataContext is DokumentListeVM vm)
            {
                vm.DatumFilterEntferntEvent += Vm_DatumFilterEntferntEvent;
            }
        }

        private void Vm_DatumFilterEntferntEvent(object sender, System.EventArgs e)
        {
            // The combos are emptied first so no item stays shown, then the lists are rebuilt from
            // DateTimes and the span is recomputed from the selected values as they are now.
            VonMonatCombo.SelectedIndex = -1;
            BisMonatCombo.SelectedIndex = -1;
            VonJahrCombo.SelectedIndex = -1;
            BisJahrCombo.SelectedIndex = -1;
            FuelleListen();
            ZeitspanneAnpassen();
        }

        private static void OnDateTimesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Static property callback; FuelleListen returns early when the new value is null.
            if (d is VarDateRangePicker self)
            {
                self.FuelleListen();
            }
        }

        /// <summary>
        /// Keeps the from month not later than the to month within one year by narrowing the
        /// opposite side's list; it does nothing unless both years are chosen and equal.
        /// </summary>
        private void MonateEinschraenken(Enums.VonBisTyp vonBis)
        {
            // ist Von-bis-Jahr gleich, dann kann der Monateberech von Monat 1 bzw. bis Monat 12 eingeschränkt werden
            if (this.SelectedBisJahr == this.SelectedVonJahr && this.SelectedVonJahr != 0)
            {
                // Example: both years 2020 with data months 3, 5 and 8; choosing Bis month 5
                // leaves the Von months as 3 and 5.
                if (vonBis == Enums.VonBisTyp.Bis && this.SelectedBisMonat != 0)
                {
                    // Monate im Von - Bereich, die bis einschliesslich dem BisMonat liegen und dabei gleichzeitig im gleichen Jahr "vonBis" wie der BisMonat liegen
                    var monate = new List<int>();
                    foreach (var date in DateTimes)
                    {
                        // Repeated months are skipped through monate.Contains; entries without a
                        // month are ignored.
                        if (date.Monat.HasValue && !monate.Contains(date.Monat.Value) && date.Monat <= SelectedBisMonat && date.Jahr == this.SelectedVonJahr)
                        {
                            monate.Add(date.Monat.Value);
                        }
                    }

                    // Keys are added in ascending order, and labels come from the current culture,
                    // so the names follow the UI language.
                    Dictionary<int, string> temp = new Dictionary<int, string>();
                    foreach (int key in monate.OrderBy(x => x))
                        temp.Add(key, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(key));
                    this.VonMonate = temp;
                }
                if (vonBis == Enums.VonBisTyp.Von)
                {
                    // The Bis months are narrowed to those at or after the Von month, once a Von
                    // month has been chosen.
                    if (this.SelectedVonMonat != 0)
                    {
                        // Monate im Bis - Bereich, die ab einschliesslich dem VonMonat liegen und dabei gleichzeitig im gleichen Jahr "vonBis" wie der SelectedVonMonat liegen
                        var monate = new List<int>();
                        foreach (var date in DateTimes)
                        {
                            // Example: both years 2020 with data months 3, 5 and 8; choosing Von
                            // month 5 leaves the Bis months as 5 and 8.
                            if (date.Monat.HasValue && !monate.Contains(date.Monat.Value) && date.Monat >= this.SelectedVonMonat && date.Jahr == this.SelectedBisJahr)
                            {
                                monate.Add(date.Monat.Value);
                            }
                        }
                        Dictionary<int, string> temp = new Dictionary<int, string>();
                        foreach (int key in monate.OrderBy(x => x))
                            temp.Add(key, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(key));
                        this.BisMonate = temp;
                    }
                }
            }
        }

        /// <summary>
        /// Narrows the opposite side's year list so the from year cannot exceed the to year; a year
        /// of 0 returns at once and leaves the other list as it is.
        /// </summary>
        private void JahrWertebereichAnpassen(int jahr, Enums.VonBisTyp vonBis)
        {
            if (jahr == 0)
            {
                return;
            }
            if (vonBis == Enums.VonBisTyp.Von)
            {
                // The Bis year is saved before the list is replaced so it can be written back
                // afterwards.
                var bis = this.SelectedBisJahr;
                // Example: data years 2018, 2020 and 2021 with Von set to 2020 gives BisJahre 2020
                // and 2021, sorted by the setter.
                BisJahre = DateTimes.Where(x => x.Jahr >= jahr).Select(x => x.Jahr).Distinct().ToList();
                // Weiterschaltung von COmbo ist abhängig davon, was im originalen Combo steht. wenn 0 dann nachfolgendes Combo auch "0" selektieren
                if (bis == 0)
                {
                    this.SelectedBisJahr = 0;
                    // With no Bis year chosen, the combo index is cleared so the new list shows no
                    // item.
                    BisJahrCombo.SelectedIndex = -1;
                }
                // The setter only acts when the value differs from the current one, so an
                // unchanged year causes no further recomputation.
                this.SelectedBisJahr = bis;
            }
            if (vonBis == Enums.VonBisTyp.Bis)
            {
                var von = this.SelectedVonJahr;
                // Example: data years 2018, 2020 and 2021 with Bis set to 2020 gives VonJahre 2018
                // and 2020.
                VonJahre = DateTimes.Where(x => x.Jahr <= jahr).Select(x => x.Jahr).Distinct().ToList();
                if (von == 0)
                {
                    this.SelectedVonJahr = 0;
                    VonJahrCombo.SelectedIndex = -1;
                }
                this.SelectedVonJahr = von;
            }
        }

        /// <summary>
        /// Rebuilds one side's month list for the given year and clears that side's month choice,
        /// because a month chosen for the old year may not exist in the new one.
        /// </summary>
        private void MonatWertebereichAnpassen(int jahr, Enums.VonBisTyp vonBis)
        {
            // mögliche Monatswerte für jeweils Von und Bis setzen.
            List<int> monate = DateTimes.Where(x => x.Jahr == jahr && x.Monat.HasValue).Select(x => x.Monat.Value).ToList();
            // The narrowing by the opposite side's month applies only while both sides share a year.
            if (this.SelectedBisJahr == this.SelectedVonJahr)
            {
                // Example: both years 2020, Von month 4, data months 2, 4 and 7 gives Bis months 4
                // and 7.
                if (vonBis == Enums.VonBisTyp.Bis && this.SelectedVonMonat != 0)
                {
                    monate = monate.Where(x => x >= this.SelectedVonMonat).ToList();
                }
                if (vonBis == Enums.VonBisTyp.Von && this.SelectedBisMonat != 0)
                {
                    monate = monate.Where(x => x <= this.SelectedBisMonat).ToList();
                }
            }
            // Several dates can share a month; ContainsKey guards against Dictionary.Add throwing
            // on a repeated key.
            var temp = new Dictionary<int, string>();
            foreach (int key in monate)
            {
                if (!temp.ContainsKey(key))
                {
                    temp.Add(key, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(key));
                }
            }
            // The SortedDictionary orders the months ascending before they are copied into the
            // property's Dictionary type.
            SortedDictionary<int, string> container = new SortedDictionary<int, string>(temp);
            if (vonBis == Enums.VonBisTyp.Von)
            {
                this.VonMonate = new Dictionary<int, string>(container);
                // Writing 0 runs the month setter when a month had been chosen, which narrows the
                // other side and recomputes the span.
                this.SelectedVonMonat = 0;
                VonMonatCombo.SelectedIndex = -1;
            }
            if (vonBis == Enums.VonBisTyp.Bis)
            {
                this.BisMonate = new Dictionary<int, string>(container);
                this.SelectedBisMonat = 0;
                BisMonatCombo.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Builds the published span from the selections, falling back to the data's bounds for any
        /// side left at zero.
        /// </summary>
        private void ZeitspanneAnpassen()
        {
            // With no data, ZeitspanneErgebnis keeps its previous value.
            if (DateTimes == null || DateTimes.Count() < 1)
            {
                return;
            }
            // Example: data years 2019 and 2022 with nothing chosen gives 1 Jan 2019 to 31 Dec
            // 2022; with Bis set to 2022 and month 2 the span ends 28 Feb 2022.
            var vonJahr = this.SelectedVonJahr == 0 ? DateTimes.Select(x => x.Jahr).Min() : this.SelectedVonJahr;
            var vonMonat = this.SelectedVonMonat == 0 ? 1 : this.SelectedVonMonat;
            var bisJahr = this.SelectedBisJahr == 0 ? DateTimes.Select(x => x.Jahr).Max() : this.SelectedBisJahr;
            var bisMonat = this.SelectedBisMonat == 0 ? 12 : this.SelectedBisMonat;
            // The last day of the Bis month is used, so the span covers the whole closing month.
            var bisTag = System.DateTime.DaysInMonth(bisJahr, bisMonat);

            // Fallbacks kept when a constructor below throws: the earliest representable date and
            // the current time.
            var vonDate = System.DateTime.MinValue;
            var bisDate = System.DateTime.Now;

            try
            {
                vonDate = new System.DateTime(vonJahr, vonMonat, 1);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            try
            {
                bisDate = new System.DateTime(bisJahr, bisMonat, bisTag);
            }
            catch (System.Exception ex)
            {
                System.Console.WriteLine(ex);
            }
            this.ZeitspanneErgebnis = new System.Tuple<System.DateTime, System.DateTime>(vonDate, bisDate);
        }

        /// <summary>
        /// Fills all four option lists with every distinct year and month in DateTimes, with no
        /// narrowing, so the Von and Bis lists start out identical.
        /// </summary>
        private void FuelleListen()
        {
            if (DateTimes == null)
            {
                return;
            }
            var vonMonate = new Dictionary<int, string>();
            var vonJahre = new List<int>();
            var bisMonate = new Dictionary<int, string>();
            var bisJahre = new List<int>();

            // Years end up sorted by the property setters, while months keep the order in which
            // they are first seen.
            foreach (var datum in DateTimes)
            {
                if (!vonJahre.Contains(datum.Jahr))
                {
                    vonJahre.Add(datum.Jahr);
                }
                // An entry without a month contributes only its year.
                if (datum.Monat.HasValue)
                {
                    if (vonMonate.Where(x => x.Key == datum.Monat).Count() < 1)
                    {
                        vonMonate.Add(datum.Monat.Value, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(datum.Monat.Value));
                    }
                    if (bisMonate.Where(x => x.Key == datum.Monat).Count() < 1)
                    {
                        bisMonate.Add(datum.Monat.Value, System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(datum.Monat.Value));
                    }
                }
                if (!bisJahre.Contains(datum.Jahr))
                {
                    bisJahre.Add(datum.Jahr);
                }
            }

            // Each property gets its own copy, so the in-place sort in the year setters affects
            // only that copy.
            VonMonate = new Dictionary<int, string>(vonMonate);
            VonJahre = new List<int>(vonJahre);
            BisMonate = new Dictionary<int, string>(bisMonate);
            BisJahre = new List<int>(bisJahre);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName supplies the name of the calling property, so the setters pass no
        /// argument.
        /// </summary>
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
