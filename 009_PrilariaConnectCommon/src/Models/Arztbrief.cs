/*
 * The first eleven members are plain auto-properties. The rest read and write string entries in
 * the SlProperties store held by Props, under fixed keys such as "Titel" or "Versendet". Flags are
 * stored as "J" or "N", the send time in the "s" pattern, and attachments as a count plus numbered
 * entries. Getters fall back to "", false, null, "KIM" or an empty list when an entry is missing.
 */
using System;
using System.Collections.Generic;
using Prilaria.Common;

namespace Prilaria.Connect.Common.Models
{
    public class Arztbrief
    {
        /// <summary>
        /// Interne ID des Patienten im Verzeichnis PATIENT
        /// </summary>
        public string PatNr { get; set; }

        /// <summary>
        /// Dateiname des Arztbriefes im XHTML-Format
        /// </summary>
        public string Datei { get; set; }

        /// <summary>
        /// Datum und Uhrzeit des Arztbriefes
        /// </summary>
        public DateTime Datum { get; set; }

        /// <summary>
        /// Kürzel für den Vorlagennamenin der Winword-Arztbriefvorlage
        /// </summary>
        public string Typ { get; set; }

        /// <summary>
        /// LANR des Senders
        /// </summary>
        public string SenderLanr { get; set; }

        /// <summary>
        /// LANR des Empfängers
        /// </summary>
        public string EmpfaengerLanr { get; set; }

        /// <summary>
        /// E-Mail Adresse (HubAdresse des Empfänger)
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// Text des Arztbriefes
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// Id des Portalprofiles welches für den Versand verwendet wert
        /// </summary>
        public string Profil { get; set; }

        /// <summary>
        /// Eindeutige Arztnummer nach eArztbriefspez. Version 2 Zeichenanz. 5
        /// </summary>
        public string ArztNr { get; set; }

        /// <summary>
        /// Interne Id für die Datenbank (Generiert)
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// Returns "" when Props is null or has no "Titel" entry. The setter does nothing when
        /// Props is null.
        /// </summary>
        public string Titel
        {
            get
            {
                if (Props != null)
                    return Props.GetProperty("Titel") ?? "";

                return "";
            }
            set
            {
                if (Props != null)
                    Props.SetProperty("Titel", value);
            }
        }

        /// <summary>
        /// Writes pass through SlUtils.InsertElLinebreak and reads through
        /// SlUtils.RemoveElLinebreak. The ?? "" applies to whatever RemoveElLinebreak returns,
        /// including when Props is null.
        /// </summary>
        public string Beschreibung
        {
            get
            {
                return SlUtils.RemoveElLinebreak(Props?.GetProperty("Beschreibung")) ?? "";
            }
            set
            {
                if (Props != null)
                    Props.SetProperty("Beschreibung", SlUtils.InsertElLinebreak(value));
            }
        }

        public bool Versendet
        {
            get
            {
                string pVal = Props?.GetProperty("Versendet");
                // Only "J" counts as true, compared after ToUpperInvariant, so "j" does too. "N",
                // an empty or missing entry, and any other text all read as false.
                return !String.IsNullOrEmpty(pVal) && pVal.ToUpperInvariant() == "J";
            }

            set
            {
                Props?.SetProperty("Versendet", value ? "J" : "N");
            }
        }

        /// <summary>
        /// The time is stored in the "s" pattern, yyyy-MM-ddTHH:mm:ss, without a time zone. The
        /// getter returns null when the entry is missing, empty, or fails DateTime.TryParse.
        /// </summary>
        public DateTime? VersandZeitpunkt
        {
            get
            {
                var value = Props?.GetProperty("VersandZeitpunkt");

                if (!String.IsNullOrEmpty(value))
                {
                    if (DateTime.TryParse(value, out var dt))
                    {
                        return dt;
                    }
                }

                return null;
            }

            set
            {
                // Assigning null leaves any stored time in place, so this property cannot be
                // cleared. Unlike the other setters, this one uses Props without a null check.
                if (value.HasValue)
                {
                    Props.SetProperty("VersandZeitpunkt", value.Value.ToString("s"));
                }
            }
        }

        public string From
        {
            get
            {
                if (Props != null)
                    return Props.GetProperty("From") ?? "";

                return "";
            }
        }

        /// <summary>
        /// Reads "Anhaenge" as a count, then reads keys with the index padded to two digits: a
        /// count of 3 reads Anhang01 to Anhang03. Empty entries are skipped, so the list can be
        /// shorter than the count, and a non-numeric count gives an empty list. Each call builds a
        /// new list, so changes to it are not written back, and Props must not be null here.
        /// </summary>
        public List<string> Anhaenge
        {
            get
            {
                var value = Props.GetProperty("Anhaenge");

                if (!String.IsNullOrEmpty(value))
                {
                    var res = new List<string>();

                    if (int.TryParse(value, out var attCount))
                    {
                        for (int i = 0; i < attCount; i++)
                        {
                            var val = Props.GetProperty($"Anhang{i + 1:00}");
                            if (!String.IsNullOrEmpty(val))
                            {
                                res.Add(val);
                            }
                        }
                        return res;
                    }
                }


                return new List<string>();
            }
        }

        public bool Signatur
        {
            get
            {
                string pVal = Props?.GetProperty("Signatur");
                return !String.IsNullOrEmpty(pVal) && pVal.ToUpperInvariant() == "J";
            }

            set
            {
                Props?.SetProperty("Signatur", value ? "J" : "N");
            }
        }

        public string Modus
        {
            get
            {
                string pVal = Props?.GetProperty("Modus");
                // A missing or empty entry reads as "KIM", so setting null or "" also reads back
                // as "KIM".
                return !String.IsNullOrEmpty(pVal) ? pVal : "KIM";
            }

            set
            {
                Props?.SetProperty("Modus", value);
            }
        }

        /// <summary>
        /// Props starts as a new store, so the getters work right away. Because it is settable it
        /// can become null, and most of the accessors above check for that.
        /// </summary>
        public SlProperties Props { get; set; } = new SlProperties();
    }
}
