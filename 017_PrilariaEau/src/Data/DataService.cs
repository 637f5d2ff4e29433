using Prilaria.Common.Database;
using Prilaria.Connect.Common.Helper;
using Prilaria.Eau.Dto;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;

namespace Prilaria.Eau.Data
{
    public class DataService
    {
        Kontext _elKontext;
        ILogger _logger;

        // <summary>
        // Returns an instance of the Data Service, setting up or assigning the system kontext which holds
        // context information such as paths, version information and uses the provided ILogger for internal
        // logging function.
        // </summary>
        public DataService(Kontext kontext, ILogger logger = null)
        {
            // Every connection path below is built from this context, so ElPfad, the suffix and
            // Station must already be set before any data method is called.
            _elKontext = kontext;

            if (logger == null)
            {
                _logger = Logger.Instance;
            }
            else
            {
                _logger = logger;
            }
        }

        /// <summary>
        /// Return an OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <param name="directory"></param>
        /// <returns>An OLEDB-Connection</returns>
        public static OleDbConnection GetConnection(string directory)
        {
            // Callers own the returned connection and must dispose it; it is not yet open.
            return new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + directory + ";Collating Sequence=GENERAL;");
        }

        /// <summary>
        /// Return an Data-OLEDB-Connection to the desired database access point including KVC database.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetDataConnection()
        {
            return GetConnection(_elKontext.ElPfad + "\\Data" + _elKontext.GetSuffix() );
        }

        /// <summary>
        /// Return an Sys-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetSysConnection()
        {
            return GetConnection(_elKontext.ElPfad + "\\Sys" );
        }

        /// <summary>
        /// Return an Common-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetCommonConnection()
        {
            return GetConnection(_elKontext.ElPfad + "\\Common");
        }

        /// <summary>
        /// Return an Connect-OLEDB-Connection to the given directory.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <param name="path"></param>
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetCustomConnection(string path)
        {
            // The path is appended to ElPfad as given, so it must start with a separator.
            return GetConnection( _elKontext.ElPfad + path);
        }

        /// <summary>
        /// Return an NST-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetNstDataConnection()
        {
            return GetConnection( _elKontext.ElPfad + "\\NST" + _elKontext.GetSuffix());
        }

        /// <summary>
        /// Return an NST-OLEDB-Connection to the connect location.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetLocalConnection()
        {
            return GetConnection(_elKontext.ElLocalDir);
        }

        /// <summary>
        /// Return an KVC-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetKVConnectConnection()
        {
            return GetConnection(_elKontext.ElPfad + "\\Kvc" );
        }

        /// <summary>
        /// Return an KVC-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetKVConnectDataConnection()
        {
            return GetConnection(_elKontext.ElPfad + "\\Kvc\\Data" + _elKontext.GetSuffix());
        }

        /// <summary>
        /// Return an eAU-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetEauConnection()
        {
            // eau_send and eau both live in this eForm directory for the current suffix.
            return GetConnection( _elKontext.ElPfad + "\\eForm" + _elKontext.GetSuffix() + "\\eAU");
        }

        /// <summary>
        /// Return an Connect-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetConnectConnection()
        {
            return GetConnection( _elKontext.ElPfad + "\\Connect");
        }

        /// <summary>
        /// Returns an Connect-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <param name="account"></param>
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetConnectAccountConnection(string account)
        {
            return GetConnection(_elKontext.GetConnectAccountPath(account));
        }

        /// <summary>
        /// Returns an TI-OLEDB-Connection to the desired database access point.
        /// </summary>
        /// The database connection must be closed/disposed when the data has been read.
        /// <returns>An OLEDB-Connection</returns>
        OleDbConnection GetTIConnection()
        {
            return GetConnection(_elKontext.ElPfad + "\\TI");
        }

        // <summary>
        // Returns the path to a local workstation copy of established databases or sets the path to a default path if a prior copy was not established.
        // </summary>
        public string GetLocalDirectory()
        {
            // This default is returned when no row enables a local copy or when the lookup fails.
            string elDir = "c:\\ELWinLoc";
            try
            {
                using (OleDbConnection con = GetSysConnection())
                {
                    const string query = "SELECT iw_comp, iw_mand, iw__loc, iw_sloc FROM el_iw WHERE iw_comp = ?";
                    OleDbCommand cmd = new OleDbCommand(query, con);
                    cmd.Parameters.AddWithValue("pcname", _elKontext.Station);
                    con.Open();

                    OleDbDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        // Only a row with iw_sloc set replaces the default path; with several rows
                        // for the station, the last such row wins.
                        if (reader.GetSafeValue<bool>("iw_sloc"))
                        {
                            elDir = reader.GetFpString("iw__loc");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Ermittlung von ELWinLoc");
            }

            return elDir;
        }

        /// <summary>
        /// Gets a list of IKs from a source IK depending on the KoopKasse if configured.
        /// </summary>
        /// <param name="ik"></param>
        /// <returns></returns>
        public List<string> GetIks(string ik)
        {
            List<string> resultList = new List<string>();
            // The lookup reads the newest KVDT quarter directory that holds a KV folder.
            var kvdtPath = GetKvdtPath();

            try
            {
                using (OleDbConnection conKVDT = GetConnection(kvdtPath))
                {
                    conKVDT.Open();
                    // Two steps: the first query finds the KKnr for the given IK, the second
                    // returns every IK sharing that KKnr, so the source IK itself is included in
                    // the result.
                    IDataReader readerKVDT = DbUtils.ExecuteQueryWithParameters(conKVDT, "SELECT ki_kknr FROM el_ki WHERE ki_iegk = ? ", ik);

                    //get KKnr
                    string kknr = null;
                    if (readerKVDT.Read())
                    {
                        kknr = readerKVDT.GetFpString("ki_kknr");
                    }
                    else
                    {
                        // An unknown IK gives an empty list rather than null.
                        return resultList;
                    }

                    readerKVDT = DbUtils.ExecuteQueryWithParameters(conKVDT, "SELECT ki_iegk FROM el_ki WHERE ki_kknr = ? ", kknr);

                    while (readerKVDT.Read())
                    {
                        resultList.Add(readerKVDT.GetFpString("ki_iegk"));
                    }
                }

            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Ermittlung der IK-Liste");
            }

            return resultList;
        }

        private string GetKvdtPath()
        {
            var kvdtRoot = Path.Combine(_elKontext.ElPfad, "KVDT");
            var fallback = Path.Combine(kvdtRoot, "2023_4", "KV");
            try
            {
                if (!Directory.Exists(kvdtRoot))
                {
                    return fallback;
                }
                var quarters = Directory.GetDirectories(kvdtRoot, "????_?");
                Array.Sort(quarters, StringComparer.OrdinalIgnoreCase);
                for (int i = quarters.Length - 1; i >= 0; i--)
                {
                    var kvPath = Path.Combine(quarters[i], "KV");
                    if (Directory.Exists(kvPath))
                    {
                        return kvPath;
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Ermittlung des KVDT-Verzeichnisses");
            }
            return fallback;
        }

        #region Operations on eAU data in EauSend.dbf
        // These operations with record values in the main table eau_send include information
        // used mainly in application development and during operations of the eAU client
        // in the e-l daemon/Server.

        #region Operations used by client application and server.

        /// <summary>
        /// Selects all eAU entries from eau_send
        /// </summary>
        /// <returns></returns>
        public List<EauSendDto> GetEaus()
        {
            List<EauSendDto> eaus = new List<EauSendDto>();

            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    var cmd = new OleDbCommand($"SELECT * FROM eau_send", con);
                    var reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        EauSendDto eau = new EauSendDto();
                        eau.Arzt = reader.GetFpString("eau_arzt");
                        eau.Back = reader.GetFpString("eau_back");
                        eau.Computer = reader.GetFpString("eau_comp");
                        eau.Datum = reader.GetFpDate("eau__dat");

                        // A value in eau_guid that does not parse leaves Id at its default rather
                        // than skipping the row.
                        if (Guid.TryParse(reader.GetFpString("eau_guid"), out Guid id))
                        {
                            eau.Id = id;
                        }
                        eau.Inhalt = reader.GetFpString("eau__inh");
                        eau.Kopf = reader.GetFpString("eau_kopf");
                        eau.More = reader.GetFpString("eau_more");
                        eau.PatNr = reader.GetFpString("eau__pat");
                        eau.Scheinnummer = reader.GetFpString("eau_snum");
                        eau.Storniert = reader.GetSafeValue<bool>("eau_ston");

                        eaus.Add(eau);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf aller eAU-Daten");
            }

            return eaus;
        }

        /// <summary>
        /// Selects eAU entries by id from eau_send
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public IList<EauSendDto> SelectEaus(IEnumerable<string> ids)
        {
            var eaus = new List<EauSendDto>();

            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    // The command is prepared once with one parameter and refilled for each id;
                    // each reader is closed before the next id, because only one open reader is
                    // allowed per command.
                    var cmd = DbUtils.PrepareCommand(con, "SELECT * FROM eau_send WHERE eau_guid = ?", 1);

                    // An id with no matching row adds nothing, and an id matching several rows
                    // adds all of them.
                    foreach (string id in ids)
                    {
                        DbUtils.FillCommandParameters(cmd, id);
                        var reader = cmd.ExecuteReader();
                        while (reader.Read())
                        {
                            EauSendDto eau = new EauSendDto();
                            eau.Arzt = reader.GetFpString("eau_arzt");
                            eau.Back = reader.GetFpString("eau_back");
                            eau.Computer = reader.GetFpString("eau_comp");
                            eau.Datum = reader.GetFpDate("eau__dat");

                            if (Guid.TryParse(reader.GetFpString("eau_guid"), out Guid guid))
                            {
                                eau.Id = guid;
                            }

                            eau.Inhalt = reader.GetFpString("eau__inh");
                            eau.Kopf = reader.GetFpString("eau_kopf");
                            eau.More = reader.GetFpString("eau_more");
                            eau.PatNr = reader.GetFpString("eau__pat");
                            eau.Scheinnummer = reader.GetFpString("eau_snum");
                            eau.Storniert = reader.GetSafeValue<bool>("eau_ston");
                            eaus.Add(eau);
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf der eAU-Daten");
            }

            return eaus;
        }

        /// <summary>
        /// Updates the return value of the client for an eau in eau_send
        /// </summary>
        /// <param name="id">Id of the eau in eau_send</param>
        /// <param name="back">Return value to set</param>
        /// <returns></returns>
        public int UpdateEauBack(string id, string back)
        {
            // Returns the number of rows updated, or 0 when the id does not match or the update
            // fails.
            int retVal = 0;

            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    // Parameter order must follow the placeholders: the return value first, then
                    // the id.
                    retVal = DbUtils.ExecuteNonQueryWithParameters(con, "UPDATE eau_send SET eau_back = ? WHERE eau_guid = ?", back, id);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Update der Rückgabewerte in eau_send");
            }

            return retVal;
        }
        #endregion

        public Konnektordaten SelectKonnektor()
        {
            var result = new Konnektordaten();
            try
            {
                using (OleDbConnection con = GetTIConnection())
                {
                    con.Open();
                    var cmd = new OleDbCommand(@"SELECT * FROM ti_mandant WHERE mandant_el = ?", con);
                    cmd.Parameters.AddWithValue("mandant", _elKontext.Mandant);
                    // A konId of 0 remains when the mandant has no row, and the following queries
                    // then run with 0.
                    int konId = 0;

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            konId = reader.GetSafeValue<int>("konid");
                            result.Mandant = reader.GetFpString("id");
                        }
                    }

                    cmd = new OleDbCommand(@"SELECT * FROM ti_konnektor WHERE id = ?", con);
                    cmd.Parameters.AddWithValue("konid", konId);

                    using (var reader = cmd.ExecuteReader())
                    {
                        if (reader.Read())
                        {
                            result.Hostname = reader.GetFpString("hostname");
                            result.Clientid = reader.GetFpString("clientid");
                        }
                    }

                    // The certificate is chosen per connector and per station, so two stations on
                    // the same connector can use different certificates.
                    cmd = new OleDbCommand(@"SELECT * FROM ti_cetp WHERE konid = ? AND platz = ?", con);
                    cmd.Parameters.AddWithValue("konid", konId);
                    cmd.Parameters.AddWithValue("platz", _elKontext.Station);

                    using (var reader = cmd.ExecuteReader())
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
                _logger.Error(ex, "Fehler bei Abruf der Konnektorkonfiguration");
            }

            return result;
        }

        /// <summary>
        /// Creates the table eau in eAU-path
        /// </summary>
        public void CreateEauTable()
        {
            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    OleDbCommand cmd = new OleDbCommand()
                    {
                        Connection = con,

                    };
                    // The script runs through the VFP ExecScript stored procedure so that SET NULL
                    // OFF, CREATE TABLE and the INDEX commands execute as one batch on this
                    // connection; the semicolon at the end of the CREATE TABLE line is the FoxPro
                    // line continuation joining the column list to it. The DELETED() tag lets
                    // queries that filter out deleted rows use an index.
                    string script = "SET NULL OFF\r\n                                        CREATE TABLE eau FREE ;\r\n                                        (eau___id C(36), eau_auid C(36), eau__pat C(6), eau_stor L, eau_sent T, eau__dsn T, eau_dsne L, eau_error L, eau_code C(3), eau_msgid C(120), eau_errmsg M, eau_info M, eau_update T)\r\n                                        INDEX ON eau___id TAG EAU___ID\r\n                                        INDEX ON eau_auid TAG EAU_AUID\r\n                                        INDEX ON DELETED() TAG DEL";
                    cmd.CommandType = CommandType.StoredProcedure;
                    cmd.CommandText = "ExecScript";
                    cmd.Parameters.Add("myScript", OleDbType.Char).Value = script;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }
        }

        private EauDto MapEauDto(IDataReader reader)
        {
            EauDto eau = new EauDto();
            eau.Id = reader.GetFpString("eau___id");
            eau.AuId = reader.GetFpString("eau_auid");
            eau.PatNr = reader.GetFpString("eau__pat");
            eau.IstStornoNachricht = reader.GetSafeValue<bool>("eau_stor");

            // An empty FoxPro date comes back as TimeHelper.EMPTYDATE; SendeZeitpunkt and
            // DsnErhalten are only set for real dates, so an empty date is not read as an actual
            // send or receipt time.
            DateTime sendDateHelper = reader.GetFpDate("eau_sent");
            if (sendDateHelper != TimeHelper.EMPTYDATE)
            {
                eau.SendeZeitpunkt = sendDateHelper;
            }
            DateTime dsnDate = reader.GetFpDate("eau__dsn");
            if (dsnDate != TimeHelper.EMPTYDATE)
            {
                eau.DsnErhalten = dsnDate;
            }
            eau.DsnErfolgreich = reader.GetSafeValue<bool>("eau_dsne");
            eau.HatFehler = reader.GetSafeValue<bool>("eau_error");
            eau.FehlerCode = reader.GetFpString("eau_code");
            eau.MessageID = reader.GetFpString("eau_msgid");
            eau.Fehlermeldung = reader.GetFpString("eau_errmsg");

            string infoString = reader.GetFpString("eau_info");
            eau.LetzteAktualisierung = reader.GetSafeValue<DateTime>("eau_update");
            // The keys read here must match those written by InsertEaus and UpdateEauDto.
            var prop = new Properties(infoString);
            string name = prop["Name"];
            string kasse = prop["Krankenkasse"];
            eau.NamePatient = name;
            eau.NameKrankenkasse = kasse;
            eau.MailEmpfaenger = prop["MailEmpfaenger"];
            eau.MailSender = prop["MailSender"];

            return eau;
        }

        public IList<EauDto> SelectEauDtos()
        {
            List<EauDto> eauDtos = new List<EauDto>();
            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    IDataReader reader = DbUtils.ExecuteQuery(con, "SELECT * FROM eau");
                    while (reader.Read())
                    {
                        EauDto eau = MapEauDto(reader);
                        eauDtos.Add(eau);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf der eAU-Daten");
            }

            return eauDtos;
        }

        public EauDto SelectEauDtoById(string id)
        {
            EauDto eau = null;
            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(con, "SELECT * FROM eau WHERE eau___id = ?", id);
                    // If several rows share the id, the last one read is returned; null is
                    // returned when no row matches or the query fails.
                    while (reader.Read())
                    {
                        eau = MapEauDto(reader);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf der eAU-Daten");
            }

            return eau;
        }

        public EauDto SelectEauDtoByMessageId(string messageid)
        {
            EauDto eau = null;
            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(con, "SELECT * FROM eau WHERE eau_msgid = ?", messageid);
                    // If several rows share the message id, the last one read is returned; null
                    // when none matches.
                    while (reader.Read())
                    {
                        eau = MapEauDto(reader);
                    }
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex, "Fehler bei Abruf der eAU-Daten");
            }

            return eau;
        }

        /// <summary>
        /// Inserts a list of EauDto into eau
        /// </summary>
        /// <param name="eaus">A list of EauDto</param>
        /// <returns></returns>
        public int InsertEaus(IEnumerable<EauDto> eaus)
        {
            // The count adds up the affected rows; rows inserted before an exception remain stored
            // while 0 or a partial count is returned.
            int retVal = 0;

            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    // Nulls are switched off before the insert so that unset values are stored as
                    // empty field values, as the table was created with SET NULL OFF.
                    DbUtils.SetNullsOff(con);
                    string queryString = @"INSERT INTO eau (eau___id,eau_auid,eau__pat,eau_stor,eau_sent,eau__dsn,eau_dsne,eau_error,eau_code,eau_msgid,eau_errmsg,eau_info,eau_update) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?)";
                    IDbCommand cmd = DbUtils.PrepareCommand(con, queryString, 13);
                    foreach (var eau in eaus)
                    {
                        // Patient name, insurer name and the mail addresses are not columns of
                        // their own; they are packed into the memo eau_info as a Properties string
                        // and read back by key in MapEauDto.
                        var properties = new Properties()
                        {
                            ["Name"] = eau.NamePatient,
                            ["Krankenkasse"] = eau.NameKrankenkasse,
                            ["MailEmpfaenger"] = eau.MailEmpfaenger,
                            ["MailSender"] = eau.MailSender
                        };
                        string infoString = properties.Store();

                        // Parameters are positional and must follow the column order of the INSERT
                        // exactly; a missing DsnErhalten is written as TimeHelper.EMPTYDATE, and
                        // MapEauDto turns that value back into no receipt date when reading.
                        DbUtils.FillCommandParameters(cmd, eau.Id,
                            eau.AuId,
                            eau.PatNr,
                            eau.IstStornoNachricht,
                            eau.SendeZeitpunkt,
                            eau.DsnErhalten.HasValue ? eau.DsnErhalten.Value : TimeHelper.EMPTYDATE,
                            eau.DsnErfolgreich,
                            eau.HatFehler,
                            eau.FehlerCode,
                            eau.MessageID,
                            eau.Fehlermeldung,
                            infoString,
                            eau.LetzteAktualisierung);

                        // Each row runs as its own command on the same connection, not inside a
                        // transaction.
                        retVal += cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return retVal;
        }

        public int UpdateEauDto(EauDto eau)
        {
            int retVal = 0;
            try
            {
                using (OleDbConnection con = GetEauConnection())
                {
                    con.Open();
                    // With nulls off, empty strings and EMPTYDATE are stored in place of null,
                    // which matches the table created with SET NULL OFF.
                    DbUtils.SetNullsOff(con);
                    string queryString = @"UPDATE eau SET eau___id = ?, eau_auid = ?, eau__pat = ?, eau_stor = ?, eau_sent = ?, eau__dsn = ?, eau_dsne = ?, eau_error = ?, eau_code = ?, eau_msgid = ?, eau_errmsg = ?, eau_info = ?, eau_update = ? WHERE eau___id = ?";
                    IDbCommand cmd = DbUtils.PrepareCommand(con, queryString, 14);
                    var properties = new Properties()
                    {
                            ["Name"] = eau.NamePatient,
                            ["Krankenkasse"] = eau.NameKrankenkasse,
                            ["MailEmpfaenger"] = eau.MailEmpfaenger,
                            ["MailSender"] = eau.MailSender
                    };
                    string infoString = properties.Store();

                    // The fourteenth parameter repeats eau.Id for the WHERE clause, so the row is
                    // found by its stored id and eau___id is rewritten with the same value.
                    DbUtils.FillCommandParameters(cmd, eau.Id,
                            eau.AuId,
                            eau.PatNr,
                            eau.IstStornoNachricht,
                            eau.SendeZeitpunkt,
                            eau.DsnErhalten.HasValue ? eau.DsnErhalten.Value : TimeHelper.EMPTYDATE,
                            eau.DsnErfolgreich,
                            eau.HatFehler,
                            eau.FehlerCode,
                            eau.MessageID,
                            eau.Fehlermeldung,
                            infoString,
                            eau.LetzteAktualisierung,
                            eau.Id);

                    retVal += cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex);
            }

            return retVal;
        }
        #endregion

        #region Operations for Hpm-Address
        public string GetHpmServer()
        {
            // This default is returned when the station has no row in el_iw or the lookup fails;
            // with several rows, the last one read wins.
            var result = "localhost:22220";

            // get hpm-ip and port
            try
            {
                using (OleDbConnection con = GetSysConnection())
                {
                    const string query = "SELECT iw_comp, iw_mand, iw_icwh, iw_icwp FROM el_iw WHERE iw_comp = ?";
                    OleDbCommand cmd = new OleDbCommand(query, con);
                    cmd.Parameters.AddWithValue("pcname", _elKontext.Station);
                    con.Open();

                    OleDbDataReader reader = cmd.ExecuteReader();
                    while (reader.Read())
                    {
                        string hpmHost = reader.GetFpString("iw_icwh");
                        string hpmPort = reader.GetFpString("iw_icwp");
                        // Host and port are joined as read, so empty fields give a value such as
                        // ":".
                        result = $"{hpmHost}:{hpmPort}";
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.Error(ex);
            }

            return result;
        }
        #endregion
    }
}
