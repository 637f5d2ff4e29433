/*
 * Keeps a snapshot of the certificate and password data that went into the client module's binary
 * files and reports which parts differ from the current settings. The Setzen methods fill the
 * snapshot. SchreibenDatei stores it as encrypted key=value text, and LesenDatei restores it
 * through the same Cipher, replacing all earlier state. VergleichenDateien compares the snapshot
 * with the current connector and client module data and returns combined flags for connector,
 * client module and TI certificate differences.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using Prilaria.AccountManager.Helper;
namespace Prilaria.AccountManager.Bo
{
    class VergleichBinaer
    {
        public VergleichBinaer()
        {
            // The same reset is used here and before reading a file, so reading replaces the state
            // instead of merging into it.
            Loeschen();
        }


        #region private Methoden
        private void Loeschen()
        {
            MailZertifikat = "";
            MailZertifikatPasswort = new Passwort();
            MasterPasswort = new Passwort();
            Konnektoren = new Dictionary<int, KonnektorZertifikatDaten>();
            IstTiZertifikat = false;
        }
        #endregion

        #region private Eigenschaften
        private string MailZertifikat { get; set; }
        private Passwort MailZertifikatPasswort { get; set; }
        private Passwort MasterPasswort { get; set; }
        /// <summary>
        /// Connector certificate data is kept by connector id, with one entry per id.
        /// </summary>
        private Dictionary<int, KonnektorZertifikatDaten> Konnektoren { get; set; }
        private bool IstTiZertifikat { get; set; }

        public void SetzenMailZertifikat(string zertifikatPfad, Passwort passwort)
        {
            MailZertifikat = zertifikatPfad;
            // Only the password text is copied into this object's own Passwort. The default
            // istInitWert keeps its change flag false.
            MailZertifikatPasswort.SetzenPasswort(passwort.Wert);
        }

        public void SetzenMasterPasswort(Passwort passwort)
        {
            MasterPasswort.SetzenPasswort(passwort.Wert);
        }

        public void SetzenKonnektorZertifikat(int konnektorId, string serverZertfikat, string clientZertifikat, 
                                              Passwort clientPasswort )
        {
            KonnektorZertifikatDaten konnektorZertifikat = new KonnektorZertifikatDaten();
            konnektorZertifikat.ServerZertifikat = serverZertfikat;
            konnektorZertifikat.ClientZertifikat = clientZertifikat;
            // Only the plain password text of the connector is stored, not the Passwort object.
            konnektorZertifikat.ClientZertifikatPasswort =clientPasswort.Wert;
            // The indexer replaces an existing entry with the same id instead of throwing.
            Konnektoren[konnektorId] = konnektorZertifikat;



        }

        public void SetzenTiZertifikat(bool istGesetzt)
        {
            IstTiZertifikat = istGesetzt;
        }



        #endregion
        #region Public Memberdefinition

        #region VergleichenDateien
        /// <summary>
        /// vergleicht zwei Zertifikatdateien
        /// @param    konnektoren         : die Konnektorendaten 
        ///           clientModul         : die Clientmoduldaten
        ///           istTiZertifikat     : ist in TI ein MailZertifikat vorhanden
        /// @return   VergleichBinaerErgebnis [gibt an welche Daten verschieden sind]
        /// </summary>
        public VergleichBinaerErgebnis VergleichenDateien(List<KonnektorDaten> konnektoren, ClientModulDaten clientModul, bool istTiZertifikatVorhanden)
        {
            // Differences are added with a bitwise OR, so one result can report several kinds at
            // once.
            VergleichBinaerErgebnis ergebnis = VergleichBinaerErgebnis.IstGleich;
            // Konnektorendaten vergleichen
            foreach (KonnektorDaten konnektor in konnektoren)
            {
                // Konnektorergebnis
                VergleichBinaerErgebnis konnektorErgebnis = VergleichBinaerErgebnis.IstGleich;
                // A current connector that is missing from the snapshot counts as different.
                if (Konnektoren.ContainsKey(konnektor.KonnektorId))
                {
                    KonnektorZertifikatDaten daten = Konnektoren[konnektor.KonnektorId];
                    if (daten.ClientZertifikatPasswort != konnektor.ClientZertifikatPasswort.Wert)
                    {
                        konnektorErgebnis = VergleichBinaerErgebnis.KonnektorUngleich;
                    }
                    if (daten.ClientZertifikat != konnektor.ClientZertifikat)
                    {
                        konnektorErgebnis = VergleichBinaerErgebnis.KonnektorUngleich;
                    }
                    if (daten.ServerZertifikat != konnektor.KonnektorZertifikat)
                    {
                        konnektorErgebnis = VergleichBinaerErgebnis.KonnektorUngleich;
                    }
                }
                else
                {
                    konnektorErgebnis = VergleichBinaerErgebnis.KonnektorUngleich;
                }
                if (konnektorErgebnis == VergleichBinaerErgebnis.KonnektorUngleich)
                {
                    ergebnis = ergebnis | VergleichBinaerErgebnis.KonnektorUngleich;
                    // The first differing connector ends the loop. Connectors that are only in the
                    // snapshot and not in the current list are not checked.
                    break;
                }
            }
            // Clientmoduldaten vergleichen
            if (clientModul.ClientModulZertifikat != MailZertifikat)
            {
                ergebnis = ergebnis | VergleichBinaerErgebnis.ClientmodulUngleich;
            }
            if (clientModul.ClientModulZertifikatPasswort.Wert != MailZertifikatPasswort.Wert)
            {
                ergebnis = ergebnis | VergleichBinaerErgebnis.ClientmodulUngleich;
            }
            if (clientModul.MasterPasswort.Wert != MasterPasswort.Wert)
            {
                ergebnis = ergebnis | VergleichBinaerErgebnis.ClientmodulUngleich;
            }
            // The TI certificate flag differs when its presence now does not match the snapshot.
            if (istTiZertifikatVorhanden != IstTiZertifikat)
            {
                ergebnis = ergebnis | VergleichBinaerErgebnis.TiZertifikatUngleich;
            }
            return ergebnis;
        }
        #endregion


        #region SchreibenDatei
        /// <summary>
        /// schreibt die Vergleichsdaten der binären Dateien in eine Datei
        /// @param    vergleichPfad : der Name
        ///           
        /// </summary>
        public void SchreibenDatei(string vergleichPfad)
        {
            string daten = this.ErstellenText();
            Cipher cipher = new Cipher();
            // The whole key=value text is encrypted as one string. LesenDatei must use the
            // matching EntschluesselnPasswort to read it back.
            string verschluesselteDaten = cipher.VerschluesselnPasswort(daten);

            // Creates the folder if needed. Path.GetDirectoryName returns null for a root path
            // and an empty string for a bare file name; then no folder is created.
            string ordner = Path.GetDirectoryName(vergleichPfad);
            if (!string.IsNullOrEmpty(ordner))
            {
                Directory.CreateDirectory(ordner);
            }
            // WriteAllText overwrites a file that already exists.
            File.WriteAllText(vergleichPfad, verschluesselteDaten);


        }
        #endregion

        #region LesenDatei
        /// <summary>
        /// liest die Daten der binären Dateien aus einer Datei
        /// @param    vergleichPfad : der Name
        ///           
        /// </summary>
        public void LesenDatei(string vergleichPfad)
        {
            // The file must exist, since ReadAllText throws otherwise. The decrypted text is
            // parsed line by line into the snapshot.
            string verschluesselteDaten = File.ReadAllText(vergleichPfad);
            Cipher cipher = new Cipher();
            string daten = cipher.EntschluesselnPasswort(verschluesselteDaten);
            this.SetzenDatenAusText(daten);
        }
        #endregion

        #region ErstellenText
        /// <summary>
        /// erstellt die Daten für Text-string
        /// @param    
        /// @return   
        /// </summary>
        private string ErstellenText()
        {
            StringBuilder builder = new StringBuilder();
            // Connector ids are joined with '#', and each id is appended to its three keys. For
            // example, ids 1 and 4 give "KonnektorID=1#4", "ServerZertifikat1=..." and
            // "ServerZertifikat4=...".
            builder.AppendLine("KonnektorID=" + string.Join<int>("#", Konnektoren.Keys));
            foreach (KeyValuePair<int, KonnektorZertifikatDaten> konnektor in Konnektoren)
            {
                builder.AppendLine("ServerZertifikat" + konnektor.Key.ToString() +"="+ konnektor.Value.ServerZertifikat);
                builder.AppendLine("ClientZertifikat" + konnektor.Key.ToString() + "=" + konnektor.Value.ClientZertifikat);
                builder.AppendLine("ClientZertifikatPasswort" + konnektor.Key.ToString() + "=" + konnektor.Value.ClientZertifikatPasswort);

            }

            builder.AppendLine("MailZertifikat="+MailZertifikat);
            builder.AppendLine("MailZertifikatPasswort=" + MailZertifikatPasswort.Wert);
            builder.AppendLine("MasterPasswort=" + MasterPasswort.Wert);
            // The flag is written as Ja or Nein. SetzenDatenAusText treats only "Ja" as true.
            if (IstTiZertifikat)
            {
                builder.AppendLine("TIZertifikat=Ja" );
            }
            else
            {
                builder.AppendLine("TIZertifikat=Nein");
            }
            return builder.ToString();
        }
        #endregion


        #region SetzenDatenAusText
        /// <summary>
        /// setzt die Daten der binären Dateien aus einer String
        /// @param    text : der zu übernehmende text
        ///           
        /// </summary>
        private void SetzenDatenAusText(string text)
        {
            this.Loeschen();
            Dictionary<string,string> memoText = ZerlegenMemo(text);
            // Empty parts are removed, so a file with no connectors, whose line reads
            // "KonnektorID=", adds none. int.Parse throws if an id is not a number.
            foreach(string konnektorId in GibWert("KonnektorID",memoText).Split(new char[]{'#'}, StringSplitOptions.RemoveEmptyEntries))
            {
                string serverZertifikat = GibWert("ServerZertifikat" + konnektorId,memoText);
                string clientZertifikat = GibWert("ClientZertifikat" + konnektorId, memoText);
                string clientZertifikatPasswort = GibWert("ClientZertifikatPasswort" + konnektorId, memoText);
                this.SetzenKonnektorZertifikat(int.Parse(konnektorId), serverZertifikat, clientZertifikat, new Passwort(clientZertifikatPasswort));
            }

            string mailZertifikat = GibWert("MailZertifikat" ,memoText );
            string mailZertifikatPasswort =  GibWert("MailZertifikatPasswort", memoText );
            // Keys missing from the text are read as empty strings, so an incomplete file leaves
            // empty certificate and password values.
            this.SetzenMailZertifikat(mailZertifikat , new Passwort(mailZertifikatPasswort ));
            string masterPasswort =  GibWert("MasterPasswort", memoText );
            this.SetzenMasterPasswort(new Passwort(masterPasswort ));
            string tiZertifikat =  GibWert("TIZertifikat", memoText );
            this.SetzenTiZertifikat(tiZertifikat == "Ja" );
        }

        /// <summary>
        /// zerlegt den Inhalt eines Memos in eine Liste
        /// @param        memo             :  das zu zerlegende Memo
        ///                                  das Memozeilen im Menoformat Schlüssel=Wert
        /// @return       gibt den Wert zu einem key zurück
        /// </summary>
        private Dictionary<string, string> ZerlegenMemo(string memo)
        {

            Dictionary<string, string> erg = new Dictionary<string, string>();
            if (memo != null)
            {
                // Lines are split on Environment.NewLine, which matches what AppendLine wrote in
                // ErstellenText, and empty lines are skipped.
                foreach (string zeile in memo.Split(new string[] { System.Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // The line is split at the first '=' only, so a value that contains '=' stays
                    // whole. "MasterPasswort=ab=c" yields the key MasterPasswort and the value
                    // "ab=c". A line like "MailZertifikat=" yields one part and an empty value.
                    string[] span = zeile.Split(new char[] { '=' }, 2,
                                                StringSplitOptions.RemoveEmptyEntries);
                    if (span.Length > 0)
                    {
                        string key = span[0];
                        string wert = "";
                        if (span.Length > 1)
                        {
                            wert = span[1];
                        }
                        // When a key appears more than once, the first value wins.
                        if (!erg.ContainsKey(key))
                        {
                            erg.Add(key, wert);
                        }
                    }
                }
            }
            return erg;
        }
        #endregion

        #region GibWertMemo
        /// <summary>
        /// gibt den Wert einer aus einem Memo erstellten Liste zurück
        /// @param        key             :  der Eintrag aus dem der Wert zurückgegeben werden soll 
        ///               memoWerte       : die Memozeilen
        /// </summary>
        private string GibWert(string key, Dictionary<string,string> memoWerte)
        {
            // A missing key or a null list gives an empty string rather than an exception.
            string wert = "";
            if (memoWerte != null && memoWerte.ContainsKey(key))
            {
                wert = memoWerte[key];
            }
            return wert;
        }
        #endregion


        #region interne-Klasse
        /// <summary>
        /// Holds the data of one connector in the snapshot, with the password as plain text.
        /// </summary>
        private class KonnektorZertifikatDaten
        {
            public string ServerZertifikat { get; set; }
            public string ClientZertifikat { get; set; }
            public string ClientZertifikatPasswort { get; set; }
        }
        #endregion
        #endregion
    }
}
