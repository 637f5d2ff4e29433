/*
 * Builds the item source for an IHE code combo box as a grouped ListCollectionView. values[0] is
 * the full list, values[1] the short list and values[2] the flag that chooses the full list.
 * values[3] is the current selection or a list of wanted values, and an optional values[4] is a
 * second selection. In short mode, selections outside the short list are appended so they can
 * still be shown. The parameter "true" puts a null entry first, and items are grouped by code
 * system only when more than one occurs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;

namespace Prilaria.Dokumentverwaltung.GUI.Converter;

public class ShortListMultiConverter : IMultiValueConverter
{
    private PropertyGroupDescription _codeSystemGroupDescription = null;
    private PropertyGroupDescription _dummyGroupDescription = null;

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // Fewer than four values returns null, as do a type mismatch and any exception below,
        // which leaves the combo box without items.
        if (values.Count() < 4)
        {
            return null;
        }

        try
        {
            if (values[2] is bool volleListe)
            {
                if (values[0] is IEnumerable<IheValueEnum> iheValueList)
                {
                    if (values[1] is IEnumerable<IheValueEnum> shortIheValueList)
                    {
                        if (volleListe)
                        {
                            // The list is copied, so MaybeAddNull inserts into the copy and not
                            // into the bound source.
                            var wantedList = iheValueList.ToList();

                            MaybeAddNull(wantedList, parameter);
                            var coll = new ListCollectionView(wantedList);
                            AddGroupDescription(coll, wantedList);
                            return coll;
                        }
                        else
                        {
                            var shortListConverted = new List<IheValueEnum>(shortIheValueList);
                            var currentSelected = values[3] as IheValueEnum;
                            // A null selection counts as being in the short list, and with a fifth
                            // value both selections must be in it. For example, short list {A,B},
                            // values[3]=A and values[4]=C give false.
                            var selectionInShortList = currentSelected == null || shortIheValueList.Contains(currentSelected);
                            if (selectionInShortList && values.Count() == 5)
                            {
                                var currentSelectedPreferred = values[4] as IheValueEnum;
                                selectionInShortList = currentSelectedPreferred == null || shortIheValueList.Contains(currentSelectedPreferred);
                            }

                            if (!selectionInShortList)
                            {
                                // Each missing selection is appended once after the short-list
                                // items; e.g. short list {A,B} with selections C and C yields
                                // {A,B,C}.
                                if (values[3] is IheValueEnum currentSel && !shortIheValueList.Contains(currentSel))
                                {
                                    shortListConverted.Add(currentSel);
                                }

                                if (values.Count() == 5)
                                {
                                    if (values[4] is IheValueEnum currentSelectedCurr && !shortListConverted.Contains(currentSelectedCurr))
                                    {
                                        shortListConverted.Add(currentSelectedCurr);
                                    }
                                }


                                MaybeAddNull(shortListConverted, parameter);
                                var coll = new ListCollectionView(shortListConverted);
                                AddGroupDescription(coll, shortListConverted);
                                return coll;
                            }

                            // When values[3] is a list, its values are appended without
                            // duplicates. This path returns only if something was added; otherwise
                            // execution falls through to the plain short list.
                            if (values[3] != null)
                            {
                                if (values[3] is IEnumerable<IheValueEnum> wantedList)
                                {
                                    foreach (var ihe in wantedList)
                                    {
                                        if (!shortListConverted.Contains(ihe))
                                        {
                                            shortListConverted.Add(ihe);
                                        }
                                    }

                                    if (shortListConverted.Count() > shortIheValueList.Count())
                                    {
                                        MaybeAddNull(shortListConverted, parameter);

                                        var collNew = new ListCollectionView(shortListConverted);
                                        AddGroupDescription(collNew, shortListConverted);
                                        return collNew;
                                    }
                                }
                             }

                            var additionalList = shortIheValueList.ToList();
                            MaybeAddNull(additionalList, parameter);

                            var coll2 = new ListCollectionView(additionalList);
                            // Grouping is decided on the short list itself. The only difference
                            // from additionalList is the leading null, which AddGroupDescription
                            // skips anyway.
                            AddGroupDescription(coll2, shortIheValueList);
                            return coll2;
                        }
                    }
                }
            }
        }
        catch (Exception e)
        {
            Console.WriteLine(e);
        }
        return null;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Both group descriptions are created once per converter instance and shared by every view it
    /// returns. When the non-null items have more than one distinct CodeSystem (e.g. X, X, Y gives
    /// two), the view is grouped by CodeSystem, with OidConverter naming the groups. Otherwise the
    /// second description is added instead.
    /// </summary>
    private void AddGroupDescription(ListCollectionView listCollectionView, IEnumerable<IheValueEnum> list)
    {
        if (_codeSystemGroupDescription == null)
        {
            _codeSystemGroupDescription =
                new PropertyGroupDescription("CodeSystem", new OidConverter());
        }

        if (_dummyGroupDescription == null)
        {
            _dummyGroupDescription =
                new PropertyGroupDescription("ösmhsisrihgs");
        }
        
        if (list.Where(x => x != null).Select(x => x.CodeSystem).Distinct().Count() > 1)
        {
             listCollectionView.GroupDescriptions.Add(_codeSystemGroupDescription);
        }
       
        else
        {
            listCollectionView.GroupDescriptions.Add(_dummyGroupDescription);
        }
    }

    private void MaybeAddNull(List<IheValueEnum> list, object parameter)
    {
        // Only the exact string "true" inserts null at index 0; "True" or a boolean true leaves
        // the list unchanged.
        if (parameter is string param && param == "true")
        {
            list.Insert(0, null);
        }
    }
}
