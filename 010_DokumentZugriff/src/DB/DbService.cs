/*
 * Reads patients and their document entries from Visual FoxPro tables through the OLE DB provider
 * and maps the rows into Patient and Dokument objects. Each query method opens its own connection
 * to the data folder chosen by the context's client suffix and disposes of it when done. Documents
 * are found in two steps. BesorgeZeitraum reads the first and last table number from el_pkb, then
 * BesorgeDokumente queries every te_<n> table in that range for the patient. Mapping errors are
 * logged per row and do not stop the read.
 */
using DokumentZugriff.Model;
using Prilaria.Common.Database;
using Prilaria.Logger;
using Prilaria.Logger.Enum;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace DokumentZugriff.DB
{
    internal class DbService
    {
        /// <summary>
        /// Selects one patient's document rows. The first parameter carries the te_&lt;n&gt; table
        /// name and the second the patient number.
        /// </summary>
        private const string TE_SELECT = "SELECT * FROM ? WHERE te__pat = ?";
        /// <summary>
        /// Yields the range of te_&lt;n&gt; table numbers that hold the patient's documents.
        /// </summary>
        private const string PKB_SELECT = "SELECT * FROM el_pkb WHERE pat = ?";
        private const string SELECT_PATIENT = "SELECT * FROM el_pv";
        private readonly ILogger _logger;

        public DbService(ILogger logger)
        {
            this._logger = logger;
        }

        /// <summary>
        /// Returns an empty list when kontext is null. Otherwise it returns one Patient per el_pv
        /// row, in reader order.
        /// </summary>
        internal List<Patient> BesorgeAllePatienten(IKontext kontext)
        {
            List<Patient> retval = new List<Patient>();

            if (kontext != null)
            {
                using (var dataCon = GetDbfDataConnection(kontext))
                {
                    using (var dataReader = DbUtils.ExecuteQuery(dataCon, SELECT_PATIENT))
                    {
                        while (dataReader.Read())
                        {
                            Patient patient = new Patient();

                            // A row that fails to map is still added, holding whatever fields were
                            // set before the exception.
                            this.MapPatient(patient, dataReader);
                            retval.Add(patient);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Copies only the birth date, names, address and ElNr to the Patient. Any exception is
        /// logged and swallowed, so the caller never sees it.
        /// </summary>
        private void MapPatient(Patient retval, IDataReader myReader)
        {
            try
            {
                string el_nr = myReader.GetFpString("pv__pat");
                string adlg = myReader.GetFpString("pv_adlg");
                string edmp = myReader.GetFpString("pv_edmp");
                string epgr = myReader.GetFpString("pv_epgr");
                string ikz = myReader.GetFpString("pv__ikz");
                string name = myReader.GetFpString("pv_name");
                string ort = myReader.GetFpString("pv__ort");
                string pat = myReader.GetFpString("pv__pat");
                string plz = myReader.GetFpString("pv__plz");
                string sex = myReader.GetFpString("pv__sex");
                string stae = myReader.GetFpString("pv_stae");
                string str = myReader.GetFpString("pv__str");
                string tit = myReader.GetFpString("pv__tit");
                string vnr = myReader.GetFpString("pv__vnr");
                string vpk = myReader.GetFpString("pv__vpk");
                string vorn = myReader.GetFpString("pv_vorn");
                string vsta = myReader.GetFpString("pv_vsta");

                DateTime gebdat = myReader.GetFpDate("pv__geb");
                DateTime last = myReader.GetFpDate("pv_last");

                retval.Geburtsdatum = gebdat;
                retval.Nachname = name;
                retval.Ort = ort;
                retval.Plz = plz;
                retval.Strasse = str;
                retval.Vorname = vorn;
                // This value is later passed as tcPat to BesorgeDokumente, so it must match both
                // el_pkb.pat and te__pat.
                retval.ElNr = el_nr;
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "Fehler beim Mappen der Patientendataen");
            }
        }

        public List<Dokument> BesorgeDokumente(IKontext kontext, string tcPat)
        {
            List<Dokument> myResult = new List<Dokument>();

            // Opens and closes its own connection before the document connection below is opened.
            var zeitraum = BesorgeZeitraum(kontext, tcPat);
            if (zeitraum == null || string.IsNullOrWhiteSpace(zeitraum.TeFirst) || string.IsNullOrWhiteSpace(zeitraum.TeLast))
            {
                this._logger.Debug("Kein (vollständiger) Zeitraum in el_pkb hinterlegt. Keine Dokumente beschaffbar.");
                return myResult;
            }
            // int.Parse throws on non-numeric range values, and the exception is not caught here.
            // Example: TeFirst "3" and TeLast "5" query te_3, te_4 and te_5. If TeFirst is greater
            // than TeLast, no table is queried and the list stays empty.
            int teFirst = int.Parse(zeitraum.TeFirst);
            int teLast = int.Parse(zeitraum.TeLast);
            // One connection serves every table in the range.
            using (var dataCon = GetDbfDataConnection(kontext))
            {
                for (int i = teFirst; i <= teLast; i++)
                {
                    string teName = "te_" + i.ToString();
                    using (var dataReader = DbUtils.ExecuteQueryWithParameters(dataCon, TE_SELECT, teName, tcPat))
                    {
                        while (dataReader.Read())
                        {
                            Dokument dokument = MapTe(dataReader);

                            myResult.Add(dokument);
                        }
                    }

                }
            }
            return myResult;
        }

        /// <summary>
        /// Always returns a Dokument. On a mapping error it is only partly filled and the error is
        /// logged. Selektiert stays false.
        /// </summary>
        private Dokument MapTe(IDataReader myReader)
        {
            Dokument retval = new Dokument();
           
            try
            {
               retval.Typ = myReader.GetFpString("te__bed");

                retval.Datum = myReader.GetFpDate("te__dat");

                retval.ElNr = myReader.GetFpString("te__pat");
                retval.Dateiname = myReader.GetFpString("te_spec");
                retval.Beschreibung = myReader.GetFpString("te_text");
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "Fehler beim Mappen der Spalten der Te-Tabelle");
            }

            return retval;
        }

        /// <summary>
        /// Returns null when el_pkb has no row for the patient. With several rows, the last one
        /// read wins. Empty range values are returned unchanged and only logged at debug level.
        /// </summary>
        public ElPkb BesorgeZeitraum(IKontext kontext, string tcPat)
        {
            ElPkb retval = null;
            using (var dataCon = GetDbfDataConnection(kontext))
            {
                using (var dataReader = DbUtils.ExecuteQueryWithParameters(dataCon, PKB_SELECT, tcPat))
                {
                    while (dataReader.Read())
                    {
                        retval = new ElPkb();
                        retval.TeFirst = dataReader.GetFpString("te__1st");
                        retval.TeLast = dataReader.GetFpString("te_last");
                    }
                }
            }

            if (retval == null || string.IsNullOrWhiteSpace(retval.TeFirst) || string.IsNullOrWhiteSpace(retval.TeLast))
            {
                this._logger.Debug("Kein (vollständiger) Behandlungszeitraum in el_pkb hinterlegt.");
            }
            else
            {
                _logger.Log(LogStufe.Information, "Behandlungszeitraum des Patienten " + tcPat + ": " + retval.TeFirst + " bis " + retval.TeLast);
            }
            return retval;
        }

        /// <summary>
        /// Liefert die Verbindung zum kontextabhängigen Datenpfad
        /// </summary>
        private OleDbConnection GetDbfDataConnection(IKontext kontext)
        {
            // The folder comes from the context suffix. Mandant "A" gives Data and Mandant "B"
            // gives DataB, both below ElPfad.
            return GetDbfConnection(kontext, "Data" + kontext.GetSuffix());
        }
        private OleDbConnection GetDbfConnection(IKontext kontext, string tcPfadzusatz)
        {
            OleDbConnection retval = null;
            try
            {
                // Any exception in this block is logged and not rethrown. The result is null if
                // the constructor failed, and an unopened connection if Open failed.
                retval = new OleDbConnection("Provider=vfpoledb.1;Data Source=" + Path.Combine(kontext.ElPfad, tcPfadzusatz) + ";Collating Sequence=GENERAL;");
                retval.Open();
                DbUtils.SetNullsOff(retval);
            }
            catch (Exception ex)
            {
                this._logger.Error(ex, "getDbfConnection() - Etablieren der dbf-Datenbankverbindung gescheitert");
            }

            return retval;
        }
    }
}
