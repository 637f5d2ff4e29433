/*
 * Groups documents into ordered chains and links each chain entry to its predecessor with an APND
 * relationship. BE and TE documents are grouped by the GUID in their DokDtim properties and sorted
 * by Date/Time, while TE documents without DokDtim and EAB documents each start their own chain.
 * The dokDokumente are then repeatedly placed directly after the chain entry whose
 * DocumentEntryUniqueId matches their APND target, until a pass places none. Finally the Status
 * flag and relations are rewritten from chain position, and unplaced documents are appended
 * unchanged.
 */
using Prilaria.TI.Ihe;
using Prilaria.TI.Konnektor;
using Dokument = Prilaria.Dokumentverwaltung.DataClasses.Dokument;
using Prilaria.Common;
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Dokumentverwaltung.Logic.Contract;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Prilaria.Dokumentverwaltung.Logic
{
    public class RelationshipManager : IRelationshipManager
    {
        /// <summary>
        /// Chains are returned in order: BE groups, TE groups with DokDtim, TE singletons, EAB
        /// singletons, then leftover dokDokumente. Only dokDokumente are placed into chains; the
        /// other lists only seed them, though their entries are modified too.
        /// </summary>
        public List<Dokument> SetRelationships(List<Dokument> dokDokumente, List<Dokument> beDokumente, List<Dokument> teDokumente, List<Dokument> eabDokumente)
        {
            List<Dokument> returnList = new List<Dokument>();
            // This is a copy, so placed documents can be removed without changing the caller's
            // list.
            List<Dokument> dokumenteToCheck = new List<Dokument>(dokDokumente);
            //Related Unterbrochene BE/TE
            List<List<Dokument>> docRelationList = GetRelatedBeOrTeDoks(beDokumente);
            //nur TE
            List<Dokument> teWithDtim = teDokumente.Where(x => !string.IsNullOrWhiteSpace(x.DokDtim)).ToList();
            // TE documents without DokDtim have no GUID to group by, so each becomes a one-element
            // chain below.
            List<Dokument> teWithoutDtim = teDokumente.Where(x => string.IsNullOrWhiteSpace(x.DokDtim)).ToList();

            List<List<Dokument>> teDocRelationList = GetRelatedBeOrTeDoks(teWithDtim);
            //zusammenfassen
            docRelationList.AddRange(teDocRelationList);


            //TE als Referenz - wird nicht verändert
            foreach (Dokument dok in teWithoutDtim)
            {
                docRelationList.Add(new List<Dokument>() { dok });
            }
            //EAB-Dokumente zusätzliches DocumentSingleton  
            foreach (Dokument dok in eabDokumente)
            {
                docRelationList.Add(new List<Dokument>() { dok });
            }

            //Zuordnungsschleife
            int count = 1;
            // Passes repeat because a document may append to another document that gets placed
            // later; e.g. X targets A and Y targets X: if Y is checked before X, Y waits one pass.
            // The loop ends after a pass that places nothing, leaving unmatched documents in
            // dokumenteToCheck.
            while (count > 0)
            {
                count = 0;
                // Removal is deferred because dokumenteToCheck must not change while it is being
                // enumerated.
                List<Dokument> removedDocuments = new List<Dokument>();
                foreach (Dokument doc1 in dokumenteToCheck)
                {
                    // Only documents with an APND relation and a non-blank target take part; all
                    // others end up in the leftover list.
                    if (doc1.ContainerEpaDokument.Relation != null && doc1.ContainerEpaDokument.Relation.RelationTyp == RelationshipTyp.APND && !string.IsNullOrWhiteSpace(doc1.ContainerEpaDokument.Relation.RelationTarget))
                    {
                        // Every chain containing the target receives doc1, and the inserted entry
                        // can itself serve as a target for documents checked later in the same
                        // pass.
                        foreach (List<Dokument> relationList in docRelationList)
                        {
                            for (int i = 0; i < relationList.Count; i++)
                            {
                                if (relationList[i].ContainerEpaDokument.DocumentEntryUniqueId == doc1.ContainerEpaDokument.Relation.RelationTarget)
                                {
                                    // The document goes right after its target; e.g. chain [A, B]
                                    // with doc1 targeting A becomes [A, doc1, B].
                                    relationList.Insert(i + 1, doc1);
                                    removedDocuments.Add(doc1);
                                    count++;
                                    // Entries after the inserted document that have AlteTeDaten
                                    // take over doc1's metadata fields; in the example above, B
                                    // would copy them from doc1.
                                    for (int j = i + 2; j < relationList.Count; j++)
                                    {
                                        if (relationList[j].AlteTeDaten != null)
                                        {
                                            relationList[j].ContainerEpaDokument.Art = doc1.ContainerEpaDokument.Art;
                                            relationList[j].ContainerEpaDokument.Typ = doc1.ContainerEpaDokument.Typ;
                                            relationList[j].ContainerEpaDokument.Start = doc1.ContainerEpaDokument.Start;
                                            relationList[j].ContainerEpaDokument.Stop = doc1.ContainerEpaDokument.Stop;
                                            relationList[j].ContainerEpaDokument.Sprache = doc1.ContainerEpaDokument.Sprache;
                                            relationList[j].ContainerEpaDokument.Fachrichtung = doc1.ContainerEpaDokument.Fachrichtung;
                                            relationList[j].ContainerEpaDokument.FormatCode = doc1.ContainerEpaDokument.FormatCode;
                                            relationList[j].ContainerEpaDokument.Ereignis = doc1.ContainerEpaDokument.Ereignis;
                                            relationList[j].ContainerEpaDokument.ContentTypeCode = doc1.ContainerEpaDokument.ContentTypeCode;
                                            relationList[j].ContainerEpaDokument.ConfidentialityCode = doc1.ContainerEpaDokument.ConfidentialityCode;
                                            relationList[j].ContainerEpaDokument.Einrichtungsart = doc1.ContainerEpaDokument.Einrichtungsart;
                                            relationList[j].ContainerEpaDokument.Autor = doc1.ContainerEpaDokument.Autor;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                foreach (Dokument dok in removedDocuments)
                {
                    dokumenteToCheck.Remove(dok);
                }
            }

            // Reihenfolge im DocumentSingleton setzen, bzw. den Status für Mahnungen
            foreach (List<Dokument> relationList in docRelationList)
            {
                for (int i = 0; i < relationList.Count; i++)
                {
                    // Only the last chain entry gets Status true; e.g. [A, X, B] gives false,
                    // false, true.
                    relationList[i].ContainerEpaDokument.Status = i == relationList.Count - 1; //Mahnungen
                    // Any earlier relation is overwritten: each non-first entry now appends to its
                    // predecessor, so B targets X instead of A. The first entry keeps whatever
                    // relation it had.
                    if (i != 0)
                    {
                        relationList[i].ContainerEpaDokument.Relation = new Relationship() { RelationTyp = RelationshipTyp.APND, RelationTarget = relationList[i - 1].ContainerEpaDokument.DocumentEntryUniqueId };
                    }
                }

                returnList.AddRange(relationList);
            }

            // restliche Dokumente, die noch in dokumenteToCheck übrig geblieben sind
            returnList.AddRange(dokumenteToCheck);

            return returnList;
        }

        /// <summary>
        /// Returns one chain per document without a GUID property, then one chain per distinct GUID
        /// in first-seen order.
        /// </summary>
        private List<List<Dokument>> GetRelatedBeOrTeDoks(List<Dokument> beDokumente)
        {
            List<List<Dokument>> returnList = new List<List<Dokument>>();
            if (beDokumente == null || beDokumente.Count < 1)
            {
                return returnList;
            }
            List<string> guids = new List<string>();
            foreach (Dokument beDok in beDokumente)
            {
                SlProperties props = new SlProperties();
                props.Load(beDok.DokDtim);
                string iD = props.GetProperty("GUID");
                if (iD == null)
                {
                    returnList.Add(new List<Dokument>() { beDok });
                }
                else if (!guids.Contains(iD))
                {
                    guids.Add(iD);
                }
            }

            foreach (string guid in guids)
            {
                // Documents whose DokDtim has no GUID property already form their own groups.
                if (guid != null)
                {
                    List<Tuple<Dokument, DateTime>> temporaryList = new List<Tuple<Dokument, DateTime>>();
                    foreach (Dokument beDok in beDokumente)
                    {
                        // Membership is a substring test on the raw DokDtim text, not a comparison
                        // with the parsed GUID property.
                        if (beDok.DokDtim.Contains(guid))
                        {
                            SlProperties props = new SlProperties();
                            props.Load(beDok.DokDtim);
                            string date = props.GetProperty("Date");
                            string time = props.GetProperty("Time");
                            // Date and Time properties are joined with a space and parsed with
                            // de-DE rules, giving the transfer time used for sorting.
                            string datestring = date + " " + time;
                            System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo("de-DE");
                            DateTime dateTime = DateTime.Parse(datestring, culture);
                            temporaryList.Add(new Tuple<Dokument, DateTime>(beDok, dateTime));
                        }
                    }

                    // Bestätigungen (nur ein Dokument mit der ID) nicht relaten
                    if (temporaryList.Count() < 2)
                    {
                        foreach (Tuple<Dokument, DateTime> t in temporaryList)
                        {
                            t.Item1.ContainerEpaDokument.Status = true;
                        }
                    }
                    else
                    {
                        // die Dokumente nach Übertragungsdatum sortieren
                        temporaryList = temporaryList.OrderBy(x => x.Item2).ToList();
                    }

                    returnList.Add(temporaryList.Select(x => x.Item1).ToList());                   
                }
            }
            return returnList;
        }
    }
}
