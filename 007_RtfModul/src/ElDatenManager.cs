/*
 * Reads the data an error report needs from the EL's Visual FoxPro tables over OLE DB and writes
 * the report into the apperror table. Every query opens its own connection through GibConnection,
 * which joins the EL path from the constructor with a subfolder: "Sys" for the supporter and
 * doctor tables, the EL folder itself for apperror, and a quarter's KV folder for the KV number.
 * Database failures are wrapped in RtfModulException with the original as inner exception.
 * BestimmenElVersion reads the file version of elwin.exe instead of a table.
 */
using Prilaria.Common.Database;
using System;
using System.Diagnostics;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace RtfModul
{
    class ElDatenManager
    {

        /// <summary>
        /// Root folder of the EL; GibConnection and the KV folder search both build their paths
        /// from it.
        /// </summary>
        private string _elPfad;
        /// <summary>
        /// Mandant value used to filter el_is and el_im.
        /// </summary>
        private string _mandant;


        public ElDatenManager(string elPfad, string manadant)
        {
            _elPfad  = elPfad;
            _mandant = manadant;
        }


        /// <summary>
        /// Sucht aus der EL heraus die SB-Daten zum Fehlerreport und liefert einen <br />
        /// Betreuer zurück.
        /// </summary>
        public Betreuer GibBetreuerDaten()
        {
            // Returned unchanged when no row matches, so the caller gets empty name, fax and
            // serial number and IstHaendler false.
            Betreuer result = new Betreuer();
            try
            {
                using (var con = GibConnection("Sys"))
                {
                    con.Open();

                    var sql = "SELECT is___sb, is__plz, is__fax, is__reg  FROM el_is WHERE is_mand LIKE ?";
                    // LIKE with % on both sides matches any is_mand containing the mandant, and
                    // only the first matching row is read.
                    var reader = DbUtils.ExecuteQueryWithParameters(con, sql, new object[] { "%" + _mandant + "%" });

                    if(reader.Read())
                    {
                        result.Name     = reader.GetFpString("is___sb");
                        result.Fax      = reader.GetFpString("is__fax");
                        
                        string plz = reader.GetFpString("is__plz");

                        // The postal code decides the dealer flag: any code other than this fixed
                        // one counts as a dealer.
                        result.IstHaendler = (plz != "04159");

                        result.Seriennummer = reader.GetFpString("is__reg");

                        // Without a supporter name, or when the code matched, the fixed name and
                        // fax below replace the row's values and the dealer flag is cleared, so
                        // the report prints the name without the supporter prefix.
                        if (string.IsNullOrEmpty(result.Name) || !result.IstHaendler)
                        {
                            result.Name     = "Prilaria GmbH(Landesgeschäftsstelle Sachsen)";
                            result.Fax      = "0123/4567890";
                            result.IstHaendler = false;
                        }
                    }

                    reader.Close();
                    
                }
            }
            catch (Exception ex)
            {
                // Connection, query and read errors all surface as RtfModulException.
                throw new RtfModulException("Ausnahme beim Lesen der Tabelle el_is", ex);
            }
            

            return result;
        }

        /// <summary>
        /// Liefert die Praxis- und Arztdaten für die angegebene Lanr.
        /// </summary>
        public ArztDaten GibArztdaten(string lanr)
        {
            ArztDaten result = new ArztDaten();
            // Stored through the digit filter, while the raw lanr is still used for the query
            // below.
            result.Lanr = lanr;
            
            try
            {
                string       sql    = "";
                IDataReader  reader  = null;
                
                using (var con = GibConnection("Sys"))
                {
                    con.Open();

                    // Arztname besorgen, wenn Lanr vorhanden.
                    if (!string.IsNullOrEmpty(lanr))
                    {
                        // Runs only with a non-empty lanr; otherwise GesamtName stays empty.
                        sql = "SELECT bs__tit, bs_name, bs_vorn FROM el_ibs WHERE bs_lanr = ?";

                        reader = DbUtils.ExecuteQueryWithParameters(con, sql, new object[] { lanr });

                        if (reader.Read())
                        {
                            
                            // With an empty title the joined string starts with a space, which
                            // Trim removes; when all three parts are empty the name becomes empty.
                            result.GesamtName = (reader.GetFpString("bs__tit") + " " + reader.GetFpString("bs_vorn") + " " + reader.GetFpString("bs_name")).Trim();
                        }
                        reader.Close();
                    }
                    // Sonstige Daten besorgen
                    sql = "SELECT im__plz, im__ort, im__str, im__anr, im_mail, im__tel, im__fax, im_prax FROM el_im WHERE im_mand = ?";

                    reader = DbUtils.ExecuteQueryWithParameters(con, sql, new object[] { _mandant });

                    if (reader.Read())
                    {
                        string ort = "";
                        ort += reader.GetFpString("im__plz");
                        ort = ort + " " + reader.GetFpString("im__ort");
                        // PLZ and place are joined by a space and trimmed, so a missing PLZ leaves
                        // no leading space.
                        result.Ort = ort.Trim();
                        result.Strasse    = reader.GetFpString("im__str");
                        // Bsnr keeps only digits through its setter.
                        result.Bsnr       = reader.GetFpString("im__anr");
                        result.Email      = reader.GetFpString("im_mail");
                        result.Telefon    = reader.GetFpString("im__tel");
                        result.Fax        = reader.GetFpString("im__fax");
                        result.Praxisname = reader.GetFpString("im_prax");
                    }
                    
                    reader.Close();
                    con.Close();
                }

                // Kv-Bereich bestimmen
                var quartal = (int)Math.Ceiling(DateTime.Now.Month / 3.0);
                // The quarter above is ceil(month / 3), so May gives 2; the search starts at the
                // current quarter and steps back one quarter at a time.
                var jahr = DateTime.Now.Year;
                bool verzeichnisFound = false;
                var verzeichnisName = "";

                
                // Checks KVDT\<year>_<quarter>\KV: in May the order is quarter 2, then quarter 1
                // of the same year, then quarter 4 of the previous year. The jahr > 1900 limit
                // ends the loop when no folder exists, leaving KvBereich empty.
                while (!verzeichnisFound && jahr > 1900)
                {
                    verzeichnisName = Path.Combine(_elPfad, "KVDT", jahr.ToString() + "_" + quartal.ToString(), "KV");

                    if (Directory.Exists(verzeichnisName))
                        verzeichnisFound = true;
                    else
                    {
                        (quartal)--;
                        if (quartal == 0)
                        {
                            quartal = 4;
                            (jahr)--;
                        }

                        
                    }

                }
                // Verzeichnis vorhanden?
                if (verzeichnisFound)
                {
                    // verzeichnisName already begins with _elPfad; when that is an absolute path,
                    // Path.Combine in GibConnection returns the rooted second argument unchanged.
                    using (var scon = GibConnection(verzeichnisName))
                    {
                        scon.Open();
                        sql = "SELECT kv_kvnr FROM el_kv";

                        reader = DbUtils.ExecuteQueryWithParameters(scon, sql, new object[] { _mandant });

                        if (reader.Read())
                        {
                            // Only the first row is used; the KvBereich setter pads a one-digit
                            // number to two digits.
                            result.KvBereich = reader.GetFpString("kv_kvnr");
                        }

                        reader.Close();
                        
                    }
                }


            }
            catch (Exception ex)
            {
                // Any failure, including the KV folder query, surfaces as RtfModulException.
                throw new RtfModulException("Ausnahme beim Lesen der Tabelle für die Arztdaten", ex);
            }
            return result;
        }

        /// <summary>
        /// Trägt den Report in die Tabelle "apperror" der EL ein.
        /// </summary>
        public void EintragenFehler(string meldung, string zusatzBemerkung)
        {
            try
            {
                // An empty folder name connects to the EL root folder itself, where apperror is
                // expected.
                using (var con = GibConnection(""))
                {
                    con.Open();

                    var sql = "INSERT INTO apperror (errstamp, listing, usernotes) VALUES (?, ?, ?)";
                    // The timestamp is the current local time; message and notes are stored as
                    // given.
                    DbUtils.ExecuteNonQueryWithParameters(con, sql,
                        new object[] { DateTime.Now, meldung, zusatzBemerkung }
                        );
                }
            }
            catch (Exception ex)
            {
                throw new RtfModulException("Ausnahme beim Schreiben in die Tabelle apperror", ex);
            }
        }

        /// <summary>
        /// Ermittelt die Version der EL.
        /// </summary>
        public string BestimmenElVersion(string elPfad)
        {
            var result = "";
            // Uses the elPfad argument, not the path given to the constructor.
            var elFile = Path.Combine(elPfad, "elwin.exe");

            if (File.Exists(elFile))
            {
                FileVersionInfo elInfo = FileVersionInfo.GetVersionInfo(elFile);
                // FileVersion is the version string from the exe's version resource.
                result = elInfo.FileVersion;
            }
            else
                throw new RtfModulException("Die EL-Exe-Datei " + elFile + " ist nicht vorhanden.");
            return result;
        }

        /// <summary>
        /// Liefert eine Verbindung auf die VFP-Datenbank, die durch
        /// _elPfad und ordner spezifiziert wird.
        /// </summary>
        private OleDbConnection GibConnection(string ordner)
        {
            // Path.Combine with an empty ordner yields _elPfad itself.
            var pfad = Path.Combine(_elPfad, ordner);
            // The connection is returned unopened; callers open it and dispose of it through
            // using.
            OleDbConnection result = new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + pfad + ";Collating Sequence=GENERAL;");

            return result;
        }
    }
}
