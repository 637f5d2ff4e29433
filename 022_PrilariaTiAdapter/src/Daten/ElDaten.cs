/*
 * Reads and writes the TI configuration of one installation in VFP tables. Each call opens its own
 * VFP OLE DB connection to a folder under ElPfad, chosen by GibElVerzeichniss from a folder name
 * and the constructor's Mandant. Most methods follow one pattern: open, run positional-parameter
 * SQL through DbUtils, map rows onto model objects, close the reader, and wrap any exception in
 * TiAdapterException. Writes are upserts: a Count query on the key decides between INSERT and
 * UPDATE, and new AUTOINC ids are read back into the passed object with GETAUTOINCVALUE(). No
 * connection or reader outlives a call.
 */
using Prilaria.Common.Database;
using Prilaria.Logger;
using Prilaria.TiAdapter.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;

namespace Prilaria.TiAdapter.Daten {
    /// <summary>
    /// Verwaltung der Elwin Daten
    /// </summary>
    internal class ElDaten {
        #region     Felder und Eigenschaften

        /// <summary>
        /// Folder names, in lower case, that are kept separately per mandant. GibElVerzeichniss
        /// compares the requested folder's lower-cased name against this list. "Ti", "Sys" and
        /// "Connect" are not in it, so those folders are shared by all mandants.
        /// </summary>
        private List<string> _mandantenOrdner;
        /// <summary>
        /// Replacement value written instead of DateTime.MinValue by NetDatumToVfp. It is built
        /// once in the constructor and never changed afterwards.
        /// </summary>
        private DateTime _vfpMinDatum;

        /// <summary>
        /// Serves two purposes: it is the folder suffix in GibElVerzeichniss, and it is the filter
        /// value in GibMandantDaten and GibTiStatus. The value "A" suppresses the suffix.
        /// </summary>
        private string Mandant { get; set; }
        /// <summary>
        /// Root directory under which every table folder is resolved. It is also the base that the
        /// PfadMitElPfad and PfadOhneElPfad calls convert certificate paths against.
        /// </summary>
        private string ElPfad { get; set; }

        /// <summary>
        /// Standardkonstruktor
        /// </summary>
        /// <param name="elwinPfad">Pfad zum Elwin</param>
        /// <param name="mandant">Mandant</param>
        public ElDaten(string elwinPfad, string mandant) {
            // Neither argument is checked. A null mandant differs from "A", so GibElVerzeichniss
            // appends it, and appending null to a string adds nothing.
            Mandant = mandant;
            ElPfad = elwinPfad;
            _vfpMinDatum = new DateTime(100, 1, 1, 0, 0, 1);
            // Entries must stay lower case, because the lookup lower-cases only the requested
            // folder name and not the list entries.
            _mandantenOrdner = new List<string> { "adt", "data", "files", "ldt", "kvcfiles", "nst", "eform" };
        }
        #endregion

        #region     Konnektor Admin
        /// <summary>
        /// Liefert die sichernden Daten zum Konnektor
        /// </summary>
        /// <param name="konnektorId">Konnektor Id</param>
        /// <returns>Zugangsdaten zum Konnektor</returns>
        public List<KonnektorAdmin> GibKonnektorAdmins(int konnektorId) {
            // Stays empty when ti_admin.dbf is absent or no row matches the id. Callers therefore
            // get an empty list, not an exception, on a fresh installation.
            List<KonnektorAdmin> daten = new List<KonnektorAdmin>();
            try {
                // Checks the table file before connecting, so reading never tries to open a
                // missing table. EintragenKonnektorAdmin is the only place that creates this
                // table.
                if (File.Exists(Path.Combine(ElPfad, "TI", "ti_admin.dbf"))) {
                    using (OleDbConnection cnn = GibConnection("Ti")) {
                        cnn.Open();

                        // The OLE DB provider binds "?" placeholders by position. DbUtils receives
                        // the values in that same order.
                        string sql = "SELECT name, pwd FROM ti_admin WHERE id = ?";  // NON-NLS
                        IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, konnektorId);
                        while (reader.Read()) {
                            KonnektorAdmin admin = new KonnektorAdmin();
                            admin.KonnektorId = konnektorId;
                            admin.Kontoname = reader.GetFpString("name");
                            // Stored passwords are decrypted here. EintragenKonnektorAdmin
                            // encrypts them with VerschluesselnPasswort on the way back in.
                            admin.Passwort = Hilfsfunktionen.EntschluesselnPasswort(reader.GetFpString("pwd"));
                            daten.Add(admin);
                        }

                        // The reader is closed explicitly, before the using block disposes the
                        // connection.
                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                // Every failure, including a failed decryption, reaches callers only as
                // TiAdapterException with the table name in the message.
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_admin", ex);   // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Konnektor Admin hinzufügen oder ändern
        /// </summary>
        /// <param name="admin">Kontondaten</param>
        public void EintragenKonnektorAdmin(KonnektorAdmin admin) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql;
                    // Full path of the free table. It is used both for the existence check and as
                    // the table name in CREATE TABLE.
                    string adminTableFile = Path.Combine(ElPfad, "TI", "ti_admin.dbf");     // NON-NLS
                    if (!File.Exists(adminTableFile)) {
                        // Runs only on the first write. It creates a free table with an integer id
                        // and two 64-character text columns directly at the full path.
                        sql = "CREATE TABLE " + adminTableFile + " FREE (id i(4), name c(64), pwd c(64))";      // NON-NLS
                        DbUtils.ExecuteNonQuery(cnn, sql);
                    }

                    // The key is the pair of account name and konnektor id. The id is inserted
                    // into the SQL text as an integer, and the name goes in as a parameter, with
                    // null replaced by "".
                    OleDbCommand test = new OleDbCommand() {
                        Connection = cnn,
                        CommandText = "SELECT Count(id) FROM ti_admin WHERE name = ? AND id = " + admin.KonnektorId.ToString() // NON-NLS
                    };
                    test.Parameters.AddWithValue("name", admin.Kontoname ?? "");

                    // A count of zero means no account with this name exists for the konnektor, so
                    // a new row is inserted. Any other count updates the password of the existing
                    // rows.
                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        // Both statements take their values in the order password, name, id. In
                        // the UPDATE, SET uses the password and WHERE uses name and id, so one
                        // argument list serves both.
                        sql = "INSERT INTO ti_admin(pwd, name, id) VALUES(?, ?, ?)";        // NON-NLS
                    } else {
                        sql = "UPDATE ti_admin SET pwd = ?" + // NON-NLS
                              "WHERE name = ? AND id = ?";        // NON-NLS
                    }

                    // Despite its name, this variable holds the output of VerschluesselnPasswort,
                    // which is the value persisted in column pwd.
                    string entschluesseltPasswort = Hilfsfunktionen.VerschluesselnPasswort(admin.Passwort);
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, entschluesseltPasswort, admin.Kontoname, admin.KonnektorId);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_admin", ex);    // NON-NLS
            }
        }

        /// <summary>
        /// Admin löeschen
        /// </summary>
        /// <param name="admin">Adminkonto</param>
        public void LoeschenKonnektorAdmin(KonnektorAdmin admin) {
            try {
                // If the table file does not exist, nothing is deleted and no error is raised.
                if (File.Exists(Path.Combine(ElPfad, "TI", "ti_admin.dbf"))) {
                    using (OleDbConnection cnn = GibConnection("Ti")) {       // NON-NLS
                        cnn.Open();

                        // Only the row matching both the account name and the konnektor id is
                        // removed. Other accounts of the same konnektor stay.
                        string sql = "DELETE FROM ti_admin WHERE name = ? AND id = ? ";    // NON-NLS
                        DbUtils.ExecuteNonQueryWithParameters(cnn, sql, admin.Kontoname, admin.KonnektorId);
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle ti_admin", ex);   // NON-NLS
            }
        }

        #endregion
        #region     Mandantenverwaltung
        /// <summary>
        /// Liefert die Mandantendaten aus der Datenbank
        /// </summary>
        /// <returns>Mandantendaten</returns>
        public Mandant GibMandantDaten() {
            // Returned unchanged, with default values, when no ti_mandant row matches the
            // constructor's Mandant.
            Mandant daten = new Mandant();
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    // Filters on the Mandant field, not on an argument. Only the first matching
                    // row is used.
                    string sql = "SELECT id, smbc_iccsn, konid, platz, mandant_el FROM ti_mandant WHERE mandant_el = ?";  // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, Mandant);

                    if (reader.Read()) {
                        daten = ErstellenMandant(reader);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_mandant", ex); // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Shared by GibMandantDaten and GibAlleMandantenZumKonnektor. Columns are read by name, so
        /// the differing column order in their SELECTs does not matter.
        /// </summary>
        private Mandant ErstellenMandant(IDataReader reader) {
            Mandant daten = new Mandant();
            daten.TiMandant = reader.GetFpString("id");
            daten.SmcbIccsn = reader.GetFpString("smbc_iccsn");
            daten.KonnektorId = reader.GetSafeValue<int>("konid");
            daten.Stammarbeitsplatz = reader.GetFpString("platz");
            daten.ElMandant = reader.GetFpString("mandant_el");
            return daten;
        }

        /// <summary>
        /// Liefer alle Mandnaten welche in der Datenbank sind
        /// </summary>
        /// <param name="konnektorId">Konnektor Id</param>
        /// <returns>Liste der gelesenen Mandanten</returns>
        public List<Mandant> GibAlleMandantenZumKonnektor(int konnektorId) {
            // Empty when no mandant is attached to the konnektor. Every matching row becomes one
            // entry, in the order the table returns them.
            List<Mandant> mandanten = new List<Mandant>();
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "SELECT id, smbc_iccsn, mandant_el, platz, konid FROM ti_mandant WHERE konid = ?";  // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, konnektorId);

                    while (reader.Read()) {
                        mandanten.Add(ErstellenMandant(reader));
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_mandant", ex); // NON-NLS
            }

            return mandanten;
        }

        /// <summary>
        /// Neuen Mandanten hinzufügen oder ändern
        /// </summary>
        /// <param name="mandant">Mandant</param>
        public void EintragenMandantenDaten(Mandant mandant) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql;
                    // The key is mandant_el alone, so each El mandant has at most one ti_mandant
                    // row. An update can move it to another konnektor or TI mandant id.
                    OleDbCommand test = new OleDbCommand() {
                        Connection = cnn,
                        CommandText = "SELECT Count(id) FROM ti_mandant WHERE mandant_el = ?"   // NON-NLS
                    };
                    // A null ElMandant is counted as "". The later INSERT or UPDATE, however,
                    // receives the property value itself.
                    test.Parameters.AddWithValue("mandant_el", mandant.ElMandant ?? "");

                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        // The argument order smcb_iccsn, konid, platz, id, mandant_el fits the
                        // INSERT columns and also the UPDATE's four SET columns followed by its
                        // WHERE key.
                        sql = "INSERT INTO ti_mandant(smbc_iccsn, konid, platz, id, mandant_el) VALUES(?, ?, ?, ?, ?)";    // NON-NLS
                    } else {
                        sql = "UPDATE ti_mandant SET smbc_iccsn = ?," +   // NON-NLS
                            "konid = ?," +   // NON-NLS
                            "platz = ?, " +   // NON-NLS
                            "id = ?" + // NON-NLS
                            "WHERE mandant_el = ?";   // NON-NLS
                    }

                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, mandant.SmcbIccsn, mandant.KonnektorId, mandant.Stammarbeitsplatz, mandant.TiMandant, mandant.ElMandant);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_mandant", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Löschen eines Mandanten
        /// </summary>
        /// <param name="mandant">Mandant</param>
        public void LoeschenMandantenDaten(Mandant mandant) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    // Prepared before the delete, but executed only when that delete removed
                    // exactly one row.
                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    string sql = "DELETE FROM ti_mandant WHERE id = ? AND mandant_el = ? AND konid = ?";     // NON-NLS
                    // All three values must match, so a mandant entry attached to another
                    // konnektor or TI id is left untouched.
                    int iLoeschen = DbUtils.ExecuteNonQueryWithParameters(cnn, sql, mandant.TiMandant, mandant.ElMandant, mandant.KonnektorId);
                    // Example: El mandants A and B both use TI id M1 on konnektor 3. Deleting A
                    // leaves one M1 row, so the ti_abo rows stay. Deleting B next leaves zero
                    // rows, and the M1 subscriptions on konnektor 3 are removed.
                    if (iLoeschen == 1) {
                        test.CommandText = "SELECT Count(id) FROM ti_mandant WHERE id = ?";     // NON-NLS
                        test.Parameters.AddWithValue("id", mandant.TiMandant ?? "");
                        // The count checks the TI id across all konnektors, while the following
                        // ti_abo delete is limited to this konnektor.
                        if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                            sql = "DELETE FROM ti_abo WHERE mandant = ? AND konid = ?";     // NON-NLS
                            DbUtils.ExecuteNonQueryWithParameters(cnn, sql, mandant.TiMandant, mandant.KonnektorId);
                        }
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle ti_mandant oder ti_abo", ex);     // NON-NLS
            }
        }

        #endregion
        #region     Konnektorneinstellungen
        /// <summary>
        /// Liefert die Id'en aller konfigurierten Konnektoren aus den TI-Daten des EL
        /// </summary>
        /// <returns>Liste mit Konnektor Ids</returns>
        internal List<int> GibAlleKonektorIds() {
            // Filled with the id of every ti_konnektor row, with no filter. It is empty if the
            // table has no rows.
            List<int> ids = new List<int>();
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "SELECT id FROM ti_konnektor";     // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQuery(cnn, sql);
                    while (reader.Read()) {
                        ids.Add(reader.GetSafeValue<int>("id"));    // NON-NLS
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_konnektor", ex); // NON-NLS
            }

            return ids;
        }

        /// <summary>
        /// Holen der Konnektoren
        /// </summary>
        public Konnektor GibKonnektorDaten(int konnektorId) {
            // If no row has this id, the returned object keeps its defaults, including
            // KonnektorId. The CETP query below still runs.
            Konnektor daten = new Konnektor();

            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "SELECT hostname, clientid, authkon, sdsport, tlsport, authsds, cert, pversion, komfort, name, vendorid, version, onlinechk, aktiv, sis, logzeit, ergzeit, pfox, fwversion, updatetest, zerttest FROM ti_konnektor WHERE id = ?";    // NON-NLS

                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, konnektorId);
                    if (reader.Read()) {
                        daten.KonnektorId = konnektorId;
                        daten.Url = reader.GetFpString("hostname");
                        daten.ClientId = reader.GetFpString("clientid");
                        // The connection type is stored as an integer. EintragenKonnektordDaten
                        // writes it back by casting the enum to int.
                        daten.ServicesVerbindung = Hilfsfunktionen.IntToVerbindungstyp(reader.GetSafeValue<int>("authkon"));
                        daten.ServiceDienstPort = reader.GetSafeValue<int>("sdsport");
                        daten.TlsPort = reader.GetSafeValue<int>("tlsport");
                        daten.ServiceDienstVerbindung = Hilfsfunktionen.IntToVerbindungstyp(reader.GetSafeValue<int>("authsds"));
                        daten.ServerZertifikatPfad = reader.GetFpString("cert");
                        // Version columns hold text. They are parsed by GibVersion here and
                        // written back with ToString.
                        daten.ProduktTypVersion = Hilfsfunktionen.GibVersion(reader.GetFpString("pversion"));
                        daten.BenutzenKomfortSignatur = reader.GetSafeValue<bool>("komfort");
                        daten.Name = reader.GetFpString("name");
                        daten.HerstellerId = reader.GetFpString("vendorid");
                        daten.HardwareVersion = Hilfsfunktionen.GibVersion(reader.GetFpString("version"));

                        // Comparison is case-insensitive through ToUpper. An empty value or any
                        // text other than the four known words leaves VsdmOnlineCheck at its
                        // default. This mirrors the enum-to-text switch in
                        // EintragenKonnektordDaten.
                        string vsdOnlineCheck = reader.GetFpString("onlinechk");
                        if (!String.IsNullOrEmpty(vsdOnlineCheck)) {
                            switch (vsdOnlineCheck.ToUpper()) {
                                case "ALWAYS":
                                    daten.VsdmOnlineCheck = VsdmOnlineCheckTyp.Immer;
                                    break;
                                case "NEVER":
                                    daten.VsdmOnlineCheck = VsdmOnlineCheckTyp.Niemals;
                                    break;
                                case "FIRST":
                                    daten.VsdmOnlineCheck = VsdmOnlineCheckTyp.Quartal;
                                    break;
                                case "USER":
                                    daten.VsdmOnlineCheck = VsdmOnlineCheckTyp.Nutzer;
                                    break;
                            }
                        }
                        daten.IstAktiv = reader.GetSafeValue<bool>("aktiv");
                        daten.BenutztSis = reader.GetSafeValue<bool>("sis");
                        // The int-to-uint cast is unchecked. A stored -1, for example, becomes
                        // 4294967295.
                        daten.ZeitraumFehlerLogging = (uint)reader.GetSafeValue<int>("logzeit");
                        daten.ZeitraumEreignisLogging = (uint)reader.GetSafeValue<int>("ergzeit");
                        daten.UeberpruefenKonnektorVerbindung = reader.GetSafeValue<bool>("pfox");
                        daten.FirmwareVersion = Hilfsfunktionen.GibVersion(reader.GetFpString("fwversion"));
                        daten.IstUpdateTest = reader.GetSafeValue<bool>("updatetest");
                        daten.IstZertfikatTest = reader.GetSafeValue<bool>("zerttest");
                    }

                    reader.Close();

                    // Runs whether or not a konnektor row was found, turning the stored path into
                    // one based on ElPfad.
                    daten.ServerZertifikatPfad = Hilfsfunktionen.PfadMitElPfad(daten.ServerZertifikatPfad, ElPfad);

                    // Reads every workplace configuration of the konnektor. Each row adds one
                    // entry to CetpDaten.
                    sql = "SELECT pwd, cert, konid, port, auth, platz, ip4 FROM ti_cetp WHERE konid = ?";    // NON-NLS
                    reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, konnektorId);
                    while (reader.Read()) {
                        CetpKonfiguration cetp = new CetpKonfiguration();
                        cetp.ZertifikatPfad = reader.GetFpString("cert");
                        cetp.ZertifikatPasswort = reader.GetFpString("pwd");
                        cetp.Port = reader.GetSafeValue<int>("port");
                        cetp.Verbindung = Hilfsfunktionen.IntToVerbindungstyp(reader.GetSafeValue<int>("auth"));
                        cetp.Arbeitsplatz = reader.GetFpString("platz");
                        cetp.ArbeitsplatzIpv4 = reader.GetFpString("ip4");

                        // The path and password are converted after all columns have been read,
                        // the same way as the server certificate path and the admin passwords.
                        cetp.ZertifikatPfad = Hilfsfunktionen.PfadMitElPfad(cetp.ZertifikatPfad, ElPfad);
                        cetp.ZertifikatPasswort = Hilfsfunktionen.EntschluesselnPasswort(cetp.ZertifikatPasswort);

                        daten.CetpDaten.Add(cetp);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabellen ti_konnektor oder ti_cetp", ex);   // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Eintragen der Konnektordaten
        /// </summary>
        /// <param name="daten">Die eigentlichen Daten</param>
        public void EintragenKonnektordDaten(Konnektor daten) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    // Called right after Open and before any write. The same call precedes writes
                    // in EintragenEreignisse, EintragenKimPlatz, EintragenKimDienst,
                    // EintragenClientModul and EinfuegenMailKonto.
                    DbUtils.SetNullsOff(cnn);

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    string sql = "";
                    string onlineCheck = "";
                    bool insert = false;

                    // Converts the enum into the stored text. Any value without a case is written
                    // as "", which GibKonnektorDaten then reads back as the default.
                    switch (daten.VsdmOnlineCheck) {
                        case VsdmOnlineCheckTyp.Immer:
                            onlineCheck = "ALWAYS";
                            break;
                        case VsdmOnlineCheckTyp.Niemals:
                            onlineCheck = "NEVER";
                            break;
                        case VsdmOnlineCheckTyp.Quartal:
                            onlineCheck = "FIRST";
                            break;
                        case VsdmOnlineCheckTyp.Nutzer:
                            onlineCheck = "USER";
                            break;
                    }

                    // A KonnektorId of 0 marks a new konnektor. Any other id leads to an UPDATE of
                    // that row, even if no such row exists.
                    if (daten.KonnektorId == 0) {
                        insert = true;
                        sql = "INSERT INTO ti_konnektor(" +         // NON-NLS
                            "hostname, " +     // NON-NLS
                            "clientid, " +     // NON-NLS
                            "authkon, " +     // NON-NLS
                            "sdsport, " +     // NON-NLS
                            "tlsport, " +     // NON-NLS
                            "authsds, " +     // NON-NLS
                            "cert, " +     // NON-NLS
                            "pversion, " +     // NON-NLS
                            "komfort, " +     // NON-NLS
                            "name, " +     // NON-NLS
                            "vendorid, " +     // NON-NLS
                            "version, " +     // NON-NLS
                            "onlinechk, " +     // NON-NLS
                            "aktiv, " +     // NON-NLS
                            "sis, " +     // NON-NLS
                            "logzeit, " +     // NON-NLS
                            "ergzeit, " +     // NON-NLS
                            "pfox, " +     // NON-NLS
                            "fwversion, " +     // NON-NLS
                            "updatetest, " +     // NON-NLS
                            "zerttest " +      // NON-NLS
                            ") VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";          // NON-NLS
                    } else {
                        sql = "UPDATE ti_konnektor SET " +         // NON-NLS
                            "hostname = ?, " +     // NON-NLS
                            "clientid = ?," +     // NON-NLS
                            "authkon = ?, " +     // NON-NLS
                            "sdsport = ?, " +     // NON-NLS
                            "tlsport = ?, " +     // NON-NLS
                            "authsds = ?, " +     // NON-NLS
                            "cert = ?, " +     // NON-NLS
                            "pversion = ?," +     // NON-NLS
                            "komfort = ?," +     // NON-NLS
                            "name = ?, " +     // NON-NLS
                            "vendorid = ?, " +     // NON-NLS
                            "version = ?, " +     // NON-NLS
                            "onlinechk = ?, " +     // NON-NLS
                            "aktiv = ?, " +     // NON-NLS
                            "sis = ?, " +     // NON-NLS
                            "logzeit = ?, " +     // NON-NLS
                            "ergzeit = ?, " +     // NON-NLS
                            "pfox = ?, " +     // NON-NLS
                            "fwversion = ?, " +     // NON-NLS
                            "updatetest = ?, " +     // NON-NLS
                            "zerttest = ?" + // NON-NLS
                            "WHERE id = " + daten.KonnektorId.ToString();      // NON-NLS
                    }
                    // One argument list serves both statements. Its 21 values follow exactly the
                    // column order of the INSERT and of the UPDATE SET list. If any version
                    // property is null, ToString throws before anything is written, and the
                    // exception is wrapped.
                    int aenderung = DbUtils.ExecuteNonQueryWithParameters(cnn, sql, daten.Url, daten.ClientId, (int)daten.ServicesVerbindung, daten.ServiceDienstPort, daten.TlsPort,
                            (int)daten.ServiceDienstVerbindung, Hilfsfunktionen.PfadOhneElPfad(daten.ServerZertifikatPfad, ElPfad),
                            daten.ProduktTypVersion.ToString(), daten.BenutzenKomfortSignatur, daten.Name, daten.HerstellerId, daten.HardwareVersion.ToString(),
                            onlineCheck, daten.IstAktiv, daten.BenutztSis, (int)daten.ZeitraumFehlerLogging, (int)daten.ZeitraumEreignisLogging,
                            daten.UeberpruefenKonnektorVerbindung, daten.FirmwareVersion.ToString(), daten.IstUpdateTest, daten.IstZertfikatTest);
                    // The new AUTOINC id is fetched only after an insert that affected one row.
                    // Writing it into daten.KonnektorId attaches the CETP rows below to the new
                    // konnektor and also hands the id back to the caller.
                    if ((aenderung == 1) && insert) {
                        IDataReader reader = DbUtils.ExecuteQuery(cnn, "GETAUTOINCVALUE()");
                        if (reader.Read()) {
                            daten.KonnektorId = reader.GetInt32(0);
                        }
                    }

                    // CETP rows are only inserted or updated here. Existing rows whose workplace
                    // is missing from CetpDaten remain in ti_cetp.
                    foreach (CetpKonfiguration cetp in daten.CetpDaten) {
                        string verschPasswort = Hilfsfunktionen.VerschluesselnPasswort(cetp.ZertifikatPasswort);

                        // One command is reused for every workplace, so Parameters.Clear is
                        // needed. Without it, each pass would add another "?" value. The key is
                        // workplace plus konnektor id.
                        test.CommandText = "SELECT Count(konid) FROM ti_cetp WHERE platz = ? AND konid = " + daten.KonnektorId.ToString();  // NON-NLS
                        test.Parameters.Clear();
                        test.Parameters.AddWithValue("platz", cetp.Arbeitsplatz ?? "");
                        if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                            sql = "INSERT INTO ti_cetp(" +      // NON-NLS
                            "port, " +      // NON-NLS
                            "pwd, " +      // NON-NLS
                            "cert, " +      // NON-NLS
                            "auth, " +      // NON-NLS
                            "ip4, " + // NON-NLS
                            "konid, " +      // NON-NLS
                            "platz" +      // NON-NLS
                            ") VALUES(?, ?, ?, ?, ?, ?, ?)";     // NON-NLS
                        } else {
                            sql = "UPDATE ti_cetp SET " +   // NON-NLS
                            "port = ?," +   // NON-NLS
                            "pwd = ?," +   // NON-NLS
                            "cert = ?," +   // NON-NLS
                            "auth = ?, " +   // NON-NLS
                            "ip4 = ? " + // NON-NLS
                            "WHERE konid = ? AND platz = ?";     // NON-NLS
                        }
                        // The argument order port, pwd, cert, auth, ip4, konid, platz fits both
                        // the INSERT columns and the UPDATE's SET list followed by its WHERE pair.
                        DbUtils.ExecuteNonQueryWithParameters(cnn, sql, cetp.Port, verschPasswort, Hilfsfunktionen.PfadOhneElPfad(cetp.ZertifikatPfad, ElPfad), (int)cetp.Verbindung, cetp.ArbeitsplatzIpv4, daten.KonnektorId, cetp.Arbeitsplatz);
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_uid", ex);    // NON-NLS
            }
        }

        /// <summary>
        /// Löscht den Konnektor
        /// </summary>
        /// <param name="konnektorId">Konnektor Id</param>
        public void LoeschenKonnektornDaten(int konnektorId) {
            // Removes the konnektor and its dependent rows from eight tables through separate
            // statements. A failure part-way leaves the earlier deletes in place.
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    string sql = "DELETE FROM ti_konnektor WHERE id = ?";       // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    sql = "DELETE FROM ti_abo WHERE konid = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    sql = "DELETE FROM ti_cetp WHERE konid = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    sql = "DELETE FROM ti_erglog WHERE konid = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    // This table names its konnektor column "konnektor", not "konid" as the others
                    // do.
                    sql = "DELETE FROM ti_kt WHERE konnektor = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    sql = "DELETE FROM ti_mandant WHERE konid = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    sql = "DELETE FROM ti_mapping WHERE konid = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);

                    sql = "DELETE FROM ti_konservice WHERE konid = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konnektorId);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle ti_konnektor, ti_abo, ti_cetp, ti_erglog, ti_kt, ti_mandant, ti_mapping oder ti_konservice", ex);   // NON-NLS
            }
        }
        #endregion
        #region     HBA

        /// <summary>
        /// Liefert die verhandenen HBA Daten
        /// </summary>
        /// <returns>Liste der HBA-Daten</returns>
        public List<HbaDaten> GibHbaDaten(string mandant) {
            // One entry per doctor of the given mandant. ICCSN fields are filled only where ti_hba
            // has values.
            List<HbaDaten> daten = new List<HbaDaten>();
            try {
                // Doctor master data comes from the shared "Sys" folder. The card numbers come
                // from the TI folder in a second connection.
                using (OleDbConnection cnn = GibConnection("Sys")) {
                    cnn.Open();
                    // Skips rows with an empty LANR and rows whose trimmed LANR equals the second
                    // parameter. Results are sorted by surname.
                    string sql = "SELECT bs_lanr, bs_name, bs_vorn, bs__tit FROM el_ibs WHERE bs_mand = ? AND NOT EMPTY(bs_lanr) AND ALLTRIM(bs_lanr) != ? ORDER BY bs_name";  // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, mandant, "999999901");

                    while (reader.Read()) {
                        HbaDaten hbaDaten = new HbaDaten();
                        hbaDaten.ElMandant = mandant;
                        // The digit-only conversion matters because this value is also the lookup
                        // key for ti_hba below.
                        hbaDaten.Lanr = Hilfsfunktionen.GibNurZahlen(reader.GetFpString("bs_lanr")); // NON-NLS
                        // Example: title "Dr.", first name "Vorname", surname "Nachname" gives
                        // "Dr. Vorname Nachname". With only a surname, the inner Trim and the
                        // final Trim leave just "Nachname".
                        hbaDaten.Name = (reader.GetFpString("bs__tit") + " " + reader.GetFpString("bs_vorn")).Trim() + " " + reader.GetFpString("bs_name");  // NON-NLS
                        hbaDaten.Name = hbaDaten.Name.Trim();
                        daten.Add(hbaDaten);
                    }

                    reader.Close();
                }

                // The TI connection is skipped entirely when no doctor was found.
                if (daten.Count > 0) {
                    // "TI" and "Ti" both miss the mandant folder list, so they resolve to the same
                    // TI folder on the case-insensitive Windows file system.
                    using (OleDbConnection cnn = GibConnection("TI")) {
                        cnn.Open();
                        string sql = "SELECT hba, rhba FROM ti_hba WHERE lanr = ?";  // NON-NLS
                        // Runs one query per doctor. If several ti_hba rows share a LANR, later
                        // non-empty values overwrite earlier ones.
                        foreach (HbaDaten value in daten) {
                            IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, value.Lanr);
                            while (reader.Read()) {
                                string x = reader.GetFpString("hba");   // NON-NLS
                                if (!string.IsNullOrEmpty(x)) {
                                    value.IccsnHba = x;
                                }
                                x = reader.GetFpString("rhba");           // NON-NLS
                                if (!string.IsNullOrEmpty(x)) {
                                    value.IccsnReserveHba = x;
                                }
                            }

                            reader.Close();
                        }
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_hba oder el_ibs", ex);   // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Eintragen der HBA Daten
        /// </summary>
        /// <param name="hbaDaten">Daten welche eingtragen werden sollen</param>
        public void EintragenHbaDaten(List<HbaDaten> hbaDaten) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    // Count command built once and reused for every entry, with its parameter
                    // cleared each time.
                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    cnn.Open();

                    foreach (HbaDaten hbaD in hbaDaten) {
                        // A doctor counts as having a card when either the main or the reserve
                        // ICCSN is non-empty.
                        bool lKarteVorhanden = !string.IsNullOrEmpty(hbaD.IccsnHba) || !string.IsNullOrEmpty(hbaD.IccsnReserveHba);

                        test.CommandText = "SELECT Count(lanr) FROM ti_hba WHERE lanr = ?";   // NON-NLS
                        test.Parameters.Clear();
                        test.Parameters.AddWithValue("lanr", hbaD.Lanr ?? "");
                        // Four cases. No row and a card: insert. No row and no card: nothing. Row
                        // and a card: update both ICCSNs. Row and no card: delete the row.
                        if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                            if (lKarteVorhanden) {
                                string sql = "INSERT INTO ti_hba(hba, rhba, lanr) VALUES(?, ?, ?)";     // NON-NLS
                                DbUtils.ExecuteNonQueryWithParameters(cnn, sql, hbaD.IccsnHba, hbaD.IccsnReserveHba, hbaD.Lanr);
                            }
                        } else {
                            string sql;
                            if (lKarteVorhanden) {
                                sql = "UPDATE ti_hba SET hba = ?," + // NON-NLS
                                    "rhba = ? " + // NON-NLS
                                    "WHERE lanr = ?"; // NON-NLS
                                DbUtils.ExecuteNonQueryWithParameters(cnn, sql, hbaD.IccsnHba, hbaD.IccsnReserveHba, hbaD.Lanr);
                            } else {
                                sql = "DELETE FROM ti_hba WHERE lanr = ?"; // NON-NLS
                                DbUtils.ExecuteNonQueryWithParameters(cnn, sql, hbaD.Lanr);
                            }
                        }
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_hba", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Liefert die ICCSN Nummer für den HBA eines Arztes auf Basis der LANr
        /// </summary>
        /// <param name="lanr">Lantnummer</param>
        /// <returns>Liste der Iccsn's</returns>
        public List<string> GibHbaIccsn(string lanr) {
            // Gets the main ICCSN before the reserve one for each row, skipping empty values. The
            // list is empty when the LANR is unknown.
            List<string> iccsns = new List<string>();
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();
                    string sql = "SELECT hba, rhba FROM ti_hba WHERE lanr = ?";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, lanr);
                    while (reader.Read()) {
                        string x = reader.GetFpString("hba");    // NON-NLS
                        if (!string.IsNullOrEmpty(x)) {
                            iccsns.Add(x);
                        }
                        x = reader.GetFpString("rhba");          // NON-NLS
                        if (!string.IsNullOrEmpty(x)) {
                            iccsns.Add(x);
                        }
                    }
                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_hba", ex);   // NON-NLS
            }

            return iccsns;
        }

        /// <summary>
        /// Liefert die LANr eines Arztes basierend auf der HBA Kartennummer
        /// </summary>
        /// <param name="iccsn">Kartennummer</param>
        /// <returns>Lanr des Arztes</returns>
        public string GibHbaLanr(string iccsn) {
            string result = "";
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();
                    // The card may be stored as either main or reserve HBA. The same ICCSN is
                    // therefore passed twice, and only the first matching row's LANR is returned.
                    string sql = "SELECT lanr FROM ti_hba WHERE hba = ? OR rhba = ?";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, iccsn, iccsn);

                    if (reader.Read()) {
                        result = reader.GetFpString("lanr");    // NON-NLS
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_hba", ex);   // NON-NLS
            }

            return result;
        }

        #endregion

        #region User Id Zuordnung
        /// <summary>
        /// Liefert die User Id eines SMC-B zum vorgegeben Zeitpunkt der letzten Authentifizierung
        /// </summary>
        /// <param name="iccsn">Iccsn der SmcB</param>
        /// <returns>Die Id des Nutzers und der Zeitpunkt</returns>
        public Konnektor.UserIdDaten GibUserIdDaten(string iccsn) {
            // When no row matches, the object keeps whatever the UserIdDaten constructor set,
            // because this method assigns nothing in that case.
            Konnektor.UserIdDaten daten = new Konnektor.UserIdDaten(null);
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();
                    string sql = "SELECT start, uid FROM ti_uid WHERE iccsn = ?";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, iccsn);
                    // If several rows share the ICCSN, the values of the last row read win.
                    while (reader.Read()) {
                        daten.Iccsn = iccsn;
                        daten.Zeit = reader.GetFpDate("start");  // NON-NLS
                        daten.UserId = reader.GetFpString("uid");   // NON-NLS
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_uid", ex);   // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Hinzufügen oder ändern der SmcB "KonnektorBenutzer" Daten
        /// </summary>
        /// <param name="daten">Zu definierender Zugang</param>
        public void EintragenUserIdDaten(Konnektor.UserIdDaten daten) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    // The key is the SMC-B ICCSN, so each card has one user-id row with its start
                    // time.
                    test.CommandText = "SELECT Count(iccsn) FROM ti_uid WHERE iccsn = ?";   // NON-NLS
                    test.Parameters.AddWithValue("iccsn", daten.Iccsn ?? "");
                    string sql;
                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        sql = "INSERT INTO ti_uid(start, uid, iccsn) VALUES(?, ?, ?)";     // NON-NLS
                    } else {
                        sql = "UPDATE ti_uid SET start = ?,uid = ? " +   // NON-NLS
                            "WHERE iccsn = ?";   // NON-NLS
                    }
                    // The argument order start, uid, iccsn fits both the INSERT columns and the
                    // UPDATE's two SET values plus its WHERE key.
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, daten.Zeit, daten.UserId, daten.Iccsn);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_uid", ex);    // NON-NLS
            }
        }

        #endregion
        #region     Ereignisse

        /// <summary>
        /// Liefert die Ereignisse als Grundlage für Abos
        /// </summary>
        /// <returns>Liste der Ereignisse</returns>
        public List<StandardEreignis> GibStandardEreignisse() {
            // Reads the full event catalogue, sorted by topic, without any filter.
            List<StandardEreignis> ereignisse = new List<StandardEreignis>();
            try {
                using (OleDbConnection cnn = GibConnection("TI")) {
                    cnn.Open();
                    string sql = "SELECT topic, name, set, gruppe, handlung FROM ti_ereignis ORDER BY topic";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQuery(cnn, sql);
                    while (reader.Read()) {
                        StandardEreignis ereignis = new StandardEreignis();
                        ereignis.Topic = reader.GetFpString("topic");
                        ereignis.Beschreibung = reader.GetFpString("name");         // NON-NLS
                        // The importance column is text. A value that is not an integer makes
                        // int.Parse throw, and the whole read fails as TiAdapterException.
                        ereignis.Wichtigkeit = int.Parse(reader.GetFpString("set"));       // NON-NLS
                        ereignis.Gruppe = reader.GetFpString("gruppe");             // NON-NLS
                        ereignis.NutzerAnweisung = reader.GetFpString("handlung");   // NON-NLS
                        ereignisse.Add(ereignis);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_ereignis", ex);   // NON-NLS
            }

            return ereignisse;
        }

        /// <summary>
        /// Liefert die Ereignisse, welche für eine Station konfiguriert sind
        /// </summary>
        /// <param name="konnektorId">Konnektor</param>
        /// <param name="mandant">Mandant</param>
        /// <param name="platz">Arbeitsplatz</param>
        /// <returns>Liste der Ereignisse</returns>
        public List<Ereignis> GibGespeicherteEreignisse(int konnektorId, string mandant, string platz) {
            List<Ereignis> ereignisse = new List<Ereignis>();
            try {
                using (OleDbConnection cnn = GibConnection("TI")) {
                    cnn.Open();
                    // Gets the subscriptions of one workplace of one mandant on one konnektor,
                    // sorted by topic.
                    string sql = "SELECT topic, filter, adresse FROM ti_abo WHERE platz = ? AND mandant = ? AND konid = ? ORDER BY topic";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, platz, mandant, konnektorId);
                    while (reader.Read()) {
                        Ereignis ereignis = new Ereignis();
                        ereignis.Topic = reader.GetFpString("topic");
                        ereignis.EmpfaengerUrl = reader.GetFpString("adresse");   // NON-NLS
                        ereignis.Filter = reader.GetFpString("filter");       // NON-NLS
                        ereignisse.Add(ereignis);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_abo", ex);   // NON-NLS
            }

            return ereignisse;
        }

        /// <summary>
        /// Eintragen der gewünschten Ereignisse für den Konnektor
        /// </summary>
        /// <param name="konnektorId">Konnektor</param>
        /// <param name="mandant">Mandant</param>
        /// <param name="platz">Arbeitsplatz</param>
        public void EintragenEreignisse(List<Ereignis> ereignisse, int konnektorId, string mandant, string platz) {
            try {
                // The stored subscriptions are loaded first, through a separate connection that
                // closes before this method opens its own.
                List<Ereignis> gespeichtereEreignisse = GibGespeicherteEreignisse(konnektorId, mandant, platz);

                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    DbUtils.SetNullsOff(cnn);

                    // Synchronises ti_abo with the given list. Example: stored topics A and B,
                    // given B and C. B is updated, C is inserted, and A is deleted by the loop
                    // further down.
                    foreach (Ereignis ereignis in ereignisse) {
                        string sql;
                        // Matches by exact, case-sensitive topic text. A topic that appears twice
                        // in ereignisse finds no stored match the second time and is inserted
                        // again.
                        Ereignis vorhandenesEreignis = gespeichtereEreignisse.FirstOrDefault(e => e.Topic == ereignis.Topic);
                        if (vorhandenesEreignis == null) {
                            sql = "INSERT INTO ti_abo(" +      // NON-NLS
                            "filter, " +     // NON-NLS
                            "adresse, " +     // NON-NLS
                            "platz, " +    // NON-NLS
                            "mandant, " +     // NON-NLS
                            "konid, " +     // NON-NLS
                            "topic" +       // NON-NLS
                            ") VALUES(?, ?, ?, ?, ?, ?)";     // NON-NLS
                        } else {
                            // Removing the match marks it as handled, so only unmatched stored
                            // topics are left for deletion afterwards.
                            gespeichtereEreignisse.Remove(vorhandenesEreignis);
                            sql = "UPDATE ti_abo SET " +      // NON-NLS
                            "filter = ?, " +     // NON-NLS
                            " adresse = ? " +     // NON-NLS
                            "WHERE platz = ? AND mandant = ? AND konid = ? AND topic = ?";     // NON-NLS
                        }

                        // The argument order filter, address, platz, mandant, konid, topic fits
                        // the INSERT columns and the UPDATE's SET pair followed by its WHERE key.
                        DbUtils.ExecuteNonQueryWithParameters(cnn, sql, ereignis.Filter, ereignis.EmpfaengerUrl, platz, mandant, konnektorId, ereignis.Topic);
                    }

                    // Whatever is still in the stored list was not in the request, so those
                    // subscriptions are removed.
                    foreach (Ereignis ereignis in gespeichtereEreignisse) {
                        string sql = "DELETE FROM ti_abo WHERE platz = ? AND mandant = ? AND konid = ? AND topic = ?";     // NON-NLS
                        DbUtils.ExecuteNonQueryWithParameters(cnn, sql, platz, mandant, konnektorId, ereignis.Topic);
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_abo", ex);    // NON-NLS
            }
        }
        #endregion
        #region     TI Dienste
        /// <summary>
        /// Liefert aus der Datenbank die vorhandenen Dienste eines Konnektors
        /// </summary>
        public void GibKonnektorDienste(int konnektorId, TiDienstVerwaltung verwaltung) {
            // Returns nothing. Each ti_konservice row of the konnektor is handed to
            // verwaltung.HinzufuegenDienst in read order.
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "SELECT vservice, url, urltls, name FROM ti_konservice WHERE konid = ?";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, konnektorId);
                    while (reader.Read()) {
                        TiDienst dienst = new TiDienst();
                        dienst.DienstVersion = Hilfsfunktionen.GibVersion(reader.GetFpString("vservice"));
                        dienst.Url = reader.GetFpString("url");
                        dienst.UrlTls = reader.GetFpString("urltls");
                        dienst.Name = reader.GetFpString("name");
                        verwaltung.HinzufuegenDienst(dienst);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_konservice", ex);   // NON-NLS
            }
        }

        /// <summary>
        /// Holen aller erforderlicher Dienste aus der Datenbank
        /// </summary>
        public void LesenErforderlicheDienste(TiDienstVerwaltung verwaltung) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    // Every row of ti_service is passed to the management object as the name and
                    // maximum version text, with no filtering.
                    string sql = "SELECT name, vmax FROM ti_service";   // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQuery(cnn, sql);
                    while (reader.Read()) {
                        verwaltung.HinzufuegenErforderlicherDienst(reader.GetFpString("name"), reader.GetFpString("vmax"));  // NON-NLS
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_service", ex);   // NON-NLS
            }
        }
        #endregion
        #region     TI-Log

        /// <summary>
        /// Ermittlung des TI Stati auf Basis der Stationsbezeichnung
        /// </summary>
        /// <param name="platz">Bezeichnung der Station</param>
        /// <returns>Status des Mandanten und der Station</returns>
        public TiStatus GibTiStatus(string platz) {
            // Flags that find no row keep the defaults of a new TiStatus.
            TiStatus status = new TiStatus();
            try {
                using (OleDbConnection cnn = GibConnection("Sys")) {
                    cnn.Open();
                    // ATC is the case-insensitive substring search of VFP. Every el_is row whose
                    // mandant list contains the constructor's Mandant qualifies, and the last one
                    // read sets MandantInTi.
                    string sql = "SELECT is_mand, is_ti FROM el_is WHERE ATC(?, is_mand) > 0"; // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, Mandant);

                    while (reader.Read()) {
                        status.MandantInTi = reader.GetSafeValue<bool>("is_ti"); // NON-NLS
                    }
                    reader.Close();

                    // The workstation is looked up by exact name in el_iw. The last matching row
                    // sets PlatzInTi.
                    sql = "SELECT iw_ti FROM el_iw WHERE iw_comp = ?"; // NON-NLS
                    reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, platz);

                    while (reader.Read()) {
                        status.PlatzInTi = reader.GetSafeValue<bool>("iw_ti"); // NON-NLS
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Ermitteln des TI-Status", ex); // NON-NLS
            }

            return status;
        }

        /// <summary>
        /// Eintragen der TI Logdaten in der Datenbank
        /// </summary>
        /// <param name="daten">Loginformationen</param>
        public void EintragenTiLogeintrag(Logeintrag daten) {
            // A null entry is ignored silently, without opening a connection.
            if (daten == null) {
                return;
            }

            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();
                    string sql = "INSERT INTO ti_errorlog (zeit, methode, parameter, ergebnis, messageid, serverzeit, trace, konid) VALUES(?, ?, ?, ?, ?, ?, ?, ?)";  // NON-NLS
                    // The write time is the local DateTime.Now. The server time goes through
                    // NetDatumToVfp so that DateTime.MinValue is stored as the replacement value.
                    int eingetragen = DbUtils.ExecuteNonQueryWithParameters(cnn, sql,
                        DateTime.Now, daten.Methode, daten.Parameter, daten.Ergebnis, daten.MessageId, NetDatumToVfp(daten.ServerZeit), daten.Trace, daten.KonnektorId);

                    // After a one-row insert, the AUTOINC id is copied into daten.Id so the caller
                    // can refer to the new log entry.
                    if (eingetragen == 1) {
                        IDataReader reader = DbUtils.ExecuteQuery(cnn, "GETAUTOINCVALUE()");
                        if (reader.Read()) {
                            daten.Id = reader.GetInt32(0);
                        }
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der TI-Log Daten", ex); // NON-NLS
            }
        }

        /// <summary>
        /// Erstellen des Komfortsignatur Logs
        /// </summary>
        /// <param name="lanr">LANr des Arztes</param>
        /// <param name="dokumentTyp">Typ des Dokuments</param>
        /// <param name="dokumentInhalt">Inhalt des Dokuments</param>
        /// <param name="konnektorId">Konnektor Id</param>
        public void EintragenKomfortProtokoll(string lanr, string dokumentTyp, string dokumentInhalt, int konnektorId) {
            // Null or empty document content writes nothing, so no table is created or opened for
            // it.
            if (string.IsNullOrEmpty(dokumentInhalt)) {
                return;
            }

            // "eForm" lower-cases to an entry of the mandant folder list, so for mandant "B" the
            // log lives under the folder eFormB.
            string elKomDatei = Path.Combine(GibElVerzeichniss("eForm"), "komlog.dbf");
            try {
                using (OleDbConnection cnn = GibConnection("eForm")) {
                    string sql = "";
                    cnn.Open();

                    if (!File.Exists(elKomDatei)) {
                        // Created only when the file is missing, under the unqualified name
                        // komlog, with the connection's folder as its data source. The content
                        // column holds 254 characters.
                        sql = "CREATE TABLE komlog (lanr C(11), zeit T(8), typ C(32), inhalt C(254), konid INT(4))"; // NON-NLS
                        DbUtils.ExecuteNonQuery(cnn, sql);
                    }

                    sql = "INSERT INTO komlog (lanr, zeit, typ, inhalt, konid) VALUES(?, ?, ?, ?, ?)"; // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, lanr, DateTime.Now, dokumentTyp, dokumentInhalt, konnektorId);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Komfortsignatur-Log Daten", ex); // NON-NLS
            }
        }

        #endregion
        #region     KIM Konfigurationen

        /// <summary>
        /// Reads all KIM workplace rows of the given mandant, sorted by workplace. The argument is
        /// also copied into each object's ElMandant.
        /// </summary>
        public List<KimPlatz> GibKimPlaetze(string manadant) {
            List<KimPlatz> daten = new List<KimPlatz>();
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "SELECT platz, cmurl, cmzert, pop3port, smtpport FROM ti_kimplatz WHERE mandant = ? ORDER BY platz";  // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, manadant);
                    while (reader.Read()) {
                        KimPlatz platz = new KimPlatz();
                        platz.Arbeitsplatz = reader.GetFpString("platz");
                        platz.ClientModulUrl = reader.GetFpString("cmurl");
                        platz.ElMandant = manadant;
                        platz.Pop3Port = reader.GetSafeValue<int>("pop3port");
                        platz.SmtpPort = reader.GetSafeValue<int>("smtpport");
                        // Unlike the other certificate paths, this one is returned as stored,
                        // without PfadMitElPfad.
                        platz.ZertifikatPfad = reader.GetFpString("cmzert");

                        daten.Add(platz);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_kimplatz", ex);   // NON-NLS
            }

            return daten;
        }

        public void EintragenKimPlatz(KimPlatz platz) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    DbUtils.SetNullsOff(cnn);

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;

                    // The key is the pair mandant plus workplace. Null values in either part are
                    // counted as "".
                    test.CommandText = "SELECT Count(mandant) FROM ti_kimplatz WHERE mandant = ? AND platz = ?";  // NON-NLS
                    test.Parameters.AddWithValue("mandant", platz.ElMandant ?? "");
                    test.Parameters.AddWithValue("platz", platz.Arbeitsplatz ?? "");

                    string sql;
                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        sql = "INSERT INTO ti_kimplatz(cmurl, cmzert, pop3port, smtpport, mandant, platz) VALUES(?, ?, ?, ?, ?, ?)";
                    } else {
                        sql = "UPDATE ti_kimplatz SET cmurl = ?," +   // NON-NLS
                            "cmzert = ?," +   // NON-NLS
                            "pop3port = ?," +   // NON-NLS
                            "smtpport = ? WHERE mandant = ? AND platz = ?";   // NON-NLS
                    }

                    // The argument order cmurl, cmzert, ports, mandant, platz fits the INSERT
                    // columns and the UPDATE's SET list followed by its WHERE pair.
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, platz.ClientModulUrl, platz.ZertifikatPfad, platz.Pop3Port, platz.SmtpPort, platz.ElMandant, platz.Arbeitsplatz);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_kimplatz", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Removes the KIM configuration of one workplace of one mandant. A non-matching pair
        /// deletes nothing.
        /// </summary>
        public void LoeschenKimPlatz(string mandant, string platz) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "DELETE FROM ti_kimplatz WHERE mandant = ? AND platz = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, mandant, platz);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle ti_kimplatz", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Reads the mandant's KIM service settings from the first matching row. Without a row, a
        /// default KimDienst is returned, with ElMandant not set.
        /// </summary>
        public KimDienst GibKimDienst(string manadant) {
            KimDienst daten = new KimDienst();

            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "SELECT diensturl, pop3port, smtpport, vzdport, httpport, cmcert, cmpwd FROM ti_kim WHERE mandant = ?";  // NON-NLS

                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, manadant);
                    if (reader.Read()) {
                        daten.DienstUrl = reader.GetFpString("diensturl");
                        daten.Pop3Port = reader.GetSafeValue<int>("pop3port");
                        daten.SmtpPort = reader.GetSafeValue<int>("smtpport");
                        daten.VzdPort = reader.GetSafeValue<int>("vzdport");
                        daten.ManagementPort = reader.GetSafeValue<int>("httpport");
                        // The certificate path is made absolute against ElPfad and the password
                        // decrypted. EintragenKimDienst applies the inverse conversions.
                        daten.ClientModulZertifikatPfad = Hilfsfunktionen.PfadMitElPfad(reader.GetFpString("cmcert"), ElPfad);
                        daten.ClientModulZertifikatPasswort = Hilfsfunktionen.EntschluesselnPasswort(reader.GetFpString("cmpwd"));
                        daten.ElMandant = manadant;
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_kim", ex);   // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Eintragen der KIM Konfiguration
        /// </summary>
        /// <param name="dienst">KIM Daten</param>
        public void EintragenKimDienst(KimDienst dienst) {
            try {
                // The conversions run before the connection opens, but still inside the try, so
                // their failures are wrapped as well.
                string cmpasswort = Hilfsfunktionen.VerschluesselnPasswort(dienst.ClientModulZertifikatPasswort);
                string verzert = Hilfsfunktionen.PfadOhneElPfad(dienst.ClientModulZertifikatPfad, ElPfad);

                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    DbUtils.SetNullsOff(cnn);

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    test.CommandText = "SELECT Count(mandant) FROM ti_kim WHERE mandant = ?";  // NON-NLS
                    // One ti_kim row per mandant. A null ElMandant is counted as "".
                    test.Parameters.AddWithValue("mandant", dienst.ElMandant ?? "");

                    string sql;
                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        sql = "INSERT INTO ti_kim(diensturl, pop3port, smtpport, vzdport, httpport, cmcert, cmpwd, mandant) VALUES(?, ?, ?, ?, ?, ?, ?, ?)";  // NON-NLS
                    } else {
                        // The UPDATE takes the values in the INSERT's column order, so the same
                        // eight-value argument list below serves both.
                        sql = "UPDATE ti_kim SET diensturl = ?,pop3port = ?,smtpport = ?, vzdport = ?, httpport = ?, cmcert = ?," +   // NON-NLS
                            "cmpwd = ?" + "WHERE mandant = ?";   // NON-NLS
                    }

                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, dienst.DienstUrl, dienst.Pop3Port, dienst.SmtpPort, dienst.VzdPort, dienst.ManagementPort, verzert, cmpasswort, dienst.ElMandant);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_kim", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Entfernen der KIM-Konfiguration
        /// </summary>
        /// <param name="mandant">El-Mandant</param>
        public void LoeschenKimDienst(string mandant) {
            try {
                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    string sql = "DELETE FROM ti_kim WHERE mandant = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, mandant);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle ti_kim", ex);     // NON-NLS
            }
        }

        #endregion
        #region     Clientmodul
        /// <summary>
        /// Returns a default ClientModul when the table file is missing or the id is not found.
        /// </summary>
        public ClientModul GibClientModul(int id) {
            ClientModul daten = new ClientModul();
            try {
                // The existence check keeps reads away from a table that only EintragenClientModul
                // creates, through AnlegenTiCmTabelle.
                if (File.Exists(Path.Combine(ElPfad, "TI", "ti_cm.dbf"))) {
                    using (OleDbConnection cnn = GibConnection("Ti")) {
                        cnn.Open();

                        string sql = "SELECT diensturl, pop3port, smtpport, vzdport, httpport, cert, pwd, version, grdatei, istibm, name, id, mpwd, pop3portfd, smtpportfd, httpportfd, ipv4 FROM ti_cm WHERE id = ?";  // NON-NLS

                        IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, id);
                        if (reader.Read()) {
                            daten = GibClientmodulObjekt(reader);
                        }

                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_cm", ex);   // NON-NLS
            }

            return daten;
        }

        /// <summary>
        /// Appends to the caller's list without clearing it. Calling twice with the same list
        /// therefore duplicates every module.
        /// </summary>
        public void GibAlleClientModule(List<ClientModul> cmDaten) {
            try {
                if (File.Exists(Path.Combine(ElPfad, "TI", "ti_cm.dbf"))) {
                    using (OleDbConnection cnn = GibConnection("Ti")) {
                        cnn.Open();

                        string sql = "SELECT diensturl, pop3port, smtpport, vzdport, httpport, cert, pwd, version, grdatei, istibm, name, id, mpwd, pop3portfd, smtpportfd, httpportfd, ipv4 FROM ti_cm";  // NON-NLS
                        IDataReader reader = DbUtils.ExecuteQuery(cnn, sql);
                        while (reader.Read()) {
                            cmDaten.Add(GibClientmodulObjekt(reader));
                        }

                        reader.Close();
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle ti_cm", ex);   // NON-NLS
            }
        }

        /// <summary>
        /// Shared by the single and the full read, so both return identically converted objects.
        /// </summary>
        private ClientModul GibClientmodulObjekt(IDataReader reader) {
            ClientModul daten = new ClientModul();
            daten.DienstUrl = reader.GetFpString("diensturl");
            daten.Pop3Port = reader.GetSafeValue<int>("pop3port");
            daten.SmtpPort = reader.GetSafeValue<int>("smtpport");
            daten.VzdPort = reader.GetSafeValue<int>("vzdport");
            daten.ManagementPort = reader.GetSafeValue<int>("httpport");
            daten.ClientModulZertifikatPfad = Hilfsfunktionen.PfadMitElPfad(reader.GetFpString("cert"), ElPfad);
            daten.ClientModulZertifikatPasswort = Hilfsfunktionen.EntschluesselnPasswort(reader.GetFpString("pwd"));
            // Exact text match. Any version string other than "1.0" or "1.5" leaves KimVersion at
            // its default.
            string kimVersion = reader.GetFpString("version");
            if (!string.IsNullOrEmpty(kimVersion)) {
                switch (kimVersion) {
                    case "1.0":
                        daten.KimVersion = KimVersionTyp.Kim10;
                        break;
                    case "1.5":
                        daten.KimVersion = KimVersionTyp.Kim15;
                        break;
                }
            }

            daten.NutzenGrosseDateien = reader.GetSafeValue<bool>("grdatei");
            daten.IstIbmModul = reader.GetSafeValue<bool>("istibm");
            daten.Bezeichnung = reader.GetFpString("name");
            daten.Id = reader.GetSafeValue<int>("id");
            // The master password is stored encrypted like the certificate password and decrypted
            // the same way.
            daten.MasterPasswort = Hilfsfunktionen.EntschluesselnPasswort(reader.GetFpString("mpwd")); // NON-NLS
            daten.Pop3PortFd = reader.GetSafeValue<int>("pop3portfd");
            daten.SmtpPortFd = reader.GetSafeValue<int>("smtpportfd");
            daten.ManagementPortFd = reader.GetSafeValue<int>("httpportfd");
            daten.IpAdresse = reader.GetFpString("ipv4"); // NON-NLS
            return daten;
        }

        public void EintragenClientModul(ClientModul modul) {
            try {
                string cmPasswort = Hilfsfunktionen.VerschluesselnPasswort(modul.ClientModulZertifikatPasswort);
                string cmMasterPasswort = Hilfsfunktionen.VerschluesselnPasswort(modul.MasterPasswort);
                string cmPfad = Hilfsfunktionen.PfadOhneElPfad(modul.ClientModulZertifikatPfad, ElPfad);
                // Reverse of the version mapping in GibClientmodulObjekt. Any other enum value is
                // written as "".
                string kimVersion = "";
                switch (modul.KimVersion) {
                    case KimVersionTyp.Kim10:
                        kimVersion = "1.0";
                        break;
                    case KimVersionTyp.Kim15:
                        kimVersion = "1.5";
                        break;
                }

                using (OleDbConnection cnn = GibConnection("Ti")) {
                    cnn.Open();

                    // Ensures the table exists before the Count query, because a first save would
                    // otherwise fail on a missing ti_cm.
                    AnlegenTiCmTabelle(cnn);

                    DbUtils.SetNullsOff(cnn);

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    // The id is inserted into the SQL as an integer. An Id of 0, or any id not
                    // present in the table, leads to an INSERT.
                    test.CommandText = "SELECT Count(id) FROM ti_cm WHERE id =" + modul.Id.ToString();  // NON-NLS

                    string sql;
                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        sql = "INSERT INTO ti_cm(diensturl, pop3port, smtpport, vzdport, httpport, cert, pwd, version, grdatei, istibm, name, mpwd, pop3portfd, smtpportfd, httpportfd, ipv4) VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";  // NON-NLS
                        int inserted = DbUtils.ExecuteNonQueryWithParameters(cnn, sql, modul.DienstUrl, modul.Pop3Port, modul.SmtpPort, modul.VzdPort, modul.ManagementPort, cmPfad, cmPasswort, kimVersion, modul.NutzenGrosseDateien,
                            modul.IstIbmModul, modul.Bezeichnung, cmMasterPasswort, modul.Pop3PortFd, modul.SmtpPortFd, modul.ManagementPortFd, modul.IpAdresse);
                        // The AUTOINC column assigns the id, so after an insert modul.Id is
                        // replaced by the new value even if the caller had set another one.
                        if (inserted == 1) {
                            IDataReader reader = DbUtils.ExecuteQuery(cnn, "GETAUTOINCVALUE()");
                            if (reader.Read()) {
                                modul.Id = reader.GetInt32(0);
                            }
                        }
                    } else {
                        // Same value order as the INSERT, with the id appended last for the WHERE
                        // clause.
                        sql = "UPDATE ti_cm SET diensturl = ?,pop3port = ?,smtpport = ?, vzdport = ?, httpport = ?, cert = ?,pwd = ?," +   // NON-NLS
                            "version = ?,grdatei = ?,istibm = ?,name = ?,mpwd = ?,pop3portfd = ?,smtpportfd = ?, httpportfd = ?, ipv4 = ? WHERE id = ?";   // NON-NLS
                        DbUtils.ExecuteNonQueryWithParameters(cnn, sql, modul.DienstUrl, modul.Pop3Port, modul.SmtpPort, modul.VzdPort, modul.ManagementPort, cmPfad, cmPasswort, kimVersion,
                            modul.NutzenGrosseDateien, modul.IstIbmModul, modul.Bezeichnung, cmMasterPasswort, modul.Pop3PortFd, modul.SmtpPortFd, modul.ManagementPortFd, modul.IpAdresse, modul.Id);
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle ti_cm", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Deletes nothing, and raises no error, when the table file does not exist.
        /// </summary>
        public void LoeschenClientModul(int id) {
            try {
                if (File.Exists(Path.Combine(ElPfad, "TI", "ti_cm.dbf"))) {
                    using (OleDbConnection cnn = GibConnection("Ti")) {
                        cnn.Open();

                        string sql = "DELETE FROM ti_cm WHERE id = ?";
                        DbUtils.ExecuteNonQueryWithParameters(cnn, sql, id);
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle ti_cm", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Creates ti_cm with an AUTOINC id. Passwords get 120 characters, paths and URLs 254, and
        /// the IPv4 text 20.
        /// </summary>
        private void AnlegenTiCmTabelle(OleDbConnection connection) {
            string tiCMDatei = Path.Combine(ElPfad, "TI", "ti_cm.dbf");     // NON-NLS
            if (!File.Exists(tiCMDatei)) {
                string sql = "CREATE TABLE " + tiCMDatei + " FREE (id i(4) AUTOINC,  diensturl c(254), pop3port i(4) , smtpport i(4), vzdport i(4), httpport i(4), cert c(254), " +     // NON-NLS
                            "pwd c(120), version c(6), grdatei l(1), istibm l(1), name c(64), mpwd c(120), pop3portfd i(4) , smtpportfd i(4), httpportfd i(4), ipv4 c(20))";  // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);
            }
        }

        #endregion
        #region     Kim Mailkonten

        /// <summary>
        /// Mail accounts live in the shared "Connect" folder and are filtered by the mandant
        /// argument.
        /// </summary>
        public List<MailKonto> GibAlleMailkonten(string mandant) {
            List<MailKonto> konten = new List<MailKonto>();
            try {
                using (OleDbConnection cnn = GibConnection("Connect")) {
                    cnn.Open();

                    // Must run before the SELECT, because the query reads acc_iccsn and acc_cmid,
                    // which older tables may lack.
                    EinfuegenSpalteKomAcc(cnn);

                    string sql = "SELECT acc___id, acc_mail, acc_lanr, acc_pass, acc_anam, acc__typ, acc_info, acc__hba, acc_stat, acc_cmid, acc_iccsn FROM kom_acc WHERE acc_mand = ?";  // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, mandant);
                    while (reader.Read()) {
                        MailKonto konto = new MailKonto();
                        konto.ElMandant = mandant;
                        konto.Adresse = reader.GetFpString("acc_mail");
                        konto.Lanr = reader.GetFpString("acc_lanr");
                        konto.Passwort = reader.GetFpString("acc_pass");
                        konto.Bemerkung = reader.GetFpString("acc_anam");

                        // Case-insensitive match. A type other than KIM or KVC leaves konto.Typ at
                        // its default.
                        switch (reader.GetFpString("acc__typ").ToUpper()) {
                            case "KIM":
                                konto.Typ = KontoTyp.Kim;
                                break;
                            case "KVC":
                                konto.Typ = KontoTyp.Kvc;
                                break;
                        }

                        konto.Info = reader.GetFpString("acc_info");
                        konto.IstHbaZertifikat = reader.GetSafeValue<bool>("acc__hba");
                        // One-letter status codes mapped to the enum. An unknown code, such as the
                        // "U" written by EinfuegenMailKonto, leaves the default status.
                        switch (reader.GetFpString("acc_stat").ToUpper()) {
                            case "A":
                                konto.Status = KontoStatusTyp.Angelegt;
                                break;
                            case "S":
                                konto.Status = KontoStatusTyp.Gesperrt;
                                break;
                            case "R":
                                konto.Status = KontoStatusTyp.Registriert;
                                break;
                            case "D":
                                konto.Status = KontoStatusTyp.Deregistriert;
                                break;
                            case "K":
                                konto.Status = KontoStatusTyp.Gekuendigt;
                                break;
                        }

                        konto.ClientmodulId = reader.GetSafeValue<int>("acc_cmid");
                        konto.Iccsn = reader.GetFpString("acc_iccsn");

                        konten.Add(konto);
                    }

                    reader.Close();
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen der Tabelle kim_acc", ex);   // NON-NLS
            }

            return konten;
        }

        public void EinfuegenMailKonto(MailKonto konto) {
            try {
                string kontoTyp = "";
                switch (konto.Typ) {
                    case KontoTyp.Kim:
                        kontoTyp = "KIM";
                        break;
                    case KontoTyp.Kvc:
                        kontoTyp = "KVC";
                        break;
                }

                // "U" is written when the status matches none of the five known values.
                string kontoStatus = "U";
                switch (konto.Status) {
                    case KontoStatusTyp.Angelegt:
                        kontoStatus = "A";
                        break;
                    case KontoStatusTyp.Gesperrt:
                        kontoStatus = "S";
                        break;
                    case KontoStatusTyp.Registriert:
                        kontoStatus = "R";
                        break;
                    case KontoStatusTyp.Deregistriert:
                        kontoStatus = "D";
                        break;
                    case KontoStatusTyp.Gekuendigt:
                        kontoStatus = "K";
                        break;
                }

                using (OleDbConnection cnn = GibConnection("Connect")) {
                    cnn.Open();

                    EinfuegenSpalteKomAcc(cnn);

                    DbUtils.SetNullsOff(cnn);

                    OleDbCommand test = new OleDbCommand();
                    test.Connection = cnn;
                    // The e-mail address is the key, so saving an existing address overwrites all
                    // its fields, including the mandant.
                    test.CommandText = "SELECT Count(acc_mail) FROM kom_acc WHERE acc_mail = ?"; // NON-NLS
                    test.Parameters.AddWithValue("acc_mail", konto.Adresse ?? "");

                    string sql;
                    if (Convert.ToInt32(test.ExecuteScalar()) == 0) {
                        sql = "INSERT INTO kom_acc(acc_mand, acc___id, acc_lanr, acc_pass, acc_anam, acc__typ, acc_info, acc__hba, acc_stat, acc_cmid, acc_iccsn, acc_mail) VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";  // NON-NLS
                    } else {
                        sql = "UPDATE kom_acc SET acc_mand = ?,acc___id = ?,acc_lanr = ?,acc_pass = ?, " +   // NON-NLS
                            "acc_anam = ?, acc__typ = ?, acc_info = ?,acc__hba = ?,acc_stat = ?,acc_cmid = ?,acc_iccsn = ?" + // NON-NLS
                            "WHERE acc_mail = ?";     // NON-NLS
                    }

                    // The argument order follows the INSERT columns, with acc_mail last. That is
                    // also the UPDATE's WHERE key.
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, konto.ElMandant, konto.Id, konto.Lanr, konto.Passwort, konto.Bemerkung, kontoTyp, konto.Info, konto.IstHbaZertifikat, kontoStatus, konto.ClientmodulId, konto.Iccsn, konto.Adresse);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Schreiben der Tabelle kom_acc", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Deletes every kom_acc row with this address, whatever its mandant.
        /// </summary>
        public void LoeschenMailKonto(string adresse) {
            try {
                using (OleDbConnection cnn = GibConnection("Connect")) {
                    cnn.Open();

                    string sql = "DELETE FROM kom_acc WHERE acc_mail = ?";     // NON-NLS
                    DbUtils.ExecuteNonQueryWithParameters(cnn, sql, adresse);
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Löschen in der Tabelle kom_acc", ex);     // NON-NLS
            }
        }

        /// <summary>
        /// Upgrades older kom_acc tables in place. It adds both columns, fills existing rows with
        /// '' and 0, and only then makes the columns NOT NULL.
        /// </summary>
        private void EinfuegenSpalteKomAcc(OleDbConnection connection) {
            // Only acc_iccsn is checked. Its absence is taken to mean acc_cmid is absent too,
            // since both are always added together here.
            if (!IstSpalteVorhanden(connection, "kom_acc", "acc_iccsn")) {
                string sql = "ALTER TABLE kom_acc ADD COLUMN acc_iccsn c(20)"; // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);

                sql = "ALTER TABLE kom_acc ADD COLUMN acc_cmid i(4)"; // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);

                // Fills every existing row before the NOT NULL change, so no row is left without a
                // value.
                sql = "UPDATE kom_acc SET acc_iccsn = ''"; // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);

                sql = "UPDATE kom_acc SET acc_cmid = 0"; // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);

                // Reopens the connection between the fill updates and the NOT NULL alterations, so
                // those run on a fresh session.
                connection.Close();
                connection.Open();

                sql = "ALTER TABLE kom_acc ALTER COLUMN acc_iccsn NOT NULL"; // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);

                sql = "ALTER TABLE kom_acc ALTER COLUMN acc_cmid NOT NULL"; // NON-NLS
                DbUtils.ExecuteNonQuery(connection, sql);
            }
        }
        #endregion

        #region     Sonstige Methoden

        /// <summary>
        /// Returns the names of workstations that are flagged for TI and whose iw_muse text
        /// contains the mandant. Here AT searches case-sensitively.
        /// </summary>
        public List<string> GibStationenInTi(string mandant) {
            List<string> stationen = new List<string>();
            try {
                using (OleDbConnection cnn = GibConnection("Sys")) {
                    cnn.Open();

                    string sql = "SELECT iw_comp FROM el_iw WHERE iw_ti = .T. AND AT(?, iw_muse) > 0";  // NON-NLS
                    IDataReader reader = DbUtils.ExecuteQueryWithParameters(cnn, sql, mandant);
                    while (reader.Read()) {
                        stationen.Add(reader.GetFpString("iw_comp"));
                    }
                }
            } catch (Exception ex) {
                throw new TiAdapterException("Ausnahme beim Lesen in der Tabelle el_iw", ex); // NON-NLS
            }

            return stationen;
        }
        #endregion

        #region     Verbindungsfunktionen

        /// <summary>
        /// Liefert den Pfad auf Basis des Namens & Mandanten für die Datenbank
        /// </summary>
        /// <param name="ordner">Name des Ordners im Elwin</param>
        /// <param name="unterPfad">Eventueller Unterpfad</param>
        /// <returns>Eine OLE Verbindung</returns>
        private OleDbConnection GibConnection(string ordner, string unterPfad = "") {
            // The returned connection is not opened. Every caller opens it inside its own using
            // block.
            string elDatei = GibElVerzeichniss(ordner, unterPfad);
            // Points the VFP OLE DB provider at a folder of free tables. The GENERAL collating
            // sequence is set for every connection.
            return new OleDbConnection("Provider=VFPOLEDB.1;Data Source=" + elDatei + ";Collating Sequence=GENERAL;");    // NON-NLS
        }

        /// <summary>
        /// Bestimmt ob ein Spalte in einer Tabelle existiert
        /// </summary>
        /// <param name="connection">Die Connection auf die Datenbank</param>
        /// <param name="tabelle">Name der Tabelle</param>
        /// <param name="spalte">Name der Spalte</param>
        /// <returns>True wenn die Spalte vorhanden ist, ansonsten nicht.</returns>
        private bool IstSpalteVorhanden(OleDbConnection connection, string tabelle, string spalte) {
            // Returns false for a null or closed connection, so callers must open the connection
            // first, as EinfuegenSpalteKomAcc does.
            bool result = false;
            if ((connection != null) && (connection.State == ConnectionState.Open)) {
                // Schema restrictions are catalog, schema, table and column. Any returned row
                // means the column exists.
                result = connection.GetSchema(OleDbMetaDataCollectionNames.Columns, new string[] { null, null, tabelle, spalte }).Rows.Count > 0;
            }
            return result;
        }

        /// <summary>
        /// Liefert das Verzeichnis für die jeweiligen Mandanten
        /// </summary>
        /// <param name="ordner">Das Ordner * welches es zu liefern gilt</param>
        /// <param name="unterPfad">Eventueller Unterpfad</param>
        /// <returns>Sfinx Datenverzeichnis</returns>
        private string GibElVerzeichniss(string ordner, string unterPfad = "") {
            // Example: ElPfad "X:\EL" and Mandant "B". "data" gives X:\EL\dataB, "Ti" gives
            // X:\EL\Ti, and with Mandant "A", "data" gives X:\EL\data.
            string sfinxDateiOrdner = Path.Combine(ElPfad, ordner);
            // The suffix is appended to the folder name itself, not added as a subfolder.
            if (_mandantenOrdner.Contains(ordner.ToLower()) && (Mandant != "A")) {
                // Konzernverwaltung oder nur TI fokussiert
                sfinxDateiOrdner += Mandant;
            }
            // An empty sub-path adds nothing. Otherwise it becomes a subfolder of the resolved
            // folder.
            if (unterPfad != "") {
                sfinxDateiOrdner = Path.Combine(sfinxDateiOrdner, unterPfad);
            }

            return sfinxDateiOrdner;
        }

        /// <summary>
        /// Prüft ob das übergebene Datum gleich DateTime.MinValue ist und gibt
        /// entsprechend das VFP Mindatum zurück. Sonst wird einfach der übergebene Wert retourniert.
        /// </summary>
        /// <param name="datum">Als Vergleichswert dient DateTime.MinValue - welches beim Konvertieren nach VFP zu unerwarteten
        /// Werten führt.</param>
        /// <returns>Wenn das übergebene Datum MinValue ist wird ein DateTime für das VFP Mindatum
        /// zurückgegeben ansonsten wird das übergebene Datum retourniert.</returns>
        private DateTime NetDatumToVfp(DateTime datum) {
            // Only the exact DateTime.MinValue is replaced. Every other value, including other
            // early dates, is passed through unchanged.
            if (datum == DateTime.MinValue) {
                return _vfpMinDatum;
            }

            return datum;
        }
        #endregion
    }
}
