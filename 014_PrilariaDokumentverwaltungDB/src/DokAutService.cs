using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.TI.Ihe;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    public class DokAutService : IDokAutService
    {
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;

        public DokAutService(ILogger logger, IQryHelper qryHelper)
        {
            _logger = logger;
            _qryHelper = qryHelper;
        }

        public void InsertDokAut(IheAutor autor, IDbConnection conn)
        {
            // Logging happens before the null check, so a null author is still logged before the
            // method returns without writing.
            _logger.Info("InsertDokAut() für Autor: " + autor);
            if (autor == null)
            {
                return;
            }

            // The dictionary supplies the column values of the new row. Only Institution is
            // replaced by an empty string when null; the other fields are passed as they are.
            var whereValuePairs = new Dictionary<string, object>
            {
                { "aut_uuid", autor.AutorGuid }, { "aut_vorn", autor.Vorname },
                { "aut_mehr", autor.WeitereVornamen }, { "aut_pref", autor.Namensvorsatz },
                { "aut_nach", autor.Nachname }, { "aut_suff", autor.Namenszusatz },
                { "aut___id", autor.Identifier }, { "aut_inst", autor.Institution ?? string.Empty }
            };
            try
            {
                // Failures are logged and rethrown to the caller.
                _qryHelper.ExecuteInsertQry("dok_aut", conn, whereValuePairs);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Speichern in dok_aut");
                throw;
            }
        }

        public void InsertNstDokAut(IheAutor autor, IDbConnection conn)
        {
            _logger.Info("InsertNstDokAut() für Autor: " + autor);
            if (autor == null)
            {
                return;
            }

            // Same columns as InsertDokAut plus aut_nird set to I, written to the table dokaut
            // rather than dok_aut.
            var whereValuePairs = new Dictionary<string, object>
            {
                { "aut_uuid", autor.AutorGuid }, { "aut_vorn", autor.Vorname },
                { "aut_mehr", autor.WeitereVornamen }, { "aut_pref", autor.Namensvorsatz },
                { "aut_nach", autor.Nachname }, { "aut_suff", autor.Namenszusatz },
                { "aut___id", autor.Identifier }, { "aut_inst", autor.Institution ?? string.Empty },
                { "aut_nird", "I" }
            };
            try
            {
                _qryHelper.ExecuteInsertQry("dokaut", conn, whereValuePairs);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Speichern in aut");
                throw;
            }
        }

        /// <summary>
        /// nurFuerDokument selects the authors linked to the document through dok_azd, including
        /// roles. When it is false, every author in dok_aut is read and no roles are filled.
        /// nurDuplikate keeps only rows whose aut__dup is not blank. Errors are logged and
        /// swallowed.
        /// </summary>
        public void GibAutoren(IDbConnection conn, Dokument dokument, bool nurFuerDokument = true,
            bool nurDuplikate = false)
        {
            IDataReader? reader = null;
            try
            {
                if (nurFuerDokument)
                {
                    // Each LEFT JOIN multiplies the rows, so an author with two specialties and
                    // two contact entries comes back as four rows; the merge below folds them into
                    // one author.
                    reader = DbUtils.ExecuteQueryWithParameters(conn,
                        "SELECT dok_azd.azd_roll, dok_azd.azd_rolo, dok_kom.kom_komm, dok_kom.kom__typ, dok_spe.spe_spez, dok_spe.spe_speo, dok_aut.* " +
                        " FROM dok_azd LEFT JOIN dok_aut ON dok_aut.aut_uuid = dok_azd.azd__aut LEFT JOIN dok_kom on dok_kom.kom_uuid = dok_aut.aut_uuid " +
                        " LEFT JOIN dok_spe ON dok_spe.spe_uuid = dok_aut.aut_uuid WHERE dok_azd.azd__dok = ?",
                        dokument.ContainerEpaDokument.DocumentEntryUniqueId);
                }
                else
                {
                    reader = DbUtils.ExecuteQuery(conn,
                        "SELECT dok_aut.*, dok_spe.spe_spez, dok_spe.spe_speo, dok_kom.kom_komm, dok_kom.kom__typ " +
                        " FROM dok_aut LEFT JOIN dok_spe ON dok_spe.spe_uuid = dok_aut.aut_uuid LEFT JOIN dok_kom on dok_kom.kom_uuid = dok_aut.aut_uuid");
                }

                var vorlaeufigeAutoren = new List<IheAutor>();
                while (reader.Read())
                {
                    // aut__dup comes from dok_aut.*, which both queries select.
                    if (!nurDuplikate || !string.IsNullOrWhiteSpace(reader.GetFpString("aut__dup")))
                    {
                        var autor = new IheAutor();
                        autor.AutorGuid = reader.GetFpString("aut_uuid");
                        autor.Vorname = reader.GetFpString("aut_vorn");
                        autor.Namensvorsatz = reader.GetFpString("aut_pref");
                        autor.Nachname = reader.GetFpString("aut_nach");
                        autor.Namenszusatz = reader.GetFpString("aut_suff");
                        autor.Institution = reader.GetFpString("aut_inst");
                        autor.WeitereVornamen = reader.GetFpString("aut_mehr");
                        autor.Identifier = reader.GetFpString("aut___id");

                        autor.Spezialisierung = new List<IHEXDSauthorSpeciality>();
                        // A specialty is kept only if its code and code system match an entry of
                        // IHEXDSauthorSpeciality.Alle; unknown pairs leave the list empty.
                        var spezialisierung = IHEXDSauthorSpeciality.Alle.FirstOrDefault(x =>
                            x.Code == reader.GetFpString("spe_spez") &&
                            x.CodeSystem == reader.GetFpString("spe_speo"));
                        if (spezialisierung != null)
                        {
                            autor.Spezialisierung = new List<IHEXDSauthorSpeciality>
                            {
                                spezialisierung
                            };
                        }

                        autor.Telekommunikation = new List<Kontakt>();
                        var komm = reader.GetFpString("kom_komm");
                        if (!string.IsNullOrWhiteSpace(komm))
                        {
                            var komtyp = reader.GetFpString("kom__typ");
                            var teleKom = KontaktTyp.Telefon;
                            // The type is compared case-insensitively: t gives Telefon, e gives
                            // Email, and any other value falls back to Telefon.
                            if (komtyp.ToLower() == "t")
                            {
                                teleKom = KontaktTyp.Telefon;
                            }
                            else if (komtyp.ToLower() == "e")
                            {
                                teleKom = KontaktTyp.Email;
                            }

                            Kontakt kontakt = new Kontakt()
                            {
                                Typ = teleKom,
                                Wert = komm
                            };

                            autor.Telekommunikation = new List<Kontakt>
                            {
                                kontakt
                            };
                        }

                        autor.Rolle = new List<IHEXDSauthorRole>();
                        // Roles are read only in the document query, since the other query does
                        // not select azd_roll or azd_rolo.
                        if (nurFuerDokument)
                        {
                            var rolle = IHEXDSauthorRole.Alle.FirstOrDefault(x =>
                                x.Code == reader.GetFpString("azd_roll") &&
                                x.CodeSystem == reader.GetFpString("azd_rolo"));
                            if (rolle != null)
                            {
                                autor.Rolle = new List<IHEXDSauthorRole>
                                {
                                    rolle
                                };
                            }
                        }

                        vorlaeufigeAutoren.Add(autor);
                    }
                }

                var autoren = new List<IheAutor>();
                foreach (var vorlaeufigerAutor in vorlaeufigeAutoren)
                {
                    // The first provisional author with a given GUID becomes the kept one, and
                    // later rows with that GUID are merged into its lists.
                    var zAutor = autoren.FirstOrDefault(x => x.AutorGuid == vorlaeufigerAutor.AutorGuid);
                    if (zAutor != null)
                    {
                        foreach (var spezialisierung in vorlaeufigerAutor.Spezialisierung)
                        {
                            // Specialties and roles are added when the list does not already
                            // contain them, and contacts when no existing contact has the same
                            // Wert. For the four-row example above, this ends with two specialties
                            // and two contacts.
                            if (!zAutor.Spezialisierung.Contains(spezialisierung))
                            {
                                zAutor.Spezialisierung.Add(spezialisierung);
                            }
                        }

                        foreach (var kontakt in vorlaeufigerAutor.Telekommunikation)
                        {
                            if (zAutor.Telekommunikation.Count(x => x.Wert == kontakt.Wert) == 0)
                            {
                                zAutor.Telekommunikation.Add(kontakt);
                            }
                        }

                        if (nurFuerDokument)
                        {
                            foreach (var rolle in vorlaeufigerAutor.Rolle)
                            {
                                if (!zAutor.Rolle.Contains(rolle))
                                {
                                    zAutor.Rolle.Add(rolle);
                                }
                            }
                        }
                    }
                    else
                    {
                        autoren.Add(vorlaeufigerAutor);
                    }
                }

                // Assigned only after the whole merge succeeds, so a failure midway leaves the
                // previous collection in place.
                dokument.ContainerEpaDokument.Autor = new ObservableCollection<IheAutor>(autoren);
            }
            catch (Exception e)
            {
                _logger.Error(e, "Fehler beim Auslesen der Autoren");
            }
            finally
            {
                // The reader is disposed whether reading succeeded or not; the connection stays
                // with the caller.
                reader?.Dispose();
            }
        }
    }
}
