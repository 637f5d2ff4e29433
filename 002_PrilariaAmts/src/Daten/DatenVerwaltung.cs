/*
 * Reads patient, physician and medication-plan data from Visual FoxPro tables through the VFP OLE
 * DB provider, and writes records to the ti_amts table. Each public method opens its own
 * short-lived connection from GibConnection, whose folder path comes from ElwinPfad, a folder name
 * and, for client folders, the Mandant letter. Errors are not thrown to the caller: they are
 * caught and stored in Fehler, and the method returns a partly filled object or false. Dates pass
 * through NetDatumToVfp and VfpDatumToNet so that DateTime.MinValue and the FoxPro sentinel map
 * onto each other. EintragenCaveDaten reads Geburtstag, which EintragenVersichertendaten fills, so
 * the two are meant to run in that order on the same Versicherter.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;
using Prilaria.Amts.Bo;
using Prilaria.Amts.Helper;
using Prilaria.Amts.Interface.Fehler;
using Prilaria.Common.Database;

namespace Prilaria.Amts.Daten
{
    /// <summary>
    /// Verwaltung der EmP-Daten in den FoxPro-Datenbanken
    /// </summary>
    internal class DatenVerwaltung
    {
        /// <summary>
        /// Holds only the upper-cased first character of the client code given to the constructor,
        /// as the Mandant setter shows.
        /// </summary>
        private string _mandant;
        /// <summary>
        /// Sentinel that stands for "no date" in the FoxPro tables; it is set once in the
        /// constructor and used by both date helpers.
        /// </summary>
        private readonly DateTime _vfpMinDatum;

        /// <summary>
        /// A null or empty elwinPfad falls back to the folder of the executing assembly, minus a
        /// trailing "\bin".
        /// </summary>
        public DatenVerwaltung(string elwinPfad, string mandant)
        {
            this.Fehler = null;
            this.Mandant = mandant;

            if (string.IsNullOrEmpty(elwinPfad))
            {
                string pathVArztsoftware = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // The last four characters are compared in lower case, so "\BIN" also matches; for
                // example "C:\Praxis\Bin" becomes "C:\Praxis".
                if (pathVArztsoftware.ToLower().Substring(pathVArztsoftware.Length - 4) == @"\bin")
                {
                    pathVArztsoftware = pathVArztsoftware.Substring(0, pathVArztsoftware.Length - 4);
                }
                this.ElwinPfad = pathVArztsoftware;
            }
            else
            {
                this.ElwinPfad = elwinPfad;
            }

            _vfpMinDatum = new DateTime(1900, 1, 1, 0, 0, 1);

            // Lower-case names of the folders that get the Mandant letter appended in GibDbPfad.
            _mandantenOrdner = new System.Collections.Generic.List<string>{ "adt", "data", "files" };
        }

        public string Mandant
        {
            get { return _mandant; }
            // Only the first letter is kept and upper-cased, so "b" and "bx" both give "B".
            private set { _mandant = value.Left(1).ToUpper(); }
        }

        public string ElwinPfad { get; private set; }

        /// <summary>
        /// The last error set by SetzenFehler or SetzenException; GibArztdaten,
        /// GibAktuellenDatensatz, SchreibenAktuellenDatenstatz and GibBmp clear it first, so after
        /// those calls null means success.
        /// </summary>
        public IFehlerItem Fehler { get; private set; }

        /// <summary>
        /// Fills Arztdaten from two Sys tables: the name from el_ibs by LANR, and the address and
        /// contact data from el_im by the mandant argument, which is separate from the Mandant
        /// property. The object is returned in every case, with Fehler set when input is missing,
        /// the el_im row is absent or an exception occurs.
        /// </summary>
        public Arztdaten GibArztdaten(string lanr, string mandant)
        {
            this.Fehler = null;

            Arztdaten daten = new Arztdaten();

            if (string.IsNullOrEmpty(mandant) || string.IsNullOrEmpty(lanr))
            {
                this.SetzenFehler("Kein Mandant oder keine LANR angegeben", daten);
                return daten;
            }

            try
            {
                string query = "";
                IDataReader reader = null;
                // "Sys" is not in _mandantenOrdner, so this path is ElwinPfad\Sys for every
                // client.
                using (OleDbConnection connection = this.GibConnection("Sys", ""))
                {

                    connection.Open();

                    if (!string.IsNullOrEmpty(lanr))
                    {
                        query = "SELECT bs__tit, bs_name, bs_vorn FROM el_ibs WHERE bs_lanr = ?";
                        reader = connection.ExecuteQueryWithParameters(query, lanr);
                        // Only the first matching row is used; with no row the name fields keep
                        // their defaults and no error is set.
                        if (reader.Read())
                        {
                            daten.Titel = reader.GetFpString("bs__tit");
                            daten.Nachname = reader.GetFpString("bs_name");
                            daten.Vorname = reader.GetFpString("bs_vorn");
                        }
                        reader.Close();
                    }

                    bool found = false;
                    query = "SELECT im__str, im__plz, im__ort , im__anr, im_mail, im__tel FROM el_im WHERE im_mand = ?";
                    reader = connection.ExecuteQueryWithParameters(query, mandant);
                    if (reader.Read())
                    {
                        found = true;
                        // The raw street text is split into Strasse and Hausnummer before the
                        // other fields are copied.
                        this.ErzeugenHausnummer(daten, reader.GetFpString("im__str"));
                        daten.Plz = reader.GetFpString("im__plz");
                        daten.Ort = reader.GetFpString("im__ort");
                        daten.Bsnr = reader.GetFpString("im__anr");
                        daten.Email = reader.GetFpString("im_mail");
                        daten.Telefon = reader.GetFpString("im__tel");
                    }

                    // Only a missing el_im row is reported; the name fields read above still
                    // remain in daten.
                    if (!found)
                    {
                        this.SetzenFehler("Keine Daten für Mandanten " + mandant + " gefunden.", daten);
                    }

                    reader.Close();
                }
            }
            catch (Exception e)
            {
                // Connection, query and read errors all land here; daten is returned with whatever
                // was filled before the exception.
                this.SetzenException(e, daten);
            }

            return daten;
        }

        /// <summary>
        /// Splits the street text on spaces and treats the last part as the house number when there
        /// are at least two parts and the last one starts with a digit. For example, "Am Markt 12a"
        /// gives Strasse "Am Markt" and Hausnummer "12a", while "Marktplatz" or "Weg A3" leave both
        /// fields empty.
        /// </summary>
        public void ErzeugenHausnummer(Arztdaten arztdaten, string strasseOriginal)
        {
            arztdaten.Strasse = "";
            arztdaten.Hausnummer = "";
            if (strasseOriginal != "")
            {
                string[] strasseTeile = strasseOriginal.Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
                if (strasseTeile.Length > 1)
                {
                    // RemoveEmptyEntries guarantees every part has at least one character, so
                    // letzterTeil[0] exists.
                    char[] letzterTeil = strasseTeile[strasseTeile.Length - 1].ToCharArray();
                    if (char.IsNumber(letzterTeil[0]))
                    {
                        for (int i = 0; i < strasseTeile.Length - 1; i++)
                        {
                            arztdaten.Strasse += strasseTeile[i] + " ";
                        }
                        arztdaten.Strasse = arztdaten.Strasse.Trim();
                        arztdaten.Hausnummer = new string(letzterTeil);
                    }
                }
            }
        }

        /// <summary>
        /// Looks up Kvnr and pv_date in el_pv, then takes the newest row for that Kvnr from the eGK
        /// table of that date's year, for example "egk_2023". Returns false and sets Fehler when
        /// the EL number is not exactly 6 characters, when there is no usable date or eGK row, or
        /// when an exception occurs.
        /// </summary>
        public bool EintragenVersichertendaten(Versicherter versicherter)
        {
            if (string.IsNullOrEmpty(versicherter.Elnr) || versicherter.Elnr.Length != 6)
            {
                this.SetzenFehler("Fehlerhafte EL-Nummer für Versicherten", versicherter);
                return false;
            }

            bool result = true;
            try
            {
                using (OleDbConnection connection = this.GibConnection("Data", ""))
                {
                    connection.Open();
                    DateTime datum = DateTime.MinValue;

                    string query = "SELECT pv__vnr, pv_date FROM el_pv WHERE pv__pat = ?";
                    IDataReader reader = connection.ExecuteQueryWithParameters(query, versicherter.Elnr);
                    if (reader.Read())
                    {
                        versicherter.Kvnr = reader.GetFpString("pv__vnr");
                        // An empty FoxPro date becomes DateTime.MinValue here, which skips the eGK
                        // lookup below.
                        datum = this.VfpDatumToNet(reader.GetFpDate("pv_date"));
                    }
                    reader.Close();

                    bool found = false;
                    if (datum != DateTime.MinValue)
                    {
                        // The "0000" format pads the year to four digits.
                        string spalte = "egk_" + datum.Year.ToString("0000");

                        query = "SELECT TOP 1 egk_pgeb, egk_psex, egk_pnam, egk_pnzs, egk_ptit, egk_pvnm, egk_pnvw FROM ?  WHERE egk_pvnr = ? ORDER BY egk_date desc";
                        reader = connection.ExecuteQueryWithParameters(query, spalte, versicherter.Kvnr);
                        if (reader.Read())
                        {
                            found = true;
                            versicherter.Geburtstag = reader.GetFpString("egk_pgeb");
                            // Enum.Parse throws on a value that is neither a Geschlecht name nor a
                            // number; the catch then returns false, while Geburtstag keeps the
                            // value set just above.
                            versicherter.Geschlecht = (Geschlecht)Enum.Parse(typeof(Geschlecht), reader.GetFpString("egk_psex"));
                            versicherter.Nachname = reader.GetFpString("egk_pnam");
                            versicherter.Namenszusatz = reader.GetFpString("egk_pnzs");
                            versicherter.Titel = reader.GetFpString("egk_ptit");
                            versicherter.Vorname = reader.GetFpString("egk_pvnm");
                            versicherter.Vorsatzwort = reader.GetFpString("egk_pnvw");
                        }
                        reader.Close();
                    }

                    // Covers both cases: no pv_date, and no eGK row for the Kvnr.
                    if (!found)
                    {
                        this.SetzenFehler("Keine eGK-Daten für den Versicherten " + versicherter.Elnr + " gefunden.", versicherter);
                        result = false;
                    }
                }
            }
            catch (Exception e)
            {
                this.SetzenException(e, versicherter);
                result = false;
            }
            
            return result;
        }

        /// <summary>
        /// Copies weight, height, due date, nursing state and creatinine from the el_pcv row of the
        /// patient. When there is no row, nothing changes and the result is still true; only a bad
        /// EL number or an exception gives false.
        /// </summary>
        public bool EintragenCaveDaten(Versicherter versicherter)
        {
            if (string.IsNullOrEmpty(versicherter.Elnr) || versicherter.Elnr.Length != 6)
            {
                this.SetzenFehler("Fehlerhafte EL-Nummer für Versicherten", versicherter);
                return false;
            }

            bool result = true;
            try
            {
                // Creatinine dates on or before this day are not copied.
                DateTime defaultDate = new DateTime(1900, 1, 1);

                using (OleDbConnection connection = this.GibConnection("Data", ""))
                {
                    connection.Open();

                    string query = "SELECT pv__gew, pv__len, pv_entb, pv_stil, pv_sdat, pv__sk2 FROM el_pcv WHERE pv__pat = ?";
                    IDataReader reader = connection.ExecuteQueryWithParameters(query, versicherter.Elnr);
                    if (reader.Read())
                    {
                        versicherter.Gewicht = reader.GetFpDouble("pv__gew");
                        versicherter.Groesse = reader.GetFpInt("pv__len");
                        versicherter.Entbindungstermin =this.VfpDatumToNet(reader.GetFpDate("pv_entb"));
                        // With an empty Geburtstag the due date is cleared and IstSchwanger is
                        // left alone.
                        if (!string.IsNullOrEmpty(versicherter.Geburtstag))
                        {
                            // A past due date gives false, and a date fewer than 268 days ahead
                            // gives true. For example, 100 days ahead gives true, while 300 days
                            // ahead leaves IstSchwanger unchanged. An empty date maps to MinValue,
                            // which is in the past, so it gives false.
                            if (versicherter.Entbindungstermin < DateTime.Now)
                            {
                                versicherter.IstSchwanger = false; 
                            }
                            else if ((versicherter.Entbindungstermin - DateTime.Now).TotalDays < 268)
                            {
                                versicherter.IstSchwanger = true; 
                            }
                        }
                        else
                        {
                            versicherter.Entbindungstermin = DateTime.MinValue;
                        }

                        // "1" sets true and "2" sets false; any other value leaves IstStillend
                        // unchanged.
                        string stillend = reader.GetFpString("pv_stil");
                        if (stillend == "1")
                        {
                            versicherter.IstStillend = true;
                        } 
                        if (stillend == "2")
                        {
                            versicherter.IstStillend = false; 
                        }
                        DateTime sDat = this.VfpDatumToNet(reader.GetFpDate("pv_sdat"));
                        if (sDat > defaultDate)
                        {
                            versicherter.ErfassungKreatinin = sDat; 
                        }

                        double kreatin = reader.GetFpDouble("pv__sk2");
                        // Zero or negative values leave Kreatininwert unchanged.
                        if (kreatin > 0)
                        {
                            versicherter.Kreatininwert = kreatin; 
                        }
                    }
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                this.SetzenException(e, versicherter);
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Reads the ti_amts row for the pair of EL number and archive flag. The pair is the key,
        /// so one EL number can have one current row and one archive row.
        /// </summary>
        public AmtsDatensatz GibAktuellenDatensatz(string elnr, bool istArchiveintrag)
        {
            this.Fehler = null;

            AmtsDatensatz datensatz = new AmtsDatensatz();

            if (string.IsNullOrEmpty(elnr) || elnr.Length != 6)
            {
                this.SetzenFehler("Fehlende oder falsche EL-Nummer", datensatz);
                return datensatz;
            }

            try
            {
                using (OleDbConnection connection = this.GibConnection("Data", ""))
                {
                    connection.Open();

                    string query = "SELECT * FROM ti_amts WHERE elnr = ? AND istarchiv = ?";
                    IDataReader reader = connection.ExecuteQueryWithParameters(query, elnr, istArchiveintrag);
                    if (reader.Read())
                    {
                        // ElNr and IstArchiveintrag are set only when a row is found, so an empty
                        // ElNr on the result means no row exists.
                        datensatz.ElNr = elnr;
                        datensatz.IstArchiveintrag = istArchiveintrag;
                        datensatz.Lanr = reader.GetFpString("lanr");
                        datensatz.EmpXml = reader.GetFpString("empxml");
                        datensatz.EinwilligungXml = reader.GetFpString("consentxml");
                        datensatz.Nutzer = reader.GetFpString("nutzer");
                        // The status column is read as an int and cast to EmpStatus.
                        datensatz.DatenStatus = (EmpStatus)reader.GetSafeValue<int>("status");
                        datensatz.LetzteAenderung = this.VfpDatumToNet(reader.GetFpDate("aenderung"));
                        // The AmtsDatensatz setters apply Left with their widths: 12 for Lanr, 60
                        // for Nutzer and 15 for the workstation.
                        datensatz.Arbeistplatz = reader.GetFpString("platz");
                    }
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                this.SetzenException(e, datensatz);
            }
            
            return datensatz;
        }


        /// <summary>
        /// Inserts or updates: if a row with this EL number and archive flag exists it is updated,
        /// otherwise a new row is inserted. Errors go to Fehler.
        /// </summary>
        public void SchreibenAktuellenDatenstatz(AmtsDatensatz daten)
        {
            this.Fehler = null;

            if (daten == null)
            {
                this.SetzenFehler("kein Nfd-Datensatz zum Schreiben vorhanden", null);
                return;
            }

            if (string.IsNullOrEmpty(daten.ElNr))
            {
                this.SetzenFehler("keine EL-Nummer vorhanden", daten);
                return;
            }

            try
            {
                using (OleDbConnection cn = this.GibConnection("Data", ""))
                {
                    cn.Open();

                    string query = "SELECT elnr FROM ti_amts WHERE elnr = ? AND istarchiv = ?";
                    IDataReader reader = cn.ExecuteQueryWithParameters(query, daten.ElNr, daten.IstArchiveintrag);
                    if (reader.Read())
                    {
                        // The reader is closed in both branches before the next command runs on
                        // the same connection.
                        reader.Close();
                        query = "UPDATE ti_amts SET aenderung = ?, lanr = ?, status = ?, nutzer = ?,  empxml = ?, consentxml = ?, platz = ?  WHERE elnr = ? AND istarchiv = ?";
                        // Parameters follow the placeholder order: the seven SET values first,
                        // then the two WHERE keys. An unset LetzteAenderung is stored as the
                        // FoxPro sentinel.
                        cn.ExecuteNonQueryWithParameters(query, this.NetDatumToVfp(daten.LetzteAenderung), daten.Lanr,
                            (int)daten.DatenStatus, daten.Nutzer, daten.EmpXml, daten.EinwilligungXml,daten.Arbeistplatz,
                            daten.ElNr, daten.IstArchiveintrag);
                    }
                    else
                    {
                        reader.Close();
                        query = "INSERT INTO ti_amts (elnr, aenderung, lanr, status, nutzer, empxml, consentxml, platz, istarchiv) VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?)";
                        // The values follow the order of the column list exactly.
                        cn.ExecuteNonQueryWithParameters(query, daten.ElNr, this.NetDatumToVfp(daten.LetzteAenderung), daten.Lanr,
                            (int)daten.DatenStatus, daten.Nutzer, daten.EmpXml, daten.EinwilligungXml,daten.Arbeistplatz, daten.IstArchiveintrag);
                    }
                }
            }
            catch (Exception e)
            {
                this.SetzenException(e, daten);
            }
        }

        /// <summary>
        /// Reads the first el_bump row for the EL number with bump__int true, and combines its date
        /// with the "HH:MM" text in bump_time. For example, "14:30" adds 14 hours and 30 minutes to
        /// the date.
        /// </summary>
        public Emp GibBmp(string elnr)
        {
            this.Fehler = null;

            Emp bmp = new Emp();
            if (string.IsNullOrEmpty(elnr) || elnr.Length != 6)
            {
                this.SetzenFehler("Fehlende oder falsche EL-Nummer", bmp);
                return bmp;
            }

            try
            {
                using (OleDbConnection connection = this.GibConnection("Data", ""))
                {
                    connection.Open();

                    string query = "SELECT * FROM el_bump WHERE bump__pat = ? AND bump__int = ?";
                    IDataReader reader = connection.ExecuteQueryWithParameters(query, elnr, true);
                    if (reader.Read())
                    {
                        bmp.Lanr = reader.GetFpString("bump_lanr");
                        bmp.Xml = reader.GetFpString("bump_plan");
                        DateTime ts = this.VfpDatumToNet(reader.GetFpDate("bump__dat"));

                        string time = reader.GetFpString("bump_time");
                        if (!string.IsNullOrEmpty(time))
                        {
                            string[] teile = time.Split(new[] { ':' });
                            // A time without exactly one colon leaves the timestamp at midnight; a
                            // non-numeric part makes double.Parse throw, and Lanr and Xml stay
                            // filled.
                            if (teile.Length == 2)
                            {
                                ts = ts.AddHours(double.Parse(teile[0]));
                                ts = ts.AddMinutes(double.Parse(teile[1]));
                            }
                        }
                        bmp.LetzteAenderung = ts;
                    }
                    reader.Close();
                }
            }
            catch (Exception e)
            {
                this.SetzenException(e, bmp);
            }

            return bmp;
        }

        /// <summary>
        /// Returns a new connection that is not yet opened; the caller opens it and disposes of it
        /// through its using block.
        /// </summary>
        private OleDbConnection GibConnection(string ordner, string unterPfad = "")
        {
            string dbPfad = this.GibDbPfad(ordner);
            if (unterPfad != "")
            {
                dbPfad = Path.Combine(dbPfad, unterPfad);
            }
            return new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + dbPfad + ";Collating Sequence=GENERAL;");
        }

        /// <summary>
        /// Appends the Mandant letter to client folders except for client "A". With ElwinPfad
        /// "C:\Praxis", "Data" gives "C:\Praxis\DataB" for client "B" and "C:\Praxis\Data" for "A";
        /// "Sys" always stays "C:\Praxis\Sys".
        /// </summary>
        private string GibDbPfad(string ordner)
        {
            string pfad = Path.Combine(this.ElwinPfad, ordner);
            if (_mandantenOrdner.Contains(ordner.ToLower()) && this.Mandant != "A")
            {
                pfad += this.Mandant;
            }

            return pfad;
        }

        private System.Collections.Generic.List<string> _mandantenOrdner;

        /// <summary>
        /// DateTime.MinValue cannot be stored as is, so it is written as the sentinel; all other
        /// dates pass through unchanged.
        /// </summary>
        private DateTime NetDatumToVfp(DateTime datum)
        {
            if (datum == DateTime.MinValue)
            {
                return _vfpMinDatum;
            }
            return datum;
        }

        /// <summary>
        /// Every date up to and including the sentinel, including earlier ones, becomes
        /// DateTime.MinValue, so MinValue survives a write and read round trip.
        /// </summary>
        private DateTime VfpDatumToNet(DateTime datum)
        {
            if (datum <= _vfpMinDatum)
            {
                return DateTime.MinValue;
            }
            return datum;

        }

        /// <summary>
        /// Overwrites Fehler, so only the latest error is kept; ObjektName records the runtime type
        /// name of the affected object, such as "Versicherter".
        /// </summary>
        private void SetzenFehler(string nachricht, object objekt)
        {
            FehlerItem item = new FehlerItem(FehlerItemTyp.Daten, nachricht, "");
            if (objekt != null)
            {
                item.ObjektName = objekt.GetType().Name;
            }

            this.Fehler = item;
        }

        /// <summary>
        /// The message and the stack trace are joined by a newline in a single error text.
        /// </summary>
        private void SetzenException(Exception ex, object objekt)
        {
            FehlerItem item = new FehlerItem(FehlerItemTyp.Daten, ex.Message + "\n" + ex.StackTrace, "");
            if (objekt != null)
            {
                item.ObjektName = objekt.GetType().Name;
            }

            this.Fehler = item;
        }
    }
}
