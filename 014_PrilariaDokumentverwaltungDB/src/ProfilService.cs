/*
 * Reads the permanent filter setting of the current Mandant and profile from el_ipro and returns
 * it as a ProfilPermanentFilter.
 */
using System;
using System.Data;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class ProfilService : IProfilService
    {
        private readonly Kontext _kontext;

        public ProfilService(Kontext kontext)
        {
            _kontext = kontext;
        }

        public ProfilPermanentFilter GetPermanentFilter(IDbConnection connection)
        {
            var returnValue = new ProfilPermanentFilter();

            var commandText = "SELECT pro_pfil, pro_afil FROM el_ipro WHERE pro_mand = ? AND pro_name = ?";

            var afils = "";

            using (var reader = DbUtils.ExecuteQueryWithParameters(connection, commandText, _kontext.Mandant, _kontext.Profil))
            {
                // With no matching row the object stays as constructed, and with several rows the
                // last one wins.
                while (reader.Read())
                {
                    returnValue.FilterAktiv = reader.GetSafeValue<bool>("pro_pfil");
                    afils = reader.GetFpString("pro_afil");
                }
            }

            // Exceptions are filled only when the filter is active. pro_afil holds one entry per
            // CRLF-separated line, stored upper-case. Empty lines are kept, so "ab\r\n" yields AB
            // and an empty entry.
            if (returnValue.FilterAktiv && !string.IsNullOrWhiteSpace(afils))
            {
                var afilArray = afils.Split(new[] { "\r\n" }, StringSplitOptions.None);

                foreach (var item in afilArray)
                {
                    returnValue.Ausnahmen.Add(item.ToUpper());
                }
            }

            return returnValue;
        }
    }
}
