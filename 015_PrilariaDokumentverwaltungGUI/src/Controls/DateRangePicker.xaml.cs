/*
 * Offers a month range choice drawn from a bound collection of dates and writes the result as a
 * first-day/last-day pair to ZeitspanneErgebnis. Assigning DateTimes fills four selection lists
 * (from and to years and months) with the distinct values found in the dates. Choosing a year
 * rebuilds that side's month list from the dates in that year and narrows the other side's years.
 * Choosing a month narrows the other side's months when both years match. Each selection setter
 * that sees a change ends by calling ZeitspanneAnpassen, which fills unset parts with the widest
 * defaults. The private selection fields hold 0 for nothing chosen, and the defaults and the
 * guards depend on that value.
 */
using System;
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
    /// Lets the user pick a month range from the <seealso cref="DateTimes"/>-Collection, which fills the dropdown-lists of years and months.
    /// The selected range is provided in <seealso cref="ZeitspanneErgebnis"/>.
    /// </summary>
    public partial class DateRangePicker : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Registered with a change callback, so assigning a new collection rebuilds all lists.
        /// Changes made inside an already assigned collection do not raise the callback.
        /// </summary>
        public static readonly DependencyProperty DateTimesProperty =
            DependencyProperty.Register(
                nameof(DateTimes),
                typeof(IEnumerable<DateTime>),
                typeof(DateRangePicker),
                new PropertyMetadata(new PropertyChangedCallback(OnDateTimesChanged))
            );

        public IEnumerable<DateTime> DateTimes
        {
            get => (IEnumerable<DateTime>)GetValue(DateTimesProperty);
            set => SetValue(DateTimesProperty, value);
        }

        /// <summary>
        /// Written by ZeitspanneAnpassen as (first day of the from month, last day of the to
        /// month). It has no callback, so setting it from outside does not change any selection.
        /// </summary>
        public static readonly DependencyProperty ZeitspanneErgebnisProperty =
                DependencyProperty.Register(
                        nameof(ZeitspanneErgebnis),
                        typeof(Tuple<DateTime, DateTime>),
                        typeof(DateRangePicker)
                );

        public Tuple<DateTime, DateTime> ZeitspanneErgebnis
        {
            get => (Tuple<DateTime, DateTime>)GetValue(ZeitspanneErgebnisProperty);
            set => SetValue(ZeitspanneErgebnisProperty, value);
        }
        
        /// <summary>
        /// Sorts the incoming list in place before storing it, so the caller's list object also
        /// ends up in ascending order. A null value throws in Sort.
        /// </summary>
        public List<int> VonJahre
        {
            get => _vonJahre;
            set
            {
                value.Sort();
                _vonJahre = value;
                OnPropertyChanged(nameof(VonJahre));
            }
        }

        public List<int> BisJahre
        {
            get => _bisJahre;
            set
            {
                value.Sort();
                _bisJahre = value;
                OnPropertyChanged(nameof(BisJahre));
            }
        }

        /// <summary>
        /// Keys are month numbers from 1 to 12 and values are the current culture's month names.
        /// Unlike the year lists, no sorting is done here.
        /// </summary>
        public Dictionary<int, string> VonMonate
        {
            get => _vonMonate;
            set
            {
                _vonMonate = value;
                OnPropertyChanged(nameof(VonMonate));
            }
        }

        public Dictionary<int, string> BisMonate
        {
            get => _bisMonate;
            set
            {
                _bisMonate = value;
                OnPropertyChanged(nameof(BisMonate));
            }
        }

        /// <summary>
        /// Neither month setter raises PropertyChanged, so code that resets a month also clears the
        /// combo directly through SelectedIndex. A change narrows the to months when both years
        /// match, then recomputes the range.
        /// </summary>
        public int SelectedVonMonat
        {
            get => _selectedVonMonat;
            set
            {
                if (_selectedVonMonat != value)
                {
                    _selectedVonMonat = value;
                    MonateEinschraenken(Enums.VonBisTyp.Von);
                    ZeitspanneAnpassen();
                }
            }
        }

        /// <summary>
        /// The field is set first, so MonatWertebereichAnpassen compares the new year against the
        /// to year. That call rebuilds the from months and clears the from month. Only after that
        /// are the to years limited to this year and later.
        /// </summary>
        public int SelectedVonJahr
        {
            get => _selectedVonJahr;
            set
            {
                if (_selectedVonJahr != value)
                {
                    _selectedVonJahr = value;
                    MonatWertebereichAnpassen(value, Enums.VonBisTyp.Von);
                    JahrWertebereichAnpassen(value, Enums.VonBisTyp.Von);
                    OnPropertyChanged(nameof(SelectedVonJahr));
                    ZeitspanneAnpassen();
                }
            }
        }

        /// <summary>
        /// Mirror of SelectedVonMonat: a change narrows the from months when both years match, then
        /// recomputes the range.
        /// </summary>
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

        /// <summary>
        /// Mirror of SelectedVonJahr: it rebuilds and clears the to months, then limits the from
        /// years to this year and earlier.
        /// </summary>
        public int SelectedBisJahr
        {
            get => _selectedBisJahr;
            set
            {
                if (_selectedBisJahr != value)
                {
                    _selectedBisJahr = value;
                    MonatWertebereichAnpassen(value, Enums.VonBisTyp.Bis);
                    JahrWertebereichAnpassen(value, Enums.VonBisTyp.Bis);
                    OnPropertyChanged(nameof(SelectedBisJahr));
                    ZeitspanneAnpassen();
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        List<int> _vonJahre;
        List<int> _bisJahre;
        Dictionary<int, string> _vonMonate;
        Dictionary<int, string> _bisMonate;
        int _selectedVonMonat;
        int _selectedVonJahr;
        int _selectedBisMonat;
        int _selectedBisJahr;

        #region DateTimes Property & DependencyProperty

        /// <summary>
        /// Creates a new DateRangePicker-Instance
        /// </summary>
        public DateRangePicker()
        {
            InitializeComponent();
            DataContextChanged += DateRangePicker_DataContextChanged;
        }

        /// <summary>
        /// Only a DokumentListeVM context is hooked, so that its DatumFilterEntferntEvent can clear
        /// the selections here.
        /// </summary>
        private void DateRangePicker_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (DataContext is VM.DokumentListeVM vm)
            {
                vm.DatumFilterEntferntEvent += Vm_DatumFilterEntferntEvent;
            }
        }

        /// <summary>
        /// Clears the selection of all four combos, then recomputes the range. Any selection field
        /// left at 0 falls back to the earliest or latest year in DateTimes and to January or
        /// December.
        /// </summary>
        private void Vm_DatumFilterEntferntEvent(object sender, EventArgs e)
        {
            VonMonatCombo.SelectedIndex = -1;
            BisMonatCombo.SelectedIndex = -1;
            VonJahrCombo.SelectedIndex = -1;
            BisJahrCombo.SelectedIndex = -1;
            ZeitspanneAnpassen();
        }

        /// <summary>
        /// The static callback required by the dependency property system. It forwards to the
        /// instance after the type check.
        /// </summary>
        static void OnDateTimesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DateRangePicker control))
                return;
            control.FuelleListen();
        }
        #endregion


        /// <summary>
        /// Acts only when both years are chosen and equal. A chosen to month limits the from months to those
        /// at or before it, and a chosen from month limits the to months to those at or after it,
        /// both within that year. For example, with both years 2023 and to month 6, the from list
        /// keeps only months 1–6 that occur in 2023.
        /// </summary>
        private void MonateEinschraenken(Enums.VonBisTyp vonBis)
        {
            //Defines the range of available months based on the lower and upper bound if the years are the same
            if (SelectedBisJahr == SelectedVonJahr && SelectedVonJahr != 0)
            {
                if (vonBis == Enums.VonBisTyp.Bis)
                    if (SelectedBisMonat != 0)
                    {
                        var monthlist = new List<int>();
                        // Scans all dates again instead of the current list. Months removed
                        // earlier can come back when the bound widens, for example when the to
                        // month moves from 6 to 9.
                        foreach (DateTime item in DateTimes)
                        {
                            if (!monthlist.Contains(item.Month))
                                if (item.Month <= SelectedBisMonat && item.Year == SelectedVonJahr)
                                    monthlist.Add(item.Month);
                        }
                        var dict = new Dictionary<int, string>();
                        foreach (var item in monthlist)
                        {
                            dict.Add(item, CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(item));
                        }
                        VonMonate = dict;
                    }

                if (vonBis == Enums.VonBisTyp.Von)
                    if (SelectedVonMonat != 0)
                    {
                        // Mirror scan for the to side: it keeps months at or after the from month
                        // that fall in the shared year.
                        var monthlist = new List<int>();
                        foreach (DateTime item in DateTimes)
                        {
                            if (!monthlist.Contains(item.Month))
                                if (item.Month >= SelectedVonMonat && item.Year == SelectedBisJahr)
                                    monthlist.Add(item.Month);
                        }
                        var dict = new Dictionary<int, string>();
                        foreach (var item in monthlist)
                        {
                            dict.Add(item, CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(item));
                        }
                        BisMonate = dict;
                    }
            }
        }

        /// <summary>
        /// Narrows the other side's years so the range cannot run backwards. For example, a from
        /// year of 2022 leaves the to list with 2022 and later. A year of 0 (nothing chosen) leaves
        /// the lists untouched.
        /// </summary>
        private void JahrWertebereichAnpassen(int jahr, Enums.VonBisTyp vonBis)
        {
            if (jahr == 0)
                return;

            if (vonBis == Enums.VonBisTyp.Von)
            {
                // The saved value is written back after the list is replaced. The setter skips
                // equal values, so if the field still holds the saved year, the write-back changes
                // nothing. A saved 0 also clears the combo.
                var selectedOldYear = SelectedBisJahr;// Lasts the YearCombo item selection when updating the ItemsSource, cause it will be set - 1 by the update.
                BisJahre = DateTimes.Where(x => x.Year >= jahr)
                                .Select(x => x.Year).Distinct().ToList();
                if (selectedOldYear == 0)
                {
                    SelectedBisJahr = 0;
                    BisJahrCombo.SelectedIndex = -1;
                }
                SelectedBisJahr = selectedOldYear;
            }
            if (vonBis == Enums.VonBisTyp.Bis)
            {
                var selectedOldYear = SelectedVonJahr;// Lasts the YearCombo item selection when updating the ItemsSource, cause it will be set - 1 by the update.
                VonJahre = DateTimes.Where(x => x.Year <= jahr)
                                .Select(x => x.Year).Distinct().ToList();
                if (selectedOldYear == 0)
                {
                    SelectedVonJahr = 0;
                    VonJahrCombo.SelectedIndex = -1;
                }
                SelectedVonJahr = selectedOldYear;
            }

        }

        /// <summary>
        /// Rebuilds the month list of the given side from the months that occur in jahr, without
        /// duplicates. For jahr 0 no date matches, since DateTime years start at 1, so the list
        /// ends up empty. Afterwards the side's month selection is reset, so picking a year clears
        /// that side's month.
        /// </summary>
        private void MonatWertebereichAnpassen(int jahr, Enums.VonBisTyp vonBis)
        {
            //Wenn VonJahr ausgewählt wird, müssen wir die Anzahl der Monate limitieren, 
            //Da wir nicht auf die gleichen Monate im anderen Jahr greifen können.
            var monthList = DateTimes.Where(x => x.Year == jahr)
                            .Select(x => x.Month).ToList();
            // The caller has already stored the new year, so this compares current values.
            // Example: from 2023 with month 4 chosen, then choosing to year 2023 keeps only 2023's
            // months from 4 on.
            if (SelectedBisJahr == SelectedVonJahr)
            {
                //Wenn sich die Jahre im selben befinden, müssen wir noch zusätzlich den Monatsbereich
                //des jeweils anderen Jahre berücksichtigen
                if (vonBis == Enums.VonBisTyp.Bis)
                    if (SelectedVonMonat != 0)//Wenn ein Monat ausgewählt ist, dann wird der andere Jahresmonatsbereich eingeschrenkt
                        monthList = monthList.Where(x => x >= SelectedVonMonat).ToList();

                if (vonBis == Enums.VonBisTyp.Von)
                    if (SelectedBisMonat != 0)
                        monthList = monthList.Where(x => x <= SelectedBisMonat).ToList();
            }
            //convert our selected month list, into a dict that the itemssourcebinding understands
            var dict = new Dictionary<int, string>();
            foreach (var item in monthList)
            {
                // The dates repeat months, so duplicates are skipped before adding.
                if (!dict.ContainsKey(item))
                    dict.Add(item, CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(item));
            }
            if (vonBis == Enums.VonBisTyp.Von)
            {
                VonMonate = new Dictionary<int, string>(dict);
                SelectedVonMonat = 0;
                VonMonatCombo.SelectedIndex = -1;
            }
            if (vonBis == Enums.VonBisTyp.Bis)
            {
                BisMonate = new Dictionary<int, string>(dict);
                SelectedBisMonat = 0;
                BisMonatCombo.SelectedIndex = -1;
            }
        }

        /// <summary>
        /// Unset parts take the widest value: missing years come from the earliest and latest date,
        /// and missing months become 1 and 12. Example: from 2022 with no month and to 2024/2 gives
        /// 2022-01-01 to 2024-02-29, because DaysInMonth accounts for the leap year. Min and Max
        /// throw when DateTimes is empty or null.
        /// </summary>
        private void ZeitspanneAnpassen()
        {
            //Wenn man den "Zurücksetzen"-Button drückt,
            //muss der Defaultwert wieder geschrieben werden
            int vonJ = SelectedVonJahr == 0 ? DateTimes.Min().Year : SelectedVonJahr;
            int vonM = SelectedVonMonat == 0 ? 1 : SelectedVonMonat;
            int bisJ = SelectedBisJahr == 0 ? DateTimes.Max().Year : SelectedBisJahr;
            int bisM = SelectedBisMonat == 0 ? 12 : SelectedBisMonat;

            int lastDayOfBisMonat = DateTime.DaysInMonth(bisJ, bisM);

            var vonErgebnis = new DateTime(vonJ, vonM, 1); //Am ersten Tag jedes Monats beginnen
            // The end value is midnight at the start of the last day, not the end of that day.
            var bisErgebnis = new DateTime(bisJ, bisM, lastDayOfBisMonat);//Am letzten Tag jedes Monats beenden

            ZeitspanneErgebnis = new Tuple<DateTime, DateTime>(vonErgebnis, bisErgebnis);
        }
        
        /// <summary>
        /// Fills both sides with the same distinct years and months from all dates, whatever year a
        /// month occurs in. A null DateTimes leaves the lists as they were.
        /// </summary>
        private void FuelleListen()
        {
            if (DateTimes == null)
                return;
            
            var vonMonate = new Dictionary<int, string>();
            var vonJahre = new List<int>();
            var bisMonate = new Dictionary<int, string>();
            var bisJahre = new List<int>();
            
            foreach (DateTime datum in DateTimes)
            {
                if (!vonJahre.Contains(datum.Year))
                    vonJahre.Add(datum.Year);
                // This lookup checks for an existing key, so Add never meets a duplicate month.
                if (vonMonate.Where(x => x.Key == datum.Month).Count() < 1)
                    vonMonate.Add(datum.Month, CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(datum.Month));
                if (!bisJahre.Contains(datum.Year))
                    bisJahre.Add(datum.Year);
                if (bisMonate.Where(x => x.Key == datum.Month).Count() < 1)
                    bisMonate.Add(datum.Month, CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(datum.Month));

            }
            // Each property gets its own copy, so later narrowing of one side does not touch the
            // other side's list.
            VonMonate = new Dictionary<int, string>(vonMonate);
            VonJahre = new List<int>(vonJahre);
            BisMonate = new Dictionary<int, string>(bisMonate);
            BisJahre = new List<int>(bisJahre);
        }
    }
}
