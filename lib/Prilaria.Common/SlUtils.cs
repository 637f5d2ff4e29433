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
        /// Schlüssel der Landes-KVen (OKV); die Bezirksstellen einer KV liegen unter ihrem Schlüssel,
        /// nur Baden-Württemberg (52) hat seine Bezirke darüber (53–62).
        /// </summary>
        private static readonly int[] Okvs = { 1, 2, 3, 17, 20, 38, 46, 51, 52, 71, 72, 73, 78, 83, 88, 93, 98 };

        /// <summary>
        /// KV-Bereich (erste zwei Ziffern der BSNR) auf den Schlüssel seiner Landes-KV abbilden;
        /// ein unbekannter Bereich gibt "99".
        /// </summary>
        public static string GetOkv(string kv)
        {
            if (!int.TryParse(kv, out int bereich) || bereich < 1)
            {
                return "99";
            }

            int okv = bereich >= 53 && bereich <= 62 ? 52 : Okvs.FirstOrDefault(o => o >= bereich);
            return okv == 0 ? "99" : okv.ToString("00");
        }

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
