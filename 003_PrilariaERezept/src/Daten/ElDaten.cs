/*
 * Reads and writes e-prescription data in database tables found under an installation path, with
 * some folders kept separately per client (Mandant). The constructor fixes the base path and the
 * list of client-specific folders; GibConnection and GibDbPfad turn a folder name into a
 * connection on every call, and each public method opens, uses and disposes its own connection.
 * The IDP and task methods store and read single rows keyed by an id or a medication id.
 * LesenMedikationDaten reads memo columns, splits them into key/value dictionaries with
 * ZerlegenMemo, and builds doctor, practice, patient and prescription objects from them through
 * GibWert. Database errors are rethrown as ElDatenException with the original as inner exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Data;
using System.Data.OleDb;
using Prilaria.Common.Database;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Daten
{
    /// <summary>
    /// Holds no open connection between calls; only the base path, the client code and the folder
    /// list persist, so changing Mandant or ElPfad affects every later call.
    /// </summary>
    internal class ElDaten
    {
        /// <summary>
        /// Lower-case folder names that GibDbPfad suffixes with the client code; the comparison
        /// there lower-cases the requested folder, so "eForm" matches "eform".
        /// </summary>
        private List<string> _mandantenOrdner;

        /// <summary>
        /// With no path given, the directory of the running assembly is used, minus a trailing
        /// "\bin" (compared case-insensitively): "C:\prog\bin" becomes "C:\prog", while "C:\prog"
        /// stays unchanged.
        /// </summary>
        public ElDaten(string elwinPfad, string mandant)
        {
            Mandant = mandant;

            if (string.IsNullOrEmpty(elwinPfad))
            {
                string tmpPfad = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                if (tmpPfad.ToLower().Substring(tmpPfad.Length - 4) == @"\bin")
                {
                    tmpPfad = tmpPfad.Substring(0, tmpPfad.Length - 4);
                }
                ElPfad = tmpPfad;
            }
            else
            {
                ElPfad = elwinPfad;
            }

            _mandantenOrdner = new List<string>()
                         {
                "adt",
                "data",
                "files",
                "ldt",
                "kvcfiles",
                "nst",
                "eform"
            };
        }

        /// <summary>
        /// Client code; any value other than "A" is appended to the client-specific folder names in
        /// GibDbPfad.
        /// </summary>
        public string Mandant { get; set; }
        /// <summary>
        /// Root directory under which all database folders are resolved.
        /// </summary>
        public string ElPfad { get; set; }

        #region idp
        /// <summary>
        /// Fills the passed IdpUrl from the erp_idp row with the given id; if no row exists the
        /// object is left exactly as it was passed in.
        /// </summary>
        public void LesenIdpDaten(IdpUrl idpUrl, int id)
        {
            try
            {
                String sqlStatement = "";
                IDataReader reader = null;

                // IDP data lives in the "eRezept" subfolder of the client-specific "eForm" folder,
                // e.g. "C:\el\eFormB\eRezept" for client "B".
                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    sqlStatement = "SELECT zeit, auth, challenge, token, tokenkey FROM erp_idp WHERE id = " + id.ToString();
                    reader = conn.ExecuteQuery(sqlStatement);
                    if (reader.Read())
                    {
                        idpUrl.AbfrageZeit = reader.GetFpDate("zeit");
                        idpUrl.AutorisierungUrl = reader.GetFpString("auth");
                        idpUrl.ChallengeZertifikatUrl = reader.GetFpString("challenge");
                        idpUrl.TokenUrl = reader.GetFpString("token");
                        idpUrl.TokenSchluessel = reader.GetFpString("tokenKey");
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Lesen von erp_idp", ex);
            }
        }

        /// <summary>
        /// Upsert of one erp_idp row: counts rows with the id first, then inserts when the count is
        /// 0 and updates otherwise.
        /// </summary>
        public void SchreibenIdpDaten(IdpUrl idpUrl, int id)
        {
            try
            {
                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    OleDbCommand cmd = new OleDbCommand()
                    {
                        Connection = conn,
                        CommandText = "SELECT Count(zeit) FROM erp_idp WHERE id = " + id.ToString() + ""
                    };

                    string sqlStatement;
                    if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                    {
                        // Both statements list the six values in the same order, so the one
                        // parameter call below serves INSERT and UPDATE alike.
                        sqlStatement = "INSERT INTO erp_idp (id, zeit, auth, challenge, token, tokenkey) VALUES(?, ?, ?, ?, ?, ?)";
                    }
                    else
                    {
                        sqlStatement = "UPDATE erp_idp SET id = ?,zeit = ?,auth = ?,challenge = ?,token = ?,tokenkey = ? WHERE id = " + id.ToString();
                    }

                    // The placeholders are positional, so the argument order must match the column
                    // order in the statement chosen above.
                    conn.ExecuteNonQueryWithParameters(sqlStatement, id, idpUrl.AbfrageZeit, idpUrl.AutorisierungUrl, idpUrl.ChallengeZertifikatUrl, idpUrl.TokenUrl, idpUrl.TokenSchluessel);
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Schreiben von erp_idp", ex);
            }
        }
        #endregion

        #region Task
        /// <summary>
        /// Returns a new TaskDaten; when no erp_task row has the medication id, its fields stay at
        /// their defaults, including MedikationId.
        /// </summary>
        public TaskDaten LesenTaskDaten(string medikationId)
        {
            TaskDaten daten = new TaskDaten();

            try
            {
                String sqlStatement = "";
                IDataReader reader = null;

                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    sqlStatement = "SELECT acccode, taskid, erstellt FROM erp_task WHERE medid = ?";
                    reader = conn.ExecuteQueryWithParameters(sqlStatement, medikationId);
                    if (reader.Read())
                    {
                        daten.AccessCode = reader.GetFpString("acccode");
                        daten.TaskId = reader.GetFpString("taskid");
                        daten.MedikationId = medikationId;
                        daten.Erstellt = reader.GetFpDate("erstellt");
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Lesen von erp_task", ex);
            }

            return daten;
        }

        /// <summary>
        /// Inserts or updates the erp_task row keyed by MedikationId, deciding by a count query as
        /// in SchreibenIdpDaten.
        /// </summary>
        public void SchreibenTaskDaten(TaskDaten daten)
        {
            try
            {
                // A missing creation time is filled from the application clock before writing, so
                // the row carries a value that LoeschenTaskDaten can compare against; the passed
                // object is changed as well.
                if (!daten.Erstellt.HasValue)
                {
                    daten.Erstellt = Umgebung.Instanz.AktuelleZeit;
                }

                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    OleDbCommand cmd = new OleDbCommand()
                    {
                        Connection = conn,
                        CommandText = "SELECT Count(medid) FROM erp_task WHERE medid = ?"
                    };
                    // A null medication id is counted as the empty string here.
                    cmd.Parameters.AddWithValue("medid", daten.MedikationId ?? "");
                    string sqlStatement;
                    object[] parameter;
                    if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
                    {
                        sqlStatement = "INSERT INTO erp_task (medid, acccode, taskid, erstellt) VALUES(?, ?, ?, ?)";
                        // INSERT takes medid first, matching its column list.
                        parameter = new object[]
                                        {
                                            daten.MedikationId, daten.AccessCode, daten.TaskId, daten.Erstellt
                                        };
                    }
                    else
                    {
                        sqlStatement = "UPDATE erp_task SET acccode = ?,taskid = ?,erstellt = ? WHERE medid = ?";
                        // In the UPDATE the medid placeholder sits in the WHERE clause at the end,
                        // so MedikationId moves to the last position.
                        parameter = new object[]
                                        {
                                            daten.AccessCode, daten.TaskId, daten.Erstellt, daten.MedikationId
                                        };
                    }

                    conn.ExecuteNonQueryWithParameters(sqlStatement, parameter);
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Schreiben von erp_task", ex);
            }
        }

        /// <summary>
        /// Removes every task row whose creation time is strictly earlier than loeschDatum; rows
        /// created exactly at that time remain.
        /// </summary>
        public void LoeschenTaskDaten(DateTime loeschDatum)
        {
            try
            {
                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    string sqlStatement = "DELETE FROM erp_task WHERE erstellt < ?";

                    conn.ExecuteNonQueryWithParameters(sqlStatement, loeschDatum);
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Löschen in erp_task", ex);
            }
        }
        #endregion

        #region MedikationPzn
        /// <summary>
        /// Reads one erp_med row into a new MedikationPzn and, as a side effect, writes aut-idem,
        /// package count and dosage into the passed Verordnung.
        /// </summary>
        public MedikationPzn LesenMedikationPzn(Verordnung verordnung)
        {
            MedikationPzn medikation = new MedikationPzn();
            try
            {
                String sqlStatement = "";
                IDataReader reader = null;
                bool tmpDro = false;
                // Rows of a multiple prescription are stored under the shared
                // multiple-prescription id, otherwise under the object id of the single
                // prescription.
                string tmpMedId = verordnung.IstMehrfachVerordnung ? verordnung.IdMerfachverordnung : verordnung.ObjektId;

                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    sqlStatement = "SELECT reztyp, autidem, kenn, pzn, artbez, dar, norm, menge, me, dosis, fman, packsize, dostext, dropdj FROM erp_med WHERE medid = ?";
                    reader = conn.ExecuteQueryWithParameters(sqlStatement, tmpMedId);
                    if (reader.Read())
                    {
                        medikation.IstImpfstoff = reader.GetFpString("reztyp") == "I";
                        // The stored autidem flag is inverted when copied to the prescription.
                        verordnung.AutIdem = !reader.GetSafeValue<bool>("autidem");
                        verordnung.PackungsAnzahl = reader.GetFpInt("kenn");

                        // The number is left-padded with zeros to eight digits, e.g. 1234567
                        // becomes "01234567".
                        medikation.Pzn = reader.GetFpInt("pzn").ToString().PadLeft(8, '0');
                        medikation.Name = reader.GetFpString("artbez");
                        medikation.Darreichung = reader.GetFpString("dar");
                        // Only "N1", "N2" and "N3" are mapped here; any other value leaves
                        // Normgroesse unchanged.
                        switch (reader.GetFpString("norm"))
                        {
                            case "N1":
                                medikation.Normgroesse = NormgroesseTyp.N1;
                                break;
                            case "N2":
                                medikation.Normgroesse = NormgroesseTyp.N2;
                                break;
                            case "N3":
                                medikation.Normgroesse = NormgroesseTyp.N3;
                                break;
                        }
                        string ps = reader.GetFpString("packsize");
                        // The packsize column is consulted only while Normgroesse still equals
                        // KeineAngabe, so an N1–N3 value from the norm column is never overridden.
                        if (medikation.Normgroesse == NormgroesseTyp.KeineAngabe && !string.IsNullOrEmpty(ps))
                        {
                            switch (ps)
                            {
                                case "N0":
                                    medikation.Normgroesse = NormgroesseTyp.KeineAngabe;
                                    break;
                                case "P0":
                                    medikation.Normgroesse = NormgroesseTyp.NichtTherapiegerecht;
                                    break;
                                case "P4":
                                    medikation.Normgroesse = NormgroesseTyp.NichtBetroffen;
                                    break;
                            }
                        }
                        medikation.Packungsgroesse = reader.GetFpString("menge");
                        medikation.Einheit = reader.GetFpString("me");
                        medikation.Kategorie = MedikationKategorieTyp.Arzneimittel;

                        tmpDro = reader.GetSafeValue<bool>("dropdj");
                        // Dosage text is built from dosis, or fman when dosis is empty, followed
                        // by dostext joined with ", "; e.g. dosis "", fman "1-0-1" and dostext
                        // "abends" give "1-0-1, abends".
                        string sTmp = reader.GetFpString("dosis");
                        if (string.IsNullOrEmpty(sTmp))
                        {
                            sTmp = reader.GetFpString("fman");
                        }
                        string sDosText = reader.GetFpString("dostext");
                        if (!string.IsNullOrEmpty(sDosText))
                        {
                            if (string.IsNullOrEmpty(sTmp))
                            {
                                sTmp = sDosText;
                            }
                            else
                            {
                                sTmp = sTmp + ", " + sDosText;
                            }
                        }
                        if (!string.IsNullOrEmpty(sTmp))
                        {
                            verordnung.IstDosierung = true;
                            verordnung.Dosierung = sTmp;
                        }
                        else
                        {
                            // Without any dosage text the drop flag decides: when it is false the
                            // prescription is marked as having a dosage and receives the fixed
                            // marker text; when it is true IstDosierung becomes false and
                            // Dosierung is not touched.
                            verordnung.IstDosierung = !tmpDro;
                            if (!tmpDro)
                            {
                                verordnung.Dosierung = ">>Dj<<";
                            }
                        }
                        // Carries the multiple-prescription id over so the returned medication can
                        // be matched to its Verordnung.
                        medikation.IdMerfachverordnung = verordnung.IdMerfachverordnung;
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Lesen von erp_med", ex);
            }

            return medikation;
        }
        #endregion

        #region MedikationText
        /// <summary>
        /// Counterpart of LesenMedikationPzn for free-text medications in erp_tvo, keyed by column
        /// void and selected by the same multiple-prescription rule.
        /// </summary>
        public MedikationText LesenMedikationText(Verordnung verordnung)
        {
            MedikationText medikation = new MedikationText();

            try
            {
                String sqlStatement = "";
                IDataReader reader = null;
                bool tmpDro = false;
                string tmpMedId = verordnung.IstMehrfachVerordnung ? verordnung.IdMerfachverordnung : verordnung.ObjektId;

                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    sqlStatement = "SELECT reztyp, autidem,  pzn, kenn, reztext, darfrei, dropdj FROM erp_tvo WHERE void = ?";
                    reader = conn.ExecuteQueryWithParameters(sqlStatement, tmpMedId);
                    if (reader.Read())
                    {
                        medikation.IstImpfstoff = reader.GetFpString("reztyp") == "I";
                        medikation.Darreichung = reader.GetFpString("darfrei");
                        verordnung.AutIdem = !reader.GetSafeValue<bool>("autidem");
                        verordnung.PackungsAnzahl = reader.GetFpInt("kenn");

                        string sText = reader.GetFpString("reztext");
                        if (!string.IsNullOrEmpty(sText))
                        {
                            // Each non-empty line of the prescription text is appended to Name
                            // followed by one space, so "A\r\nB" becomes the two lines joined with
                            // a space.
                            string[] saRezTxt = sText.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string zeile in saRezTxt)
                            {
                                medikation.Name = medikation.Name + zeile + " ";
                            }
                            medikation.Name.Trim();
                        }
                        // Unlike the PZN variant there is no dosage column here, so the drop flag
                        // alone decides IstDosierung and the marker text.
                        tmpDro = reader.GetSafeValue<bool>("dropdj");
                        verordnung.IstDosierung = !tmpDro;
                        if (!tmpDro)
                        {
                            verordnung.Dosierung = ">>Dj<<";
                        }
                        medikation.IdMerfachverordnung = verordnung.IdMerfachverordnung;
                    }

                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Lesen von erp_tvo", ex);
            }

            return medikation;
        }
        #endregion

        #region MedikationDaten
        /// <summary>
        /// Builds the complete RezeptDaten for one medication id from its erp_send row: memo
        /// columns are split into dictionaries, then the Gib* helpers build each part, and BG and
        /// multiple-prescription details are applied on top.
        /// </summary>
        public RezeptDaten LesenMedikationDaten(string medikationId)
        {
            RezeptDaten rezeptDaten = new RezeptDaten();
            try
            {
                String sqlStatement = "";
                string elNummer = "";
                string rezTyp = "";
                string snum = "";
                bool txt = false;
                bool mvo = false;
                string mvoId = "";
                // These stay null when no row is found; GibWert accepts a null dictionary and
                // returns "", so all helpers then yield empty objects.
                Dictionary<string, string> inhMemo = null;
                Dictionary<string, string> kopfMemo = null;
                Dictionary<string, string> moreMemo = null;
                Dictionary<string, string> arztMemo = null;
                Dictionary<string, string> teilMemo = null;
                IDataReader reader = null;

                using (OleDbConnection conn = GibConnection("eForm", "eRezept"))
                {
                    conn.Open();
                    sqlStatement = "SELECT erp__pat, erp__dat, txt, erp__inh, erp_kopf, erp_more, erp_arzt, erp_snum, ismvo, mvoid, erp_teil, reztyp FROM erp_send WHERE medid = ?";
                    reader = conn.ExecuteQueryWithParameters(sqlStatement, medikationId);
                    if (reader.Read())
                    {
                        elNummer = reader.GetFpString("erp__pat");
                        reader.GetFpDate("erp__dat");
                        rezTyp = reader.GetFpString("reztyp");
                        snum = reader.GetFpString("erp_snum");

                        rezeptDaten.IstTextRezept = reader.GetSafeValue<bool>("txt");
                        mvo = reader.GetSafeValue<bool>("ismvo");
                        mvoId = reader.GetFpString("mvoid");
                        inhMemo = ZerlegenMemo(reader.GetFpString("erp__inh"));
                        kopfMemo = ZerlegenMemo(reader.GetFpString("erp_kopf"));
                        moreMemo = ZerlegenMemo(reader.GetFpString("erp_more"));
                        arztMemo = ZerlegenMemo(reader.GetFpString("erp_arzt"));
                        teilMemo = ZerlegenMemo(reader.GetFpString("erp_teil"));
                    }

                    reader.Close();

                    // mvo can only be true after a row was read, so inhMemo is not null at this
                    // point; an empty content memo on a multiple-prescription row means the shared
                    // data is stored on the row whose medid equals the multiple-prescription id.
                    if (mvo && inhMemo.Count == 0)
                    {
                        // The teil memo is not reread here, so the part numbers and dates below
                        // always come from the row of the requested medication id.
                        sqlStatement = "SELECT erp__inh, erp_kopf, erp_more, erp_arzt FROM erp_send WHERE  medid = ?";
                        reader = conn.ExecuteQueryWithParameters(sqlStatement, mvoId);
                        if (reader.Read())
                        {
                            inhMemo = ZerlegenMemo(reader.GetFpString("erp__inh"));
                            kopfMemo = ZerlegenMemo(reader.GetFpString("erp_kopf"));
                            moreMemo = ZerlegenMemo(reader.GetFpString("erp_more"));
                            arztMemo = ZerlegenMemo(reader.GetFpString("erp_arzt"));
                        }
                        reader.Close();
                    }

                    // "A" selects the LANR_A_* keys for the issuing doctor and "B" the LANR_B_*
                    // keys for the responsible doctor.
                    rezeptDaten.Aussteller = GibArzt(arztMemo, "A");
                    Arzt verantwortlicher = GibArzt(arztMemo, "B");
                    // The responsible doctor is set only when an LANR was found; otherwise the
                    // property keeps its default.
                    if (verantwortlicher.Lanr != "")
                    {
                        rezeptDaten.Verantwortlicher = verantwortlicher;
                    }
                    // Practice and ASV data are taken from the doctor memo, not from a separate
                    // column.
                    rezeptDaten.Praxis = GibPraxis(arztMemo);
                    Asv asv = GibAsv(arztMemo);
                    if (asv.AsvNummer != "")
                    {
                        rezeptDaten.AsvDaten = asv;
                    }

                    rezeptDaten.Versicherter = GibPatient(kopfMemo, moreMemo);
                    // The patient number from column erp__pat is set after building, as GibPatient
                    // reads only the memos.
                    rezeptDaten.Versicherter.ElNummer = elNummer;

                    StatsusKennzeichenTyp statusKennzeichen;
                    rezeptDaten.PatientenInfo = GibPatientinfo(kopfMemo, moreMemo, rezTyp, out statusKennzeichen);
                    rezeptDaten.StatsusKennzeichen = statusKennzeichen;

                    // A "(bg)" mark in the snum column, in any letter case, turns the insurance
                    // type into Bg: the original IK moves to AlternativeIkNummer and the cost
                    // bearer IK replaces it when one is present.
                    if (!string.IsNullOrEmpty(snum) && snum.ToLower().Contains("(bg)"))
                    {
                        rezeptDaten.PatientenInfo.VersichertenArt = VersichertenArtTyp.Bg;
                        rezeptDaten.PatientenInfo.AlternativeIkNummer = rezeptDaten.PatientenInfo.IkNummer;
                        if (rezeptDaten.PatientenInfo.KostentraegerIkNummer != "")
                        {
                            rezeptDaten.PatientenInfo.IkNummer = rezeptDaten.PatientenInfo.KostentraegerIkNummer;
                        }
                    }

                    rezeptDaten.VerordnungDaten = GibVerordnung(inhMemo);
                    // The prescription object id is the medication id asked for, also for parts of
                    // a multiple prescription.
                    rezeptDaten.VerordnungDaten.ObjektId = medikationId;
                    DateTime tmp;
                    // Kopf_Datum is parsed with the current culture; an unparsable or missing
                    // value leaves AusstellungsDatum unset.
                    if (DateTime.TryParse(GibWert("Kopf_Datum", kopfMemo), out tmp))
                    {
                        rezeptDaten.VerordnungDaten.AusstellungsDatum = tmp;
                    }
                    rezeptDaten.IstSprechstundenBedarf = GibWert("Bedarf", inhMemo) == "J";
                    rezeptDaten.IstImpfstoff = GibWert("Impf", inhMemo) == "J";

                    if (mvo)
                    {
                        rezeptDaten.VerordnungDaten.IstMehrfachVerordnung = true;
                        rezeptDaten.VerordnungDaten.IdMerfachverordnung = mvoId;

                        decimal tmpMvo;
                        // Zaehler and Nenner give the current and the maximum part number, e.g.
                        // "2" and "4" for the second of four parts; values that are not decimals
                        // are skipped.
                        if (decimal.TryParse(GibWert("Zaehler", teilMemo), out tmpMvo))
                        {
                            rezeptDaten.VerordnungDaten.AktuelleMehrfachverordnung = tmpMvo;
                        }
                        if (decimal.TryParse(GibWert("Nenner", teilMemo), out tmpMvo))
                        {
                            rezeptDaten.VerordnungDaten.MaximaleMehrfachverordnung = tmpMvo;
                        }
                        // Start and end dates are set only when present and parsable.
                        string sMy = GibWert("Beginn", teilMemo);
                        if (!string.IsNullOrEmpty(sMy) && DateTime.TryParse(sMy, out tmp))
                        {
                            rezeptDaten.VerordnungDaten.StartMehrfachverordnung = tmp;
                        }
                        sMy = GibWert("Ende", teilMemo);
                        if (!string.IsNullOrEmpty(sMy) && DateTime.TryParse(sMy, out tmp))
                        {
                            rezeptDaten.VerordnungDaten.EndeMehrfachverordnung = tmp;
                        }
                    }
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Lesen von erp_send", ex);
            }

            return rezeptDaten;
        }

        /// <summary>
        /// Reads one doctor from the memo using the prefix "LANR_" plus typ, so typ "A" reads
        /// LANR_A, LANR_A_Fach, LANR_A_Name and so on.
        /// </summary>
        private Arzt GibArzt(Dictionary<string, string> arztMemo, string typ)
        {
            string mTmp = "LANR_" + typ;
            Arzt arzt = new Arzt();
            // Only the digits of the stored LANR are kept.
            arzt.Lanr = Hilfsfunktion.Instanz.GibNurZahlen(GibWert(mTmp, arztMemo));
            arzt.Berufsbezeichnung = GibWert(mTmp + "_Fach", arztMemo);
            arzt.Namen.Nachname = GibWert(mTmp + "_Name", arztMemo);
            arzt.Namen.Vorname = GibWert(mTmp + "_Vorname", arztMemo);
            arzt.Namen.Titel = GibWert(mTmp + "_Titel", arztMemo);
            arzt.Namen.NachnameZusatz = GibWert(mTmp + "_NZusatz", arztMemo);
            arzt.Namen.NachnameVorsatz = GibWert(mTmp + "_Vorsatz", arztMemo);
            string typTmp = GibWert(mTmp + "_Typ", arztMemo);
            if (typTmp != "")
            {
                // A one-digit type is zero-padded, so "3" becomes "03" and maps to
                // ArztInWeiterbildung; values outside "00"–"04" leave Typ at its default.
                if (typTmp.Length == 1)
                {
                    typTmp = "0" + typTmp;
                }
                switch (typTmp)
                {
                    case "00":
                        arzt.Typ = ArztTyp.Arzt;
                        break;
                    case "01":
                        arzt.Typ = ArztTyp.Zahnarzt;
                        break;
                    case "02":
                        arzt.Typ = ArztTyp.Hebamme;
                        break;
                    case "03":
                        arzt.Typ = ArztTyp.ArztInWeiterbildung;
                        break;
                    case "04":
                        arzt.Typ = ArztTyp.VertreterArzt;
                        break;
                }
            }

            return arzt;
        }

        /// <summary>
        /// Maps the J/N flags of the content memo onto a new Verordnung; only the value "J" counts
        /// as set.
        /// </summary>
        private Verordnung GibVerordnung(Dictionary<string, string> inhMemo)
        {
            Verordnung verordnung = new Verordnung();
            verordnung.IstBvg = GibWert("BVG", inhMemo) == "J";
            verordnung.IstNotdienstGebuehr = GibWert("Noctu", inhMemo) == "J";
            // The accident checks run in order, so when several flags are "J" the last one wins:
            // BK over ArbUnf over Unfall.
            if (GibWert("Unfall", inhMemo) == "J")
            {
                verordnung.UnfallKennzeichen = UnfallKennzeichenTyp.Unfall;
            }
            if (GibWert("ArbUnf", inhMemo) == "J")
            {
                verordnung.UnfallKennzeichen = UnfallKennzeichenTyp.Arbeitsunfall;
            }
            if (GibWert("BK", inhMemo) == "J")
            {
                verordnung.UnfallKennzeichen = UnfallKennzeichenTyp.Berufskrankheit;
            }
            // Likewise "Pflicht" overrides "Frei" when both are "J"; with neither set
            // ZahlungsStatus keeps its default.
            if (GibWert("Frei", inhMemo) == "J")
            {
                verordnung.ZahlungsStatus = ZahlungsStatusTyp.Befreit;
            }
            if (GibWert("Pflicht", inhMemo) == "J")
            {
                verordnung.ZahlungsStatus = ZahlungsStatusTyp.Gebuehrenpflichtig;
            }
            DateTime tmp;
            // An empty or unparsable accident day leaves UnfallTag unset.
            string sTmp = GibWert("Unf_Tag", inhMemo);
            if (sTmp != "" && DateTime.TryParse(sTmp, out tmp))
            {
                verordnung.UnfallTag = tmp;
            }
            verordnung.UnfallBetrieb = GibWert("Unf_Betrieb", inhMemo);
            verordnung.Bemerkung = GibWert("Abgabe", inhMemo);

            return verordnung;
        }

        /// <summary>
        /// Builds the practice from the BSNR_* keys; the country value is passed through
        /// GibKennzeichen before it is stored.
        /// </summary>
        private Organisation GibPraxis(Dictionary<string, string> praxisMemo)
        {
            return new Organisation()
            {
                Bsnr = GibWert("BSNR", praxisMemo),
                Name = GibWert("BSNR_Praxis", praxisMemo),
                Anschrift =
                    {
                        Strasse = GibWert("BSNR_Str", praxisMemo),
                        Hausnummer = GibWert("BSNR_HNr", praxisMemo),
                        Land = Hilfsfunktion.Instanz.GibKennzeichen(GibWert("BSNR_Land", praxisMemo)),
                        Plz = GibWert("BSNR_Plz", praxisMemo),
                        Ort = GibWert("BSNR_Ort", praxisMemo)
                    },
                Telefon = GibWert("BSNR_Tel", praxisMemo),
                Fax = GibWert("BSNR_Fax", praxisMemo),
                Email = GibWert("BSNR_Mail", praxisMemo)
            };
        }

        /// <summary>
        /// Only the ASV team number is read; the caller attaches the result only when it is not
        /// empty.
        /// </summary>
        private Asv GibAsv(Dictionary<string, string> asvMemo)
        {
            return new Asv()
            {
                AsvNummer = GibWert("ASV_Team", asvMemo)
            };
        }

        /// <summary>
        /// Builds the patient in layers: kopf memo values first, then non-empty Pat_* values from
        /// the more memo override them, then either the eGK street address or, if there is no
        /// eGK_Ort, the eGK post-box address overrides again.
        /// </summary>
        private Patient GibPatient(Dictionary<string, string> kopfMemo, Dictionary<string, string> moreMemo)
        {
            Patient pat = new Patient();
            pat.AmtlicheAdresse.Typ = AdresseTyp.Beides;
            pat.Namen.Nachname = GibWert("Kopf_Name", kopfMemo);
            pat.Namen.Vorname = GibWert("Kopf_Vorname", kopfMemo);
            pat.Geburtstag = GibWert("Kopf_Geboren", kopfMemo);
            pat.AmtlicheAdresse.Strasse = GibWert("Kopf_Strasse", kopfMemo);
            pat.AmtlicheAdresse.Ort = GibWert("Kopf_Ort", kopfMemo);

            string sTmp = GibWert("Kopf_VersNr", kopfMemo);
            if (sTmp != "")
            {
                // A number of exactly ten characters starting with a letter is stored as GKV
                // number, e.g. "A123456789"; anything else, such as "123456789", goes to
                // KvkNummer.
                if (char.IsLetter(sTmp[0]) && sTmp.Length == 10)
                {
                    pat.GkvNummer = sTmp;
                }
                else
                {
                    pat.KvkNummer = sTmp;
                }
            }

            pat.Namen.Titel = GibWert("Pat_Tit", moreMemo);
            sTmp = GibWert("Pat_Vorn", moreMemo);
            if (sTmp != "")
            {
                pat.Namen.Vorname = sTmp;
            }
            pat.Namen.NachnameZusatz = GibWert("Pat_NZusatz", moreMemo);
            pat.Namen.NachnameVorsatz = GibWert("Pat_NVorsatz", moreMemo);
            sTmp = GibWert("Pat_Str", moreMemo);
            if (sTmp != "")
            {
                pat.AmtlicheAdresse.Strasse = sTmp;
            }
            sTmp = GibWert("Pat_HNr", moreMemo);
            if (sTmp != "")
            {
                pat.AmtlicheAdresse.Hausnummer = sTmp;
            }
            // Country and postcode are taken from the Pat_* keys unconditionally, even when empty,
            // unlike the other Pat_* fields.
            pat.AmtlicheAdresse.Land = Hilfsfunktion.Instanz.GibKennzeichen(GibWert("Pat_Land", moreMemo));
            pat.AmtlicheAdresse.Plz = GibWert("Pat_PLZ", moreMemo);
            sTmp = GibWert("Pat_Ort", moreMemo);
            if (sTmp != "")
            {
                pat.AmtlicheAdresse.Ort = sTmp;
            }
            // A non-empty eGK_Ort selects the street address from the card; its postcode, country,
            // street and house number override only when non-empty, while Zusatz is always
            // assigned.
            sTmp = GibWert("eGK_Ort", moreMemo);
            if (sTmp != "")
            {
                pat.AmtlicheAdresse.Ort = sTmp;
                sTmp = GibWert("eGK_PLZ", moreMemo);
                if (sTmp != "")
                {
                    pat.AmtlicheAdresse.Plz = sTmp;
                }
                sTmp = GibWert("eGK_Land", moreMemo);
                if (sTmp != "")
                {
                    pat.AmtlicheAdresse.Land = Hilfsfunktion.Instanz.GibKennzeichen(sTmp);
                }
                sTmp = GibWert("eGK_Str", moreMemo);
                if (sTmp != "")
                {
                    pat.AmtlicheAdresse.Strasse = sTmp;
                }
                sTmp = GibWert("eGK_HNr", moreMemo);
                if (sTmp != "")
                {
                    pat.AmtlicheAdresse.Hausnummer = sTmp;
                }
                pat.AmtlicheAdresse.Zusatz = GibWert("eGK_Zusatz", moreMemo);
            }
            else
            {
                // Without an eGK street town, a post-box town switches the address to the post box
                // with its own postcode and country.
                sTmp = GibWert("eGK_PFOrt", moreMemo);
                if (sTmp != "")
                {
                    pat.AmtlicheAdresse.Ort = sTmp;
                    sTmp = GibWert("eGK_PFPLZ", moreMemo);
                    if (sTmp != "")
                    {
                        pat.AmtlicheAdresse.Plz = sTmp;
                    }
                    sTmp = GibWert("eGK_PFLand", moreMemo);
                    if (sTmp != "")
                    {
                        pat.AmtlicheAdresse.Land = Hilfsfunktion.Instanz.GibKennzeichen(sTmp);
                    }
                    pat.AmtlicheAdresse.Postfach = GibWert("eGK_PF", moreMemo);
                }
            }

            return pat;
        }

        /// <summary>
        /// Derives insurance data from the kopf and more memos; DMP, person group and insured
        /// status come from Pat_* keys first and fall back to fixed positions of the Kopf_Status
        /// string when that string has more than nine characters.
        /// </summary>
        private AllgemeineAngaben GibPatientinfo(Dictionary<string, string> kopfMemo, Dictionary<string, string> moreMemo, string rezTyp, out StatsusKennzeichenTyp statusKennzeichen)
        {
            AllgemeineAngaben info = new AllgemeineAngaben();

            // Reimbursement type "G" gives Selbstzahler, "P" gives GkvSelbstzahler and any other
            // value keeps Gkv.
            info.VersichertenArt = VersichertenArtTyp.Gkv;
            if (rezTyp == "G")
            {
                info.VersichertenArt = VersichertenArtTyp.Selbstzahler;
            }
            if (rezTyp == "P")
            {
                info.VersichertenArt = VersichertenArtTyp.GkvSelbstzahler;
            }

            string sStatus = GibWert("Kopf_Status", kopfMemo);
            info.IkNummer = GibWert("Kopf_IK", kopfMemo);
            info.KostentraegerIkNummer = GibWert("Kopf_KTIK", kopfMemo);
            info.IkBeschreibung = GibWert("Kopf_Kasse", kopfMemo);
            info.Wop = GibWert("Kopf_WOP", kopfMemo);
            string sTmp = GibWert("Pat_DMP", moreMemo);
            // Fallback positions in Kopf_Status: index 0 for the insured status, 2–3 for the
            // person group, 5–6 for DMP and 8–9 for the status mark; "1004005001" yields Mitglied,
            // SOZ, Asthma and Asv.
            if (sTmp == "" && sStatus.Length > 9)
            {
                sTmp = sStatus.Substring(5, 2);
            }
            // Codes not listed leave DmpKennzeichen at its default.
            switch (sTmp)
            {
                case "00":
                    info.DmpKennzeichen = DmpTyp.NichtGesetzt;
                    break;
                case "01":
                    info.DmpKennzeichen = DmpTyp.DM2;
                    break;
                case "02":
                    info.DmpKennzeichen = DmpTyp.BRK;
                    break;
                case "03":
                    info.DmpKennzeichen = DmpTyp.KHK;
                    break;
                case "04":
                    info.DmpKennzeichen = DmpTyp.DM1;
                    break;
                case "05":
                    info.DmpKennzeichen = DmpTyp.Asthma;
                    break;
                case "06":
                    info.DmpKennzeichen = DmpTyp.COPD;
                    break;
                case "07":
                    info.DmpKennzeichen = DmpTyp.HI;
                    break;
                case "08":
                    info.DmpKennzeichen = DmpTyp.Depression;
                    break;
                case "09":
                    info.DmpKennzeichen = DmpTyp.Ruckenschmerz;
                    break;
                case "10":
                    info.DmpKennzeichen = DmpTyp.Rheuma;
                    break;
                case "11":
                    info.DmpKennzeichen = DmpTyp.Osteoporose;
                    break;
            }

            sTmp = GibWert("Pat_PGr", moreMemo);
            if (sTmp == "" && sStatus.Length > 9)
            {
                sTmp = sStatus.Substring(2, 2);
            }
            // Codes not listed leave Personengruppe at its default.
            switch (sTmp)
            {
                case "00":
                    info.Personengruppe = PersonengruppeTyp.NichtGesetzt;
                    break;
                case "09":
                    info.Personengruppe = PersonengruppeTyp.ASY;
                    break;
                case "06":
                    info.Personengruppe = PersonengruppeTyp.BVG;
                    break;
                case "04":
                    info.Personengruppe = PersonengruppeTyp.SOZ;
                    break;
                case "07":
                    info.Personengruppe = PersonengruppeTyp.SVA1;
                    break;
                case "08":
                    info.Personengruppe = PersonengruppeTyp.SVA2;
                    break;

            }
            sTmp = GibWert("Pat_VPK", moreMemo);
            if (sTmp == "" && sStatus.Length > 9)
            {
                sTmp = sStatus.Substring(0, 1);
            }
            // Only "1", "3" and "5" are mapped; other values leave VersichertenStatus unchanged.
            switch (sTmp)
            {
                case "1":
                    info.VersichertenStatus = VersichertenStatusTyp.Mitglied;
                    break;
                case "3":
                    info.VersichertenStatus = VersichertenStatusTyp.Familie;
                    break;
                case "5":
                    info.VersichertenStatus = VersichertenStatusTyp.Rentner;
                    break;
            }

            sTmp = GibWert("Pat_VEnde", moreMemo);
            if (sTmp != "")
            {
                // The end date is given in the eight-digit year-month-day form that
                // DateFromIso8601 expects.
                info.VersicherungsEnde = DateFromIso8601(sTmp);
            }

            // The out value starts as Ohne so it is always assigned, also when the status string
            // is short or its code is not listed.
            statusKennzeichen = StatsusKennzeichenTyp.Ohne;
            if (sStatus.Length > 8)
            {
                switch (sStatus.Substring(8, 2))
                {
                    case "00":
                        statusKennzeichen = StatsusKennzeichenTyp.Ohne;
                        break;
                    case "01":
                        statusKennzeichen = StatsusKennzeichenTyp.Asv;
                        break;
                    case "04":
                        statusKennzeichen = StatsusKennzeichenTyp.Entlassung;
                        break;
                    case "07":
                        statusKennzeichen = StatsusKennzeichenTyp.Tss;
                        break;
                    case "10":
                        statusKennzeichen = StatsusKennzeichenTyp.Ersatzverordnung;
                        break;
                    case "11":
                        statusKennzeichen = StatsusKennzeichenTyp.AsvErsatzverordnung;
                        break;
                    case "14":
                        statusKennzeichen = StatsusKennzeichenTyp.EntlassungErsatzverordnung;
                        break;
                    case "17":
                        statusKennzeichen = StatsusKennzeichenTyp.TssErsatzverordnung;
                        break;
                }
            }

            return info;
        }

        /// <summary>
        /// Splits a memo into a dictionary: lines are separated by CR LF, lines starting with "["
        /// are skipped, and each remaining line is split at "=" into an upper-cased key and a
        /// value.
        /// </summary>
        private Dictionary<string, string> ZerlegenMemo(string memo)
        {
            Dictionary<string, string> tmp = new Dictionary<string, string>();

            if (memo != null)
            {
                string[] saWerte = memo.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string sWert in saWerte)
                {
                    if (sWert.Substring(0, 1) != "[")
                    {
                        // Empty pieces are dropped, so "Leer=" yields key "LEER" with value "",
                        // and "A=b=c" keeps only "b" as the value of "A".
                        string[] posWert = sWert.Split(new char[] { '=' }, StringSplitOptions.RemoveEmptyEntries);
                        if (posWert.Length > 0)
                        {
                            string key = posWert[0].ToUpper();
                            string wert = "";
                            if (posWert.Length > 1)
                            {
                                wert = posWert[1];
                            }
                            // On duplicate keys, compared after upper-casing, the first line wins
                            // and later ones are ignored.
                            if (!tmp.ContainsKey(key))
                            {
                                tmp.Add(key, wert);
                            }
                        }
                    }
                }
            }

            return tmp;
        }

        /// <summary>
        /// Completes an issuer's LANR, title and specialty from the system tables; an issuer
        /// without surname is left untouched and no database is opened.
        /// </summary>
        public void EintragenAusstellerDaten(Aussteller aussteller)
        {
            if (aussteller.Namen.Nachname == "")
            {
                return;
            }

            try
            {
                String sqlStatement = "";
                IDataReader reader = null;
                bool found = false;

                // The "Sys" folder is not in the client list, so this database is shared by all
                // clients.
                using (OleDbConnection conn = GibConnection("Sys", ""))
                {
                    conn.Open();
                    // First attempt: el_ibs by surname and first name; the first matching row is
                    // used.
                    sqlStatement = "SELECT bs__tit, bs_lanr, bs_fach FROM el_ibs WHERE bs_name = ? AND bs_vorn = ?";
                    reader = conn.ExecuteQueryWithParameters(sqlStatement, aussteller.Namen.Nachname, aussteller.Namen.Vorname);
                    if (reader.Read())
                    {
                        aussteller.Lanr = reader.GetFpString("bs_lanr");
                        aussteller.Namen.Titel = reader.GetFpString("bs__tit");
                        aussteller.Fachgebiet = reader.GetFpString("bs_fach");
                        found = true;
                    }
                    reader.Close();

                    // Second attempt: el_ibs by surname alone, only if the first query found
                    // nothing.
                    if (!found)
                    {
                        sqlStatement = "SELECT bs__tit, bs_lanr, bs_fach FROM el_ibs WHERE bs_name = ?";
                        reader = conn.ExecuteQueryWithParameters(sqlStatement, aussteller.Namen.Nachname);
                        if (reader.Read())
                        {
                            aussteller.Lanr = reader.GetFpString("bs_lanr");
                            aussteller.Namen.Titel = reader.GetFpString("bs__tit");
                            aussteller.Fachgebiet = reader.GetFpString("bs_fach");
                            found = true;
                        }
                        reader.Close();
                    }

                    // Last attempt: el_inst by surname and first name; if this also fails the
                    // issuer keeps its previous values.
                    if (!found)
                    {
                        sqlStatement = "SELECT nst__tit, nst_lanr, nst_fach FROM el_inst WHERE nst_name = ? AND nst_vorn = ?";
                        reader = conn.ExecuteQueryWithParameters(sqlStatement, aussteller.Namen.Nachname, aussteller.Namen.Vorname);
                        if (reader.Read())
                        {
                            aussteller.Lanr = reader.GetFpString("nst_lanr");
                            aussteller.Namen.Titel = reader.GetFpString("nst__tit");
                            aussteller.Fachgebiet = reader.GetFpString("nst_fach");
                            found = true;
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                throw new ElDatenException("Ausnahme beim Lesen der Ausstellerdaten", ex);
            }
        }

        /// <summary>
        /// Looks a key up case-insensitively by upper-casing it, matching the upper-cased keys that
        /// ZerlegenMemo stores; a missing key or a null dictionary gives "".
        /// </summary>
        private string GibWert(string key, Dictionary<string, string> memoWerte)
        {
            string wert = "";

            key = key.ToUpper();
            if (memoWerte != null && memoWerte.ContainsKey(key))
            {
                wert = memoWerte[key];
            }

            return wert;
        }

        /// <summary>
        /// Returns an unopened connection; callers open it and dispose it through using. A
        /// non-empty subpath is appended below the folder.
        /// </summary>
        private OleDbConnection GibConnection(string ordner, string unterPfad = "")
        {
            string tmp = GibDbPfad(ordner);
            if (unterPfad != "")
            {
                tmp = Path.Combine(tmp, unterPfad);
            }
            return new OleDbConnection(
                "Provider=VFPOLEDB.1;Data Source=" +
                tmp +
                ";Collating Sequence=GENERAL;Cache Authentication=False");
        }

        /// <summary>
        /// Appends the client code to client-specific folders unless the client is "A": ElPfad
        /// "C:\el", folder "data" and client "B" give "C:\el\dataB", client "A" gives "C:\el\data".
        /// </summary>
        private string GibDbPfad(string ordner)
        {
            string tmp = Path.Combine(ElPfad, ordner);
            if (_mandantenOrdner.Contains(ordner.ToLower()) && Mandant != "A")
            {
                tmp = tmp + Mandant;
            }

            return tmp;
        }

        /// <summary>
        /// Converts an eight-character year-month-day string into a date; any other length, or
        /// null, returns DateTime.MinValue.
        /// </summary>
        public DateTime DateFromIso8601(string s)
        {
            if (string.IsNullOrEmpty(s) || s.Length != 8)
            {
                return DateTime.MinValue;
            }
            string tag = s.Substring(6, 2);
            // A "00" day or month is replaced by "01", so a value with unknown month and day
            // becomes the first of January of that year.
            if (tag == "00")
            {
                tag = "01";
            }
            string monat = s.Substring(4, 2);
            if (monat == "00")
            {
                monat = "01";
            }
            string jahr = s.Substring(0, 4);
            DateTime result;
            // The parts are reassembled as day-month-year and parsed with DateTime.TryParse under
            // the current culture; a failed parse returns DateTime.MinValue.
            if (DateTime.TryParse(tag + "-" + monat + "-" + jahr, out result))
            {
                return result;
            }
            return DateTime.MinValue;
        }
        #endregion
    }
}
