using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Prilaria.Common.Database;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.DB.Contract;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.DB
{
    /// <summary>
    /// Service for the links between a patient's documents, dok_ref: one row per linked pair of
    /// DocumentEntryUniqueIds (ref_dok1, ref_dok2) of the patient ref_elnr. A list of documents
    /// passed in is linked each with each; pairs already stored are not written again.
    /// </summary>
    public class DokRefService : IDokRefService
    {
        private readonly Kontext _kontext;
        private readonly ILogger _logger;
        private readonly IQryHelper _qryHelper;

        public DokRefService(Kontext kontext, ILogger logger, IQryHelper qryHelper)
        {
            _kontext = kontext;
            _logger = logger;
            _qryHelper = qryHelper;
        }

        /// <summary>Returns the pairs written, for the branch office.</summary>
        public List<Tuple<string, string>> SaveLinks(List<string> doks, IDbConnection conn)
        {
            _logger.Info("SaveLinks() gestartet");
            var geschrieben = new List<Tuple<string, string>>();
            if (doks == null) return geschrieben;
            var ids = doks.Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList();
            var vorhanden = GetLinks(conn);
            for (int i = 0; i < ids.Count; i++)
            {
                for (int j = i + 1; j < ids.Count; j++)
                {
                    if (vorhanden.Any(x => (x.Item1 == ids[i] && x.Item2 == ids[j]) || (x.Item1 == ids[j] && x.Item2 == ids[i])))
                        continue;
                    var link = new Tuple<string, string>(ids[i], ids[j]);
                    Schreibe("dok_ref", link, null, conn);
                    geschrieben.Add(link);
                }
            }
            return geschrieben;
        }

        public List<Tuple<string, string>> SaveLinks(List<Dokument> doks, IDbConnection conn)
        {
            return SaveLinks(doks?.Select(x => x.ContainerEpaDokument.DocumentEntryUniqueId).ToList(), conn);
        }

        /// <summary>Writes "I" rows for the given pairs into the transfer table dokref.</summary>
        public void SaveLinksNst(List<Tuple<string, string>> links, IDbConnection conn)
        {
            foreach (var link in links)
            {
                Schreibe("dokref", link, "I", conn);
            }
        }

        /// <summary>Writes "I" rows for every pair of the given documents into dokref.</summary>
        public void SaveLinksNst(List<Dokument> doks, IDbConnection conn)
        {
            var ids = doks.Select(x => x.ContainerEpaDokument.DocumentEntryUniqueId).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct().ToList();
            for (int i = 0; i < ids.Count; i++)
            {
                for (int j = i + 1; j < ids.Count; j++)
                {
                    Schreibe("dokref", new Tuple<string, string>(ids[i], ids[j]), "I", conn);
                }
            }
        }

        public List<Tuple<string, string>> GetLinks(IDbConnection conn)
        {
            var links = new List<Tuple<string, string>>();
            using (var reader = DbUtils.ExecuteQueryWithParameters(conn, "SELECT ref_dok1, ref_dok2 FROM dok_ref WHERE ref_elnr = ?", _kontext.ElNr))
            {
                while (reader.Read())
                {
                    links.Add(new Tuple<string, string>(reader.GetFpString("ref_dok1"), reader.GetFpString("ref_dok2")));
                }
            }
            return links;
        }

        /// <summary>Removes every link of the document, on either side of the pair.</summary>
        public void DeleteLinks(Dokument dok, IDbConnection conn)
        {
            var id = dok.ContainerEpaDokument.DocumentEntryUniqueId;
            DbUtils.ExecuteNonQueryWithParameters(conn, "DELETE FROM dok_ref WHERE ref_elnr = ? AND (ref_dok1 = ? OR ref_dok2 = ?)", _kontext.ElNr, id, id);
        }

        /// <summary>Writes a "D" row for the document into dokref; the branch removes its links.</summary>
        public void DeleteLinksNst(Dokument dok, IDbConnection conn)
        {
            Schreibe("dokref", new Tuple<string, string>(dok.ContainerEpaDokument.DocumentEntryUniqueId, string.Empty), "D", conn);
        }

        private void Schreibe(string tabelle, Tuple<string, string> link, string nird, IDbConnection conn)
        {
            var parameters = new Dictionary<string, object>
            {
                { "ref_elnr", _kontext.ElNr },
                { "ref_dok1", link.Item1 },
                { "ref_dok2", link.Item2 }
            };
            if (nird != null) parameters.Add("ref_nird", nird);
            try
            {
                _qryHelper.ExecuteInsertQry(tabelle, conn, parameters);
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler beim Speichern in " + tabelle);
                throw;
            }
        }
    }
}
