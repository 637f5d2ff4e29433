/*
 * Picks a navigation label for a stepped add workflow from two bound ints, a main step and a sub
 * step. The parameter chooses whether to show the previous, current or next step. Main step 1 maps
 * to EINS, step 2 to the text for the chosen sub step, and step 3 to DREI; "increment" looks one
 * step ahead and "decrement" one step back. Non-int values, unknown parameters or step
 * combinations without a label give an empty string, and converting back yields null.
 */
using Prilaria.Dokumentverwaltung.GUI.VM;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Prilaria.Dokumentverwaltung.GUI.Converter
{
    public class NavigationTextConverter : IMultiValueConverter
    {
        private const string EINS = "Quelle auswählen";
        private const string ZWEI_EINS = "Dokument von PC wählen";
        private const string ZWEI_ZWEI = "Dokument scannen";
        private const string ZWEI_DREI = "Dokument aus Videoquelle hinzufügen";
        private const string DREI = "Details zum Dokument angeben";

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var hinzu = values[0];
            if (hinzu is int hinzuStufe)
            {
                var unter = values[1];
                if (unter is int unterStufe)
                {
                    // For example, main step 1 with "increment" shows the label of the chosen sub
                    // step. Step 3 has no next label, so it falls through to the empty string.
                    if (parameter.ToString() == "increment")
                    {
                        if (hinzuStufe == 1)
                        {
                            return Unterstufe(unterStufe);
                        }
                        if (hinzuStufe == 2)
                        {
                            return DREI;
                        }
                    }
                    // Step 1 has no previous step, so "decrement" at step 1 ends in the empty
                    // string.
                    if (parameter.ToString() == "decrement")
                    {
                        if (hinzuStufe == 2)
                        {
                            return EINS;
                        }
                        if (hinzuStufe == 3)
                        {
                            return Unterstufe(unterStufe);
                        }
                    }
                    // "aktuell" covers steps 1 to 3; any other step number returns the empty
                    // string.
                    if (parameter.ToString() == "aktuell")
                    {
                        if (hinzuStufe == 1)
                        {
                            return EINS;
                        }
                        if (hinzuStufe == 2)
                        {
                            return Unterstufe(unterStufe);
                        }
                        if (hinzuStufe == 3)
                        {
                            return DREI;
                        }
                    }
                }
            }
            return String.Empty;
        }

        /// <summary>
        /// Maps a sub-step int to its label by comparing it with the three HinzuVmEnumUnter values
        /// cast to int. A value that matches none of them gives an empty string, so main step 2 or
        /// 3 can still produce no label.
        /// </summary>
        private string Unterstufe(int unterStufe)
        {
            if (unterStufe == (int)HinzuVmEnumUnter.Oeffnen)
            {
                return ZWEI_EINS;
            }
            if (unterStufe == (int)HinzuVmEnumUnter.Scanner)
            {
                return ZWEI_ZWEI;
            }
            if (unterStufe == (int)HinzuVmEnumUnter.Videoquelle)
            {
                return ZWEI_DREI;
            }
            return String.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
