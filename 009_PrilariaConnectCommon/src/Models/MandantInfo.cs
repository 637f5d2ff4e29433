/*
 * Holds practice data together with lists of Arzt and Profil entries. Kv is computed from Bsnr on
 * every read instead of being stored.
 */
using System.Collections.Generic;
using Prilaria.Common;

namespace Prilaria.Connect.Common.Models
{
    public class MandantInfo
    {
        public string Id { get; set; }

        public string Bsnr { get; set; }

        public string Kv
        {
            get
            {
                // A null, empty or one-character Bsnr yields "99". Otherwise the first two
                // characters go to SlUtils.GetOkv: for example, Bsnr "381234500" passes "38".
                if (!string.IsNullOrEmpty(Bsnr))
                {
                    if (Bsnr.Length >= 2)
                    {
                        var kv = Bsnr.Substring(0, 2);
                        return SlUtils.GetOkv(kv);
                    }
                }

                return "99";
            }
        }

        public string Praxis { get; set; }

        public string Strasse { get; set; }

        public string Plz { get; set; }

        public string Ort { get; set; }

        public string Telefon { get; set; }

        public bool ProfileAktiv { get; set; }

        public IList<Arzt> Aerzte { get; set; }

        public IList<Profil> Profile { get; set; }
    }
}
