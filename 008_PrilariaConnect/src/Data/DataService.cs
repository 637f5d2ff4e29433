/*
 * Reads and writes the Visual FoxPro tables behind accounts, settings, patients, doctors' letters
 * and messages through the VFPOLEDB provider. Each public method opens a connection to one folder
 * taken from the context (Connect, Sys, Data, TI or an account folder). It runs statements with ?
 * placeholders that are filled in argument order, then disposes the readers and the connection
 * before it returns. Writes that may meet a missing row update first and insert when no row was
 * affected. The message and letter tables are created on demand when they are read or inserted
 * into.
 */
using Prilaria.Common;
using Prilaria.Common.Database;
using Prilaria.Common.Wpf;
using Prilaria.Connect.Common.Models;
using Prilaria.Connect.Interfaces;
using Prilaria.Connect.KIM;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;

namespace Prilaria.Connect.Data
{
    /// <summary>
    /// Zugriff auf die FoxPro-Tabellen der Kommunikation über VFPOLEDB; jeder Aufruf öffnet seine eigene Verbindung.
    /// Eigene Tabellen: Connect\kom_acc (Konten), Connect\config (Einstellungen, auch Fenstergrößen),
    /// Connect\Data&lt;M&gt;\&lt;Konto&gt;\messages (Nachrichten), Data&lt;M&gt;\arztbrief (Arztbriefe).
    /// Gelesen werden Sys\el_iw, Sys\el_im, Sys\el_ibs, Data&lt;M&gt;\el_pv, Data&lt;M&gt;\el_pkb und die TI-Tabellen.
    /// </summary>
    public class DataService : IFormDimStore
    {
        /// <summary>
        /// One column order shared by the SELECT and the INSERT for messages; the INSERT's 24
        /// arguments must follow exactly this order.
        /// </summary>
        private const string MESSAGE_SPALTEN = "msg___id, msg__acc, msg_betr, msg__dat, msg_send, msg_sndl, msg_empf, msg___cc, msg_mid, msg_vers, msg__typ, msg_gel, msg_gprf, msg_gzpt, msg_qerh, msg_qanf, msg_qver, msg__qid, msg_fold, msg_zuor, msg__pat, msg_pinf, msg_anh, msg_verb";
        /// <summary>
        /// Only msg_gzpt allows NULL, so the read time of an unread message can be stored as
        /// DBNull; the M columns are memo fields for text longer than a fixed-width character
        /// column.
        /// </summary>
        private const string MESSAGE_TABELLE = "CREATE TABLE messages FREE (msg___id C(36), msg__acc C(32), msg_betr M, msg__dat T, msg_send C(254), msg_sndl M, msg_empf M, msg___cc M, msg_mid C(254), msg_vers L, msg__typ C(10), msg_gel L, msg_gprf C(10), msg_gzpt T NULL, msg_qerh L, msg_qanf L, msg_qver L, msg__qid C(36), msg_fold C(10), msg_zuor L, msg__pat C(6), msg_pinf C(100), msg_anh L, msg_verb L)";
        /// <summary>
        /// One column order shared by the SELECT and the INSERT for letters; the INSERT passes its
        /// 12 values in this order.
        /// </summary>
        private const string ARZTBRIEF_SPALTEN = "ab___id, ab__pat, ab_datei, ab__dat, ab__typ, ab_slanr, ab_elanr, ab_email, ab__text, ab_profil, ab_arztnr, ab_props";

        private readonly IKontext _kontext;
        private readonly ILogger _logger;

        public DataService(IKontext kontext, ILogger logger = null)
        {
            _kontext = kontext;
            // Uses the shared Logger.Instance when no logger is passed in.
            _logger = logger ?? Logger.Instance;
        }

        public static OleDbConnection GetConnection(string directory)
        {
            // Only builds the connection; the caller opens and disposes it. Collating
            // Sequence=GENERAL selects the FoxPro collation used for comparing and sorting
            // strings.
            return new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + directory + ";Collating Sequence=GENERAL;");
        }

        private OleDbConnection Oeffne(string directory)
        {
            var con = GetConnection(directory);
            // Each private connection helper returns a connection that is already open and has had
            // SetNullsOff applied; the caller disposes it.
            con.Open();
            con.SetNullsOff();
            return con;
        }

        /// <summary>
        /// The Connect folder holds the accounts and the settings.
        /// </summary>
        private OleDbConnection GetConnectConnection() => Oeffne(_kontext.GetConnectPath());

        /// <summary>
        /// The Sys folder below ElPfad holds the workstation, practice and doctor tables.
        /// </summary>
        private OleDbConnection GetSysConnection() => Oeffne(Path.Combine(_kontext.ElPfad, "Sys"));

        /// <summary>
        /// The Mandant's Data folder holds the patients, treatment periods and letters.
        /// </summary>
        private OleDbConnection GetDataConnection() => Oeffne(_kontext.GetDataPath());

        #region Einrichtung

        /// <summary>
        /// Lokaler Arbeitsplatz-Ordner aus el_iw (iw__loc, wenn iw_sloc gesetzt), sonst c:\ELWinLoc.
        /// </summary>
        public string GetLocalDirectory()
        {
            // Returned when no row sets iw_sloc or when the query throws.
            string elDir = "c:\\ELWinLoc";
            try
            {
                using (var con = GetSysConnection())
                using (var reader = con.ExecuteQueryWithParameters("SELECT iw_comp, iw__loc, iw_sloc FROM el_iw WHERE iw_comp = ?", _kontext.Station))
                {
                    while (reader.Read())
                    {
                        // Every row for the station is read, and the last row with iw_sloc set
                        // wins.
                        if (reader.GetSafeValue<bool>("iw_sloc"))
                        {
                            elDir = reader.GetFpString("iw__loc");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so the caller always receives a path.
                _logger.Error(ex, "Fehler bei Ermittlung von ELWinLoc");
            }

            return elDir;
        }

        public void CreateAccountTable()
        {
            using (var con = GetConnectConnection())
            {
                // Runs CREATE TABLE without first checking for an existing kom_acc.dbf, unlike
                // CreateConfigTabelle.
                con.ExecuteNonQuery("CREATE TABLE kom_acc FREE (acc_mand C(1), acc___id C(32), acc_mail C(100), acc_lanr C(9), acc_pass C(100), acc_anam C(100), acc__typ C(3), acc_info C(254), acc__hba L, acc_stat C(1), acc_cmid I, acc_iccsn C(20))");
            }
        }

        /// <summary>
        /// Legt Connect\config an, wenn sie fehlt.
        /// </summary>
        public void CreateConfigTabelle()
        {
            // Checks for the .dbf file on disk rather than asking the provider.
            if (File.Exists(Path.Combine(_kontext.GetConnectPath(), "config.dbf")))
            {
                return;
            }

            using (var con = GetConnectConnection())
            {
                con.ExecuteNonQuery("CREATE TABLE config FREE (cfg__key C(40), cfg_value C(254))");
            }
        }

        public void CreateMessageTabelle(string account)
        {
            using (var con = Oeffne(_kontext.GetConnectAccountPath(account)))
            {
                // Neither creates the folder nor checks for an existing table;
                // GetAccountConnection does both for the paths that read or insert messages.
                con.ExecuteNonQuery(MESSAGE_TABELLE);
            }
        }

        /// <summary>
        /// Verbindung zum Ordner des Kontos; Ordner und Nachrichtentabelle werden angelegt, wenn sie fehlen
        /// (auch für Konten, die nicht über die Accountverwaltung entstanden sind).
        /// </summary>
        private OleDbConnection GetAccountConnection(string account)
        {
            var pfad = _kontext.GetConnectAccountPath(account);
            // CreateDirectory does nothing when the folder already exists, so this step can run on
            // every call.
            Directory.CreateDirectory(pfad);
            var con = Oeffne(pfad);
            // The table is created through the same open connection, so the returned connection
            // always has a messages table.
            if (!File.Exists(Path.Combine(pfad, "messages.dbf")))
            {
                con.ExecuteNonQuery(MESSAGE_TABELLE);
            }

            return con;
        }

        private void CreateArztbriefTabelle(OleDbConnection con)
        {
            // Checks the Data folder, so con must point to that folder; both callers pass
            // GetDataConnection.
            if (!File.Exists(Path.Combine(_kontext.GetDataPath(), "arztbrief.dbf")))
            {
                con.ExecuteNonQuery("CREATE TABLE arztbrief FREE (ab___id C(36), ab__pat C(6), ab_datei C(100), ab__dat T, ab__typ C(1), ab_slanr C(9), ab_elanr C(9), ab_email C(100), ab__text M, ab_profil C(10), ab_arztnr C(5), ab_props M)");
            }
        }

        #endregion

        #region Konten und Einstellungen

        public List<KomAccount> SelectAccounts()
        {
            var result = new List<KomAccount>();
            using (var con = GetConnectConnection())
            using (var reader = con.ExecuteQueryWithParameters("SELECT * FROM kom_acc WHERE acc_mand = ?", _kontext.Mandant))
            {
                while (reader.Read())
                {
                    result.Add(new KomAccount
                    {
                        Id = reader.GetFpString("acc___id"),
                        Mail = reader.GetFpString("acc_mail"),
                        Lanr = reader.GetFpString("acc_lanr"),
                        Password = reader.GetFpString("acc_pass"),
                        AccountName = reader.GetFpString("acc_anam"),
                        AccountTyp = KomAccountType.Kim,
                        Info = reader.GetFpString("acc_info"),
                        Hba = reader.GetSafeValue<bool>("acc__hba"),
                        Status = reader.GetFpString("acc_stat"),
                        CmId = reader.GetSafeValue<int>("acc_cmid"),
                        Iccsn = reader.GetFpString("acc_iccsn")
                    });
                }
            }

            return result;
        }

        /// <summary>
        /// Ändert das Konto mit derselben Id oder legt es an; gibt die Zahl der geschriebenen Zeilen (1).
        /// </summary>
        public int UpsertAccount(KomAccount account)
        {
            using (var con = GetConnectConnection())
            {
                // Matched on both id and Mandant, so an id that exists only under another Mandant
                // counts as missing and is inserted as a new row for this one.
                int anzahl = con.ExecuteNonQueryWithParameters(
                    "UPDATE kom_acc SET acc_mail = ?, acc_lanr = ?, acc_pass = ?, acc_anam = ?, acc__typ = ?, acc_info = ?, acc__hba = ?, acc_stat = ?, acc_cmid = ?, acc_iccsn = ? WHERE acc___id = ? AND acc_mand = ?",
                    account.Mail ?? "", account.Lanr ?? "", account.Password ?? "", account.AccountName ?? "", "KIM", account.Info ?? "", account.Hba, account.Status ?? "", account.CmId, account.Iccsn ?? "", account.Id, _kontext.Mandant);
                // Zero updated rows means there was no match; for example, a new Id gives UPDATE 0
                // and then INSERT 1.
                if (anzahl == 0)
                {
                    anzahl = con.ExecuteNonQueryWithParameters(
                        "INSERT INTO kom_acc (acc_mand, acc___id, acc_mail, acc_lanr, acc_pass, acc_anam, acc__typ, acc_info, acc__hba, acc_stat, acc_cmid, acc_iccsn) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                        _kontext.Mandant, account.Id, account.Mail ?? "", account.Lanr ?? "", account.Password ?? "", account.AccountName ?? "", "KIM", account.Info ?? "", account.Hba, account.Status ?? "", account.CmId, account.Iccsn ?? "");
                }

                return anzahl;
            }
        }

        public void DeleteAccount(KomAccount account)
        {
            using (var con = GetConnectConnection())
            {
                // Matching on the Mandant as well leaves other Mandanten's accounts untouched even
                // when their ids are equal.
                con.ExecuteNonQueryWithParameters("DELETE FROM kom_acc WHERE acc___id = ? AND acc_mand = ?", account.Id, _kontext.Mandant);
            }
        }

        /// <summary>
        /// Null, wenn der Schlüssel fehlt.
        /// </summary>
        public Config GetConfig(string key)
        {
            using (var con = GetConnectConnection())
            using (var reader = con.ExecuteQueryWithParameters("SELECT cfg__key, cfg_value FROM config WHERE cfg__key = ?", key))
            {
                // Only the first matching row is used; any duplicate keys are ignored.
                return reader.Read() ? new Config(reader.GetFpString("cfg__key"), reader.GetFpString("cfg_value")) : null;
            }
        }

        public void SetConfig(string key, string value)
        {
            using (var con = GetConnectConnection())
            {
                // Same update-then-insert pattern as UpsertAccount; a null value is stored as an
                // empty string.
                if (con.ExecuteNonQueryWithParameters("UPDATE config SET cfg_value = ? WHERE cfg__key = ?", value ?? "", key) == 0)
                {
                    con.ExecuteNonQueryWithParameters("INSERT INTO config (cfg__key, cfg_value) VALUES (?, ?)", key, value ?? "");
                }
            }
        }

        /// <summary>
        /// Fenstergröße als Einstellung "dim_&lt;Formular&gt;&lt;Station&gt;" = links;oben;breite;höhe;J/N.
        /// </summary>
        public void SaveDim(string formName, Rect dimension, bool maximized)
        {
            // The invariant culture keeps '.' as the decimal separator regardless of regional
            // settings; for example, (10, 20, 800.5, 600) maximized is stored as
            // "10;20;800.5;600;J". The station in the key gives each workstation its own size.
            var werte = new[] { dimension.Left, dimension.Top, dimension.Width, dimension.Height }.Select(w => w.ToString(CultureInfo.InvariantCulture));
            SetConfig("dim_" + formName + _kontext.Station, string.Join(";", werte) + ";" + (maximized ? "J" : "N"));
        }

        public Tuple<Rect, bool> LoadDim(string formName)
        {
            // A missing key, a null value or any count other than five parts gives Rect.Empty and
            // false.
            var teile = GetConfig("dim_" + formName + _kontext.Station)?.Value?.Split(';');
            if (teile == null || teile.Length != 5)
            {
                return Tuple.Create(Rect.Empty, false);
            }

            // A part that is not a number throws FormatException here, and it is not caught.
            var zahlen = teile.Take(4).Select(t => double.Parse(t, CultureInfo.InvariantCulture)).ToArray();
            // Only exactly "J" means maximized.
            return Tuple.Create(new Rect(zahlen[0], zahlen[1], zahlen[2], zahlen[3]), teile[4] == "J");
        }

        #endregion

        #region Praxis, Konnektor und Patienten

        /// <summary>
        /// Praxis aus el_im, Ärzte des Mandanten aus el_ibs. Profile bleibt leer und ProfileAktiv false: el_ipro,
        /// die Profiltabelle des Baums (014), führt weder die LANR eines Profils noch einen Schalter für Profile.
        /// </summary>
        public MandantInfo SelectMandantInfo()
        {
            // The lists start empty, so callers get empty lists rather than null when no rows
            // match.
            var info = new MandantInfo { Id = _kontext.Mandant, Aerzte = new List<Arzt>(), Profile = new List<Profil>() };
            using (var con = GetSysConnection())
            {
                using (var reader = con.ExecuteQueryWithParameters("SELECT im__anr, im_prax, im__str, im__plz, im__ort, im__tel FROM el_im WHERE im_mand = ?", _kontext.Mandant))
                {
                    // Only the first el_im row for the Mandant is used; without a row the practice
                    // fields stay unset.
                    if (reader.Read())
                    {
                        info.Bsnr = reader.GetFpString("im__anr");
                        info.Praxis = reader.GetFpString("im_prax");
                        info.Strasse = reader.GetFpString("im__str");
                        info.Plz = reader.GetFpString("im__plz");
                        info.Ort = reader.GetFpString("im__ort");
                        info.Telefon = reader.GetFpString("im__tel");
                    }
                }

                // Doctors without a LANR are skipped, and the rest are sorted by surname.
                using (var reader = con.ExecuteQueryWithParameters("SELECT bs_lanr, bs_name, bs_vorn, bs__tit FROM el_ibs WHERE bs_mand = ? AND NOT EMPTY(bs_lanr) ORDER BY bs_name", _kontext.Mandant))
                {
                    while (reader.Read())
                    {
                        info.Aerzte.Add(new Arzt
                        {
                            Lanr = reader.GetFpString("bs_lanr"),
                            Nachname = reader.GetFpString("bs_name"),
                            Vorname = reader.GetFpString("bs_vorn"),
                            Titel = reader.GetFpString("bs__tit")
                        });
                    }
                }
            }

            return info;
        }

        /// <summary>
        /// Konnektor des Mandanten (ti_mandant → ti_konnektor) und Client-Zertifikat dieser Station (ti_cetp).
        /// </summary>
        public Konnektordaten SelectKonnektor()
        {
            var result = new Konnektordaten();
            try
            {
                // The TI folder below ElPfad holds the ti_* tables.
                using (var con = Oeffne(Path.Combine(_kontext.ElPfad, "TI")))
                {
                    // Stays 0 when the Mandant has no ti_mandant row; the following two queries
                    // then run with id 0.
                    int konId = 0;
                    using (var reader = con.ExecuteQueryWithParameters("SELECT * FROM ti_mandant WHERE mandant_el = ?", _kontext.Mandant))
                    {
                        if (reader.Read())
                        {
                            konId = reader.GetSafeValue<int>("konid");
                            result.Mandant = reader.GetFpString("id");
                        }
                    }

                    // Reads the connector's host name and client id.
                    using (var reader = con.ExecuteQueryWithParameters("SELECT * FROM ti_konnektor WHERE id = ?", konId))
                    {
                        if (reader.Read())
                        {
                            result.Hostname = reader.GetFpString("hostname");
                            result.Clientid = reader.GetFpString("clientid");
                        }
                    }

                    // The client certificate is chosen per connector and per station.
                    using (var reader = con.ExecuteQueryWithParameters("SELECT * FROM ti_cetp WHERE konid = ? AND platz = ?", konId, _kontext.Station))
                    {
                        if (reader.Read())
                        {
                            result.CertPath = reader.GetFpString("cert");
                            result.CertPass = reader.GetFpString("pwd");
                        }
                    }
                }
            }
            catch (OleDbException ex)
            {
                // Only OleDbException is caught. Fields filled before the error stay in the
                // result, and any other exception propagates.
                _logger.Error(ex, "Fehler bei Abruf der Konnektorkonfiguration");
            }

            return result;
        }

        public Patient SelectPatientByPatNr(string patNr)
        {
            using (var con = GetDataConnection())
            using (var reader = con.ExecuteQueryWithParameters("SELECT * FROM el_pv WHERE pv__pat = ?", patNr))
            {
                // Returns null for an unknown patient number; when several rows match, only the
                // first is mapped.
                return reader.Read() ? MapPatient(reader) : null;
            }
        }

        public List<Patient> SelectAllPatient()
        {
            var result = new List<Patient>();
            // Reads every el_pv row without a filter.
            using (var con = GetDataConnection())
            using (var reader = con.ExecuteQuery("SELECT * FROM el_pv"))
            {
                while (reader.Read())
                {
                    result.Add(MapPatient(reader));
                }
            }

            return result;
        }

        /// <summary>
        /// Both patient queries use this method, so they map rows the same way.
        /// </summary>
        private static Patient MapPatient(IDataReader reader)
        {
            var patient = new Patient
            {
                PatNr = reader.GetFpString("pv__pat"),
                Nachname = reader.GetFpString("pv_name"),
                Vorname = reader.GetFpString("pv_vorn"),
                Titel = reader.GetFpString("pv__tit"),
                GebDatum = reader.GetFpDate("pv__geb"),
                Plz = reader.GetFpString("pv__plz"),
                Ort = reader.GetFpString("pv__ort"),
                Strasse = reader.GetFpString("pv__str"),
                KassenIk = reader.GetFpString("pv__ikz"),
                VersNr = reader.GetFpString("pv__vnr"),
                Status = reader.GetFpString("pv_vsta")
            };
            // Built as "street, postcode town" from the fields mapped above.
            patient.Adresse = $"{patient.Strasse}, {patient.Plz} {patient.Ort}";
            // Upper-casing first makes the parse case-insensitive; a value that cannot be parsed
            // leaves the enum's default value.
            Enum.TryParse(reader.GetFpString("pv__sex").ToUpperInvariant(), out PatientGeschlecht geschlecht);
            patient.Geschlecht = geschlecht;
            return patient;
        }

        /// <summary>
        /// Erweitert den Behandlungszeitraum des Patienten in el_pkb (Jahre te__1st bis te_last) um die Jahre von bis bis.
        /// </summary>
        public void UpdateBehandlungszeitraum(string patNr, DateTime von, DateTime bis)
        {
            using (var con = GetDataConnection())
            {
                // Both stay null when the patient has no el_pkb row, which selects the INSERT
                // below.
                string erstes = null, letztes = null;
                using (var reader = con.ExecuteQueryWithParameters("SELECT te__1st, te_last FROM el_pkb WHERE pat = ?", patNr))
                {
                    if (reader.Read())
                    {
                        erstes = reader.GetFpString("te__1st");
                        letztes = reader.GetFpString("te_last");
                    }
                }

                // The stored first year is kept only if it is positive and earlier than von; for
                // example, stored 2019/2021 with von 2020 and bis 2023 gives 2019 and 2023.
                int jahrVon = int.TryParse(erstes, out var e) && e > 0 && e < von.Year ? e : von.Year;
                // The stored last year is kept only if it is later than bis.
                int jahrBis = int.TryParse(letztes, out var l) && l > bis.Year ? l : bis.Year;
                if (erstes == null)
                {
                    con.ExecuteNonQueryWithParameters("INSERT INTO el_pkb (pat, te__1st, te_last) VALUES (?, ?, ?)", patNr, jahrVon.ToString(), jahrBis.ToString());
                }
                else
                {
                    con.ExecuteNonQueryWithParameters("UPDATE el_pkb SET te__1st = ?, te_last = ? WHERE pat = ?", jahrVon.ToString(), jahrBis.ToString(), patNr);
                }
            }
        }

        #endregion

        #region Arztbriefe

        /// <summary>
        /// Die Arztbriefe eines Tages.
        /// </summary>
        public List<Arztbrief> SelectArztbrief(DateTime datum)
        {
            var result = new List<Arztbrief>();
            using (var con = GetDataConnection())
            {
                // Creates the table on first use, so a new Data folder yields an empty list.
                CreateArztbriefTabelle(con);
                // A half-open range from midnight of the day to midnight of the next day, so every
                // time on that day matches exactly once.
                using (var reader = con.ExecuteQueryWithParameters($"SELECT {ARZTBRIEF_SPALTEN} FROM arztbrief WHERE ab__dat >= ? AND ab__dat < ?", datum.Date, datum.Date.AddDays(1)))
                {
                    while (reader.Read())
                    {
                        // ab_props holds serialized SlProperties: Load reads them back here, and
                        // InsertArztbrief and UpdateArztbrief write them with Store.
                        var props = new SlProperties();
                        props.Load(reader.GetFpString("ab_props"));
                        result.Add(new Arztbrief
                        {
                            Id = Guid.TryParse(reader.GetFpString("ab___id"), out var id) ? id : Guid.Empty,
                            PatNr = reader.GetFpString("ab__pat"),
                            Datei = reader.GetFpString("ab_datei"),
                            Datum = reader.GetFpDate("ab__dat"),
                            Typ = reader.GetFpString("ab__typ"),
                            SenderLanr = reader.GetFpString("ab_slanr"),
                            EmpfaengerLanr = reader.GetFpString("ab_elanr"),
                            Email = reader.GetFpString("ab_email"),
                            Text = reader.GetFpString("ab__text"),
                            Profil = reader.GetFpString("ab_profil"),
                            ArztNr = reader.GetFpString("ab_arztnr"),
                            Props = props
                        });
                    }
                }
            }

            return result;
        }

        public void InsertArztbrief(Arztbrief arztbrief)
        {
            using (var con = GetDataConnection())
            {
                CreateArztbriefTabelle(con);
                // A null Props is stored as an empty memo.
                con.ExecuteNonQueryWithParameters($"INSERT INTO arztbrief ({ARZTBRIEF_SPALTEN}) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                    arztbrief.Id.ToString(), arztbrief.PatNr ?? "", arztbrief.Datei ?? "", arztbrief.Datum, arztbrief.Typ ?? "", arztbrief.SenderLanr ?? "",
                    arztbrief.EmpfaengerLanr ?? "", arztbrief.Email ?? "", arztbrief.Text ?? "", arztbrief.Profil ?? "", arztbrief.ArztNr ?? "", arztbrief.Props?.Store() ?? "");
            }
        }

        public void UpdateArztbrief(Arztbrief arztbrief)
        {
            using (var con = GetDataConnection())
            {
                // Matched by id only and without creating the table, so the table must already
                // exist; an id that is not present updates nothing and inserts nothing.
                con.ExecuteNonQueryWithParameters("UPDATE arztbrief SET ab__pat = ?, ab_datei = ?, ab__dat = ?, ab__typ = ?, ab_slanr = ?, ab_elanr = ?, ab_email = ?, ab__text = ?, ab_profil = ?, ab_arztnr = ?, ab_props = ? WHERE ab___id = ?",
                    arztbrief.PatNr ?? "", arztbrief.Datei ?? "", arztbrief.Datum, arztbrief.Typ ?? "", arztbrief.SenderLanr ?? "", arztbrief.EmpfaengerLanr ?? "",
                    arztbrief.Email ?? "", arztbrief.Text ?? "", arztbrief.Profil ?? "", arztbrief.ArztNr ?? "", arztbrief.Props?.Store() ?? "", arztbrief.Id.ToString());
            }
        }

        #endregion

        #region Nachrichten

        public List<Message> SelectMessages(string account)
        {
            var result = new List<Message>();
            // Creates the folder and the table if they are missing, so an unknown account gives an
            // empty list.
            using (var con = GetAccountConnection(account))
            using (var reader = con.ExecuteQuery($"SELECT {MESSAGE_SPALTEN} FROM messages"))
            {
                while (reader.Read())
                {
                    // Read once so it can be checked; a date in or before 1900 counts as not read
                    // and becomes null.
                    var gelesenZeitpunkt = reader.GetFpDate("msg_gzpt");
                    result.Add(new Message
                    {
                        Id = Guid.TryParse(reader.GetFpString("msg___id"), out var id) ? id : Guid.Empty,
                        Account = reader.GetFpString("msg__acc"),
                        Betreff = reader.GetFpString("msg_betr"),
                        Datum = reader.GetFpDate("msg__dat"),
                        Sender = reader.GetFpString("msg_send"),
                        SenderLang = reader.GetFpString("msg_sndl"),
                        EmpfaengerLang = reader.GetFpString("msg_empf"),
                        CarbonCopy = reader.GetFpString("msg___cc"),
                        MessageId = reader.GetFpString("msg_mid"),
                        Verschluesselt = reader.GetSafeValue<bool>("msg_vers"),
                        Typ = KomUtils.GetMessageTypeFromDbKuerzel(reader.GetFpString("msg__typ")),
                        Gelesen = reader.GetSafeValue<bool>("msg_gel"),
                        GelesenProfil = reader.GetFpString("msg_gprf"),
                        GelesenZeitpunkt = gelesenZeitpunkt.Year > 1900 ? gelesenZeitpunkt : (DateTime?)null,
                        QuittungErhalten = reader.GetSafeValue<bool>("msg_qerh"),
                        QuittungAngefordert = reader.GetSafeValue<bool>("msg_qanf"),
                        QuittungVersendet = reader.GetSafeValue<bool>("msg_qver"),
                        QuittungId = reader.GetFpString("msg__qid"),
                        Folder = reader.GetFpString("msg_fold"),
                        Zugeordnet = reader.GetSafeValue<bool>("msg_zuor"),
                        PatNr = reader.GetFpString("msg__pat"),
                        PatientenInfo = reader.GetFpString("msg_pinf"),
                        HatAnhaenge = reader.GetSafeValue<bool>("msg_anh"),
                        Verarbeitet = reader.GetSafeValue<bool>("msg_verb")
                    });
                }
            }

            return result;
        }

        public void InsertMessages(string account, params Message[] messages)
        {
            using (var con = GetAccountConnection(account))
            {
                // Each message is its own INSERT; if one fails, the messages before it stay
                // written.
                foreach (var m in messages)
                {
                    // msg__acc stores the account argument, not m.Account.
                    con.ExecuteNonQueryWithParameters($"INSERT INTO messages ({MESSAGE_SPALTEN}) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)",
                        m.Id.ToString(), account, m.Betreff ?? "", m.Datum, m.Sender ?? "", m.SenderLang ?? "", m.EmpfaengerLang ?? "", m.CarbonCopy ?? "", m.MessageId ?? "",
                        m.Verschluesselt, KomUtils.GetMessageTypeDbKuerzel(m.Typ), m.Gelesen, m.GelesenProfil ?? "", (object)m.GelesenZeitpunkt ?? DBNull.Value, m.QuittungErhalten,
                        m.QuittungAngefordert, m.QuittungVersendet, m.QuittungId ?? "", m.Folder ?? "", m.Zugeordnet, m.PatNr ?? "", m.PatientenInfo ?? "", m.HatAnhaenge, m.Verarbeitet);
                }
            }
        }

        public void UpdateMessages(string account, params Message[] messages)
        {
            // Opens the account folder as it is; unlike SelectMessages, this creates neither the
            // folder nor the table.
            using (var con = Oeffne(_kontext.GetConnectAccountPath(account)))
            {
                foreach (var m in messages)
                {
                    // Only the status fields change; subject, date, senders and the other header
                    // fields keep their inserted values. A null read time is written as NULL.
                    con.ExecuteNonQueryWithParameters("UPDATE messages SET msg__typ = ?, msg_gel = ?, msg_gprf = ?, msg_gzpt = ?, msg_qerh = ?, msg_qanf = ?, msg_qver = ?, msg__qid = ?, msg_fold = ?, msg_zuor = ?, msg__pat = ?, msg_pinf = ?, msg_verb = ? WHERE msg___id = ?",
                        KomUtils.GetMessageTypeDbKuerzel(m.Typ), m.Gelesen, m.GelesenProfil ?? "", (object)m.GelesenZeitpunkt ?? DBNull.Value, m.QuittungErhalten, m.QuittungAngefordert,
                        m.QuittungVersendet, m.QuittungId ?? "", m.Folder ?? "", m.Zugeordnet, m.PatNr ?? "", m.PatientenInfo ?? "", m.Verarbeitet, m.Id.ToString());
                }
            }
        }

        public void DeleteMessages(string account, params Message[] messages)
        {
            using (var con = Oeffne(_kontext.GetConnectAccountPath(account)))
            {
                foreach (var m in messages)
                {
                    // Messages are matched by Id only, and an id that is not in the table deletes
                    // nothing.
                    con.ExecuteNonQueryWithParameters("DELETE FROM messages WHERE msg___id = ?", m.Id.ToString());
                }
            }
        }

        #endregion
    }
}
