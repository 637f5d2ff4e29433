// Part of the Konnektor stand-in (see KonnektorServer.cs): the services on the insured person's card. VSDService v5.2
// ReadVSD (PD, VD, GVD and Pruefungsnachweis as gzip'd ISO-8859-15 XML built from the eGK's data), KVKService v4.0
// ReadKVK (the KVK's data template), NFDService and DPEService v1.0 (emergency data and personal declarations) and
// AMTSService v1.0 (medication plan and consent), reading and writing what the card holds.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace KonnektorServer
{
    public sealed partial class KonnektorServer
    {
        /// <summary>
        /// Answers the insured-card operations that Ausfuehren dispatches, so they run under
        /// _sperre. Each one first resolves its card handles through GibKarte, with the card types
        /// it allows. Read, write and erase operations call PinVerlangen first, except emergency
        /// NFD reads and consent reads. VSD documents are gzipped ISO-8859-15 XML in base64. The
        /// KVK answer is a tag-length-value byte string closed by an XOR check byte. DeleteConsent
        /// clears both the consent and the medication plan, and reading or writing a plan without a
        /// consent fails with 4264.
        /// </summary>
        private static readonly XNamespace Vsda = "http://ws.gematik.de/fa/vsdm/vsd/v5.2", Pnw = "http://ws.gematik.de/fa/vsdm/pnw/v1.0";
        private static readonly Encoding Iso = Encoding.GetEncoding("ISO-8859-15");
        /// <summary>What the stand-in's eGK holds for the medication plan, in bytes.</summary>
        private const int MpKapazitaet = 12288;

        private static byte[] Gzip(XElement xml)
        {
            var text = "<?xml version=\"1.0\" encoding=\"ISO-8859-15\" standalone=\"yes\"?>" + xml.ToString(SaveOptions.DisableFormatting);
            using (var ms = new MemoryStream())
            {
                using (var gz = new GZipStream(ms, CompressionMode.Compress)) gz.Write(Iso.GetBytes(text), 0, Iso.GetByteCount(text));
                return ms.ToArray();
            }
        }

        private XElement ReadVSD(XElement op)
        {
            var egk = GibKarte(op.Element(Ns.Vsd + "EhcHandle")?.Value, "EGK");
            GibKarte(op.Element(Ns.Vsd + "HpcHandle")?.Value, "SMC-B", "HBA");
            var d = egk.Daten;
            string Wert(string schluessel) => d.TryGetValue(schluessel, out var w) ? w : "";
            var pd = new XElement(Vsda + "UC_PersoenlicheVersichertendatenXML", new XAttribute("CDM_VERSION", "5.2.0"),
                new XElement(Vsda + "Versicherter",
                    new XElement(Vsda + "Versicherten_ID", egk.Kvnr),
                    new XElement(Vsda + "Person",
                        new XElement(Vsda + "Geburtsdatum", Wert("Geburtsdatum")),
                        new XElement(Vsda + "Vorname", Wert("Vorname")),
                        new XElement(Vsda + "Nachname", Wert("Nachname")),
                        new XElement(Vsda + "Geschlecht", Wert("Geschlecht")),
                        new XElement(Vsda + "StrassenAdresse",
                            new XElement(Vsda + "Postleitzahl", Wert("PLZ")),
                            new XElement(Vsda + "Ort", Wert("Ort")),
                            new XElement(Vsda + "Land", new XElement(Vsda + "Wohnsitzlaendercode", "D")),
                            new XElement(Vsda + "Strasse", Wert("Strasse")),
                            new XElement(Vsda + "Hausnummer", Wert("Hausnummer"))))));
            var vd = new XElement(Vsda + "UC_AllgemeineVersicherungsdatenXML", new XAttribute("CDM_VERSION", "5.2.0"),
                new XElement(Vsda + "Versicherter",
                    new XElement(Vsda + "Versicherungsschutz",
                        new XElement(Vsda + "Beginn", Wert("Beginn")),
                        new XElement(Vsda + "Kostentraeger",
                            new XElement(Vsda + "Kostentraegerkennung", Wert("Kostentraegerkennung")),
                            new XElement(Vsda + "Kostentraegerlaendercode", "D"),
                            new XElement(Vsda + "Name", Wert("Kostentraeger")))),
                    new XElement(Vsda + "Zusatzinfos", new XElement(Vsda + "ZusatzinfosGKV",
                        new XElement(Vsda + "Versichertenart", Wert("Versichertenart")),
                        new XElement(Vsda + "Zusatzinfos_Abrechnung_GKV", new XElement(Vsda + "WOP", Wert("WOP")))))));
            var gvd = new XElement(Vsda + "UC_GeschuetzteVersichertendatenXML", new XAttribute("CDM_VERSION", "5.2.0"),
                new XElement(Vsda + "Zuzahlungsstatus", new XElement(Vsda + "Status", Wert("Zuzahlungsstatus"))));
            // The online check compares with the stand-in's own data, which is the card's: no update is needed (E=2).
            if ((bool?)op.Element(Ns.Vsd + "PerformOnlineCheck") == true)
                egk.Pruefungsnachweis = Gzip(new XElement(Pnw + "PN", new XAttribute("CDM_VERSION", "1.0.0"),
                    new XElement(Pnw + "TS", DateTime.UtcNow.ToString("yyyyMMddHHmmss")), new XElement(Pnw + "E", 2)));
            bool mitNachweis = (bool?)op.Element(Ns.Vsd + "PerformOnlineCheck") == true || (bool?)op.Element(Ns.Vsd + "ReadOnlineReceipt") == true;
            return Antwort(op, false,
                new XElement(Ns.Vsd + "PersoenlicheVersichertendaten", B64(Gzip(pd))),
                new XElement(Ns.Vsd + "AllgemeineVersicherungsdaten", B64(Gzip(vd))),
                new XElement(Ns.Vsd + "GeschuetzteVersichertendaten", B64(Gzip(gvd))),
                new XElement(Ns.Vsd + "VSD_Status",
                    new XElement(Ns.Vsd + "Status", 0), new XElement(Ns.Vsd + "Timestamp", DateTime.UtcNow), new XElement(Ns.Vsd + "Version", "5.2.0")),
                mitNachweis && egk.Pruefungsnachweis != null ? new XElement(Ns.Vsd + "Pruefungsnachweis", B64(egk.Pruefungsnachweis)) : null);
        }

        /// <summary>The KVK's data template: tag 0x60 around the fields 0x80…0x8D and the XOR check byte 0x8E.</summary>
        private XElement ReadKVK(XElement op)
        {
            var kvk = GibKarte(op.Element(Ns.Kvk + "KVKHandle")?.Value, "KVK");
            var felder = new (byte, string)[]
            {
                (0x80, "Kostentraeger"), (0x81, "Kostentraegerkennung"), (0x82, "Versichertennummer"), (0x83, "Versichertenstatus"),
                (0x85, "Vorname"), (0x87, "Nachname"), (0x88, "Geburtsdatum"), (0x89, "Strasse"), (0x8B, "PLZ"), (0x8C, "Ort"), (0x8D, "Gueltigkeit")
            };
            var inhalt = new MemoryStream();
            foreach (var (tag, schluessel) in felder.Where(f => kvk.Daten.ContainsKey(f.Item2)))
            {
                var wert = Encoding.ASCII.GetBytes(kvk.Daten[schluessel]);
                inhalt.WriteByte(tag);
                inhalt.WriteByte((byte)wert.Length);
                inhalt.Write(wert, 0, wert.Length);
            }
            var daten = new[] { (byte)0x60, (byte)(inhalt.Length + 3) }.Concat(inhalt.ToArray()).Concat(new byte[] { 0x8E, 1 }).ToList();
            daten.Add(daten.Aggregate((byte)0, (x, b) => (byte)(x ^ b)));
            return Antwort(op, false, new XElement(Ns.Kvk + "KVK", B64(daten.ToArray())));
        }

        /// <summary>NFD and DPE: read (the _READ PIN unless in an emergency), write and erase (the insured's PIN).</summary>
        private XElement NotfallDaten(XElement op)
        {
            var ns = op.Name.Namespace;
            bool nfd = ns == Ns.Nfd;
            string art = nfd ? "NFD" : "DPE";
            var egk = GibKarte(op.Element(Ns.Conn + "EhcHandle")?.Value, "EGK");
            var lesen = op.Name.LocalName.StartsWith("Read");
            GibKarte(op.Element(Ns.Conn + "HpcHandle")?.Value, lesen ? new[] { "HBA", "SMC-B" } : new[] { "HBA" });
            if (lesen)
            {
                if ((bool?)op.Element(ns + "EmergencyIndicator") != true) PinVerlangen(egk, "MRPIN." + art + "_READ");
                var inhalt = (nfd ? egk.Nfd : egk.Dpe) ?? throw new KonnektorFehler(4261, "Keine " + art + "-Daten auf der eGK " + egk.Handle);
                var antwort = Antwort(op, false, Status(ns), new XElement(ns + art + "Document", B64(inhalt)));
                if (nfd)
                {
                    var (ergebnis, wert) = PruefeXmlSignatur(inhalt, null);
                    antwort.Add(Pruefbericht(ergebnis, wert), PruefErgebnis(Ns.Nfd + "VerificationResult", Ns.Sig74, ergebnis));
                }
                return antwort;
            }
            PinVerlangen(egk, "MRPIN." + art);
            var neu = op.Name.LocalName.StartsWith("Write") ? Bytes(op.Element(ns + art + "Document")) : null;
            if (nfd) egk.Nfd = neu; else egk.Dpe = neu;
            return Antwort(op, false, Status(ns));
        }

        private XElement Medikationsplan(XElement op)
        {
            var egk = GibKarte(op.Element(Ns.Conn + "EhcHandle")?.Value, "EGK");
            GibKarte(op.Element(Ns.Conn + "HpcHandle")?.Value, "HBA", "SMC-B");
            PinVerlangen(egk, op.Element(Ns.Amts + "UsingPIN")?.Value == "Vertreter-PIN" ? "PIN.AMTS_REP" : "MRPIN.AMTS");
            if (egk.Einwilligung == null) throw new KonnektorFehler(4264, "Keine Einwilligung in AMTS auf der eGK " + egk.Handle);
            if (op.Name.LocalName == "WriteMP")
            {
                var mp = Bytes(op.Element(Ns.Amts + "MPData"));
                if (mp.Length > MpKapazitaet) throw new KonnektorFehler(4265, "Medikationsplan größer als " + MpKapazitaet + " Bytes");
                egk.Mp = mp;
                return Antwort(op, true, new XElement(Ns.Amts + "EGKValid", egk.GueltigBis >= DateTime.Today));
            }
            var daten = egk.Mp ?? new byte[0];
            return Antwort(op, true, new XElement(Ns.Amts + "MPData", B64(daten)),
                new XElement(Ns.Amts + "EGKValid", egk.GueltigBis >= DateTime.Today),
                new XElement(Ns.Amts + "EGKUsage", daten.Length * 100 / MpKapazitaet));
        }

        /// <summary>The consent to AMTS: read without PIN; written or deleted (with the plan) under the insured's AMTS PIN.</summary>
        private XElement Einwilligung(XElement op)
        {
            var egk = GibKarte(op.Element(Ns.Conn + "EhcHandle")?.Value, "EGK");
            GibKarte(op.Element(Ns.Conn + "HpcHandle")?.Value, "HBA", "SMC-B");
            var gueltig = new XElement(Ns.Amts + "EGKValid", egk.GueltigBis >= DateTime.Today);
            if (op.Name.LocalName == "ReadConsent")
                return Antwort(op, true, new XElement(Ns.Amts + "ConsentData", B64(egk.Einwilligung ?? new byte[0])), gueltig);
            PinVerlangen(egk, "MRPIN.AMTS");
            if (op.Name.LocalName == "WriteConsent") egk.Einwilligung = Bytes(op.Element(Ns.Amts + "ConsentData"));
            else egk.Einwilligung = egk.Mp = null;
            return Antwort(op, true, gueltig);
        }
    }
}
