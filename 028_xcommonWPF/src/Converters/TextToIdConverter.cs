/*
 * Turns any value's text into a PascalCase identifier. Characters that are not letters or digits
 * are dropped and start a new word, and the first letter or digit of each word is upper-cased.
 * German umlauts and ß are spelled out in ASCII, and null gives an empty string. GetIdFromText is
 * internal and static, so it can be called without a converter instance.
 */
using System;
using System.Windows.Data;
using System.Globalization;
using System.Text;

namespace x.common.WPF.Converters
{
    public class TextToIdConverter : IValueConverter
    {
        private static TextToIdConverter _instance;
        public static TextToIdConverter Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new TextToIdConverter();
                }
                return _instance;
            }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return GetIdFromText(value);
        }

        internal static string GetIdFromText(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }
            var text = value.ToString();

            // Starts true so the first letter or digit is upper-cased; the rest of each word keeps
            // its original case. Example: "größe der datei" gives "GroesseDerDatei".
            var makeNextCharacterUpper = true;

            var result = new StringBuilder(text.Length);
            foreach (var chr in text)
            {
                if (char.IsLetterOrDigit(chr))
                {
                    if (makeNextCharacterUpper)
                    {
                        // Upper-casing happens before the umlaut mapping, so a leading ä becomes
                        // "Ae". ß has no single-character upper case, so char.ToUpper leaves it
                        // unchanged and it becomes "ss".
                        result.Append(GetCharOrTransformedUmlaut(char.ToUpper(chr)));
                        makeNextCharacterUpper = false;
                    }
                    else
                    {
                        result.Append(GetCharOrTransformedUmlaut(chr));
                    }
                }
                else
                {
                    makeNextCharacterUpper = true;
                }
            }
            return result.ToString();
        }

        private static string GetCharOrTransformedUmlaut(char chr)
        {
            switch (chr)
            {
                case 'ä':
                    return "ae";
                case 'ö':
                    return "oe";
                case 'ü':
                    return "ue";
                case 'Ä':
                    return "Ae";
                case 'Ö':
                    return "Oe";
                case 'Ü':
                    return "Ue";
                case 'ß':
                    return "ss";
            }
            return chr.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Binding.DoNothing;
        }
    }
}
