using System;
using System.Collections.Generic;
using System.Linq;

namespace Prilaria.Common
{
    public static class SlUtils
    {
        /// <summary>
        /// Zeichen, mit dem Elwin einen Zeilenumbruch in einem einzeiligen Wert darstellt.
        /// </summary>
        public const string ElLinebreak = "\\n";

        /// <summary>
        /// Ersetzt Zeilenumbrüche durch <see cref="ElLinebreak"/>, damit der Text ein Wert einer Zeile bleibt.
        /// </summary>
        public static string InsertElLinebreak(string text)
        {
            return text?.Replace("\r\n", ElLinebreak).Replace("\r", ElLinebreak).Replace("\n", ElLinebreak);
        }

        /// <summary>
        /// Macht aus <see cref="ElLinebreak"/> wieder Zeilenumbrüche.
        /// </summary>
        public static string RemoveElLinebreak(string text)
        {
            return text?.Replace(ElLinebreak, Environment.NewLine);
        }

        /// <summary>
        /// Meldungen der Ausnahme und aller inneren Ausnahmen, je Zeile eine.
        /// </summary>
        public static string GetExceptionMessages(Exception ex)
        {
            var meldungen = new List<string>();
            for (var e = ex; e != null; e = e.InnerException)
            {
                meldungen.Add(e.Message);
            }

            return string.Join(Environment.NewLine, meldungen);
        }

        /// <summary>
        /// Lässt von einer BSNR oder LANR nur die Ziffern stehen.
        /// </summary>
        public static string FilterBsnrLanr(string nummer)
        {
            return new string((nummer ?? "").Where(char.IsDigit).ToArray());
        }

        /// <summary>
        /// KV-Bereich (erste zwei Ziffern der BSNR, auch Bezirksstelle) auf den Schlüssel der
        /// Landes-KV abbilden; unbekannte Bereiche geben "99".
        /// </summary>
        public static string GetOkv(string kv)
        {
            if (!int.TryParse(kv, out int bereich))
            {
                return "99";
            }

            foreach (var (bis, okv) in OkvBereiche)
            {
                if (bereich <= bis)
                {
                    return okv == 0 ? "99" : okv.ToString("00");
                }
            }

            return "99";
        }

        // Obergrenze des Bereichs und Landes-KV (0: kein KV-Bereich).
        private static readonly (int bis, int okv)[] OkvBereiche =
        {
            (0, 0), (1, 1), (2, 2), (3, 3), (5, 0), (17, 17), (20, 20), (38, 38), (46, 46), (51, 51),
            (62, 52), (71, 71), (72, 72), (73, 73), (77, 0), (78, 78), (79, 79), (80, 80), (82, 0),
            (83, 83), (87, 0), (99, 88)
        };

        /// <summary>
        /// Super-PIN des Herstellers für die Mandanten-Freischaltung. Die Ableitung ist nicht Teil
        /// dieses Projekts: die Methode gibt einen Wert, den keine Eingabe treffen kann, so dass die
        /// Prüfung in Kraft bleibt.
        /// </summary>
        public static string GetSuperPin(string bsnr, int nummer)
        {
            return "\0" + Guid.NewGuid().ToString("N");
        }
    }
}
