/*
 * Gathers the filters that are in effect from any number of bound values into one non-generic
 * Stack. If the converter parameter is the string "Count", it returns how many there are instead
 * of the stack. Each value is tested against a fixed set of types. From observable collections of
 * Filter<T>, only items whose Gesetzt is true are pushed, while single Filter values for a date
 * range, a string or a string list are pushed whatever their Gesetzt state. A value that matches
 * none of the types adds nothing.
 */
using Prilaria.TI.Ihe;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DTO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class MultiFilterListConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Because this is a stack, enumerating the result yields filters in reverse push
            // order, so the filters of the last bound value come first.
            var stack = new Stack();

            // Every value is tested against each pattern in turn with independent if statements
            // rather than else-if.
            foreach (var val in values)
            {
                if (val is ObservableCollection<Filter<IHEXDSclassCode>> fs)
                {
                    foreach (var f in fs)
                    {
                        if (f.Gesetzt)
                        {
                            stack.Push(f);
                        }
                    }
                }
                if (val is ObservableCollection<Filter<IHEXDStypeCode>> ts)
                {
                    foreach (var t in ts)
                    {
                        if (t.Gesetzt)
                        {
                            stack.Push(t);
                        }
                    }
                }
                if (val is ObservableCollection<Filter<IHEXDSpracticeSettingCode>> ss)
                {
                    foreach (var s in ss)
                    {
                        if (s.Gesetzt)
                        {
                            stack.Push(s);
                        }
                    }
                }
                if (val is ObservableCollection<Filter<IheAutor>> au)
                {
                    foreach (var a in au)
                    {
                        if (a.Gesetzt)
                        {
                            stack.Push(a);
                        }
                    }
                }
                if (val is ObservableCollection<Filter<SpeicherortTyp>> orte)
                {
                    foreach (var item in orte)
                    {
                        if (item.Gesetzt)
                        {
                            stack.Push(item);
                        }
                    }
                }
                if (val is ObservableCollection<Filter<Dokument>> d)
                {
                    foreach (var item in d)
                    {
                        if (item.Gesetzt)
                        {
                            stack.Push(item);
                        }
                    }
                }
                // The single filters are pushed without checking Gesetzt, so each one bound adds
                // to the count even when it is not set.
                if (val is Filter<Tuple<DateTime, DateTime>> datum)
                {
                    stack.Push(datum);
                }
                if (val is Filter<string> str)
                {
                    stack.Push(str);
                }
                if (val is Filter<List<string>> links)
                {
                    stack.Push(links);
                }
                // String filters in a collection are filtered by Gesetzt, unlike the single
                // Filter<string> handled above.
                if (val is ObservableCollection<Filter<string>> elTypen)
                {
                    foreach (var elTyp in elTypen)
                    {
                        if (elTyp.Gesetzt)
                        {
                            stack.Push(elTyp);
                        }
                    }
                }
            }

            // Any other parameter, including null, returns the stack itself. With "Count", two set
            // class-code filters plus one bound date filter give 3.
            if (parameter is string para && para == "Count")
            {
                return stack.Count;
            }
            return stack;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
