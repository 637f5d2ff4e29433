/*
 * Vorgabe holds a preset for document metadata: a display name, IHE XDS class, type, event and
 * format codes, and a MIME type. Its constructor copies the six values straight into settable
 * properties, and ToString returns the display name for display. AlleVorgabenGruppiert looks up
 * the codes it needs by code value and code-system OID, and returns twenty presets, each paired
 * with a group label. That list does not depend on the instance it is read from, so any Vorgabe
 * can supply it.
 */
using Prilaria.TI.Ihe;
using System;
using System.Collections.Generic;

namespace Prilaria.Dokumentverwaltung.DataClasses
{
    public class Vorgabe
    {
        /// <summary>
        /// Assigns every argument unchanged, and null is accepted for any of them; the presets pass
        /// null for the format code and MIME type, and for the event code where none applies.
        /// </summary>
        public Vorgabe(string anzeigeName, IHEXDSformatCodeDE formatCode, IHEXDSclassCode classCode, IHEXDStypeCode typeCode, IHEXDSeventCodeList eventCode, string mimeType)
        {
            AnzeigeName = anzeigeName;
            FormatCode = formatCode;
            ClassCode = classCode;
            TypeCode = typeCode;
            EventCode = eventCode;
            MimeType = mimeType;
        }

        /// <summary>
        /// Leaves every property null, so ToString returns an empty string until AnzeigeName is
        /// set.
        /// </summary>
        public Vorgabe()
        {
        }

        public string AnzeigeName { get; set; }
        /// <summary>
        /// Left null in every entry of AlleVorgabenGruppiert, so code reading a preset must handle
        /// a missing format code.
        /// </summary>
        public IHEXDSformatCodeDE FormatCode { get; set; }
        public IHEXDSclassCode ClassCode { get; set; }
        public IHEXDStypeCode TypeCode { get; set; }
        /// <summary>
        /// Null in the generic presets; for example, "Arztbericht/Arztbrief" and
        /// "Krankenhausentlassungsbericht" share class and type codes and differ only here.
        /// </summary>
        public IHEXDSeventCodeList EventCode { get; set; }
        /// <summary>
        /// Null in every entry of AlleVorgabenGruppiert.
        /// </summary>
        public string MimeType { get; set; }

        public override string ToString()
        {
            // Keeps ToString from returning null, so a preset without a name shows as blank text.
            if (AnzeigeName == null) return "";
            return AnzeigeName;
        }

        /// <summary>
        /// The getter builds a new list on every read and repeats all the GetValue lookups each
        /// time, so changes a caller makes to the returned list do not affect later reads.
        /// </summary>
        public List<Tuple<Vorgabe, string>> AlleVorgabenGruppiert { get
        {
            // The seven class codes all come from one code system, identified by the same OID
            // string passed with each code.
            var brief = IHEXDSclassCode.GetValue("BRI", "1.3.6.1.4.1.19376.3.276.1.5.8");
            var bericht = IHEXDSclassCode.GetValue("BEF", "1.3.6.1.4.1.19376.3.276.1.5.8");
            var bild = IHEXDSclassCode.GetValue("BIL", "1.3.6.1.4.1.19376.3.276.1.5.8");
            var dokumentation = IHEXDSclassCode.GetValue("DUR", "1.3.6.1.4.1.19376.3.276.1.5.8");
            var verodnung = IHEXDSclassCode.GetValue("VER", "1.3.6.1.4.1.19376.3.276.1.5.8");
            var anforderung = IHEXDSclassCode.GetValue("ANF", "1.3.6.1.4.1.19376.3.276.1.5.8");
            var administratives = IHEXDSclassCode.GetValue("ADM", "1.3.6.1.4.1.19376.3.276.1.5.8");

            // Type codes use a second code system OID, separate from the class codes, so a code
            // value must be paired with its own system.
            var typBrief = IHEXDStypeCode.GetValue("BERI", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typBericht = IHEXDStypeCode.GetValue("BEFU", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typBild = IHEXDStypeCode.GetValue("BILD", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typFunk = IHEXDStypeCode.GetValue("FUNK", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typPath = IHEXDStypeCode.GetValue("PATH", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typFoto = IHEXDStypeCode.GetValue("FOTO", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typOp = IHEXDStypeCode.GetValue("OPDK", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typTherapie = IHEXDStypeCode.GetValue("FPRO", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typPf = IHEXDStypeCode.GetValue("AUFN", "1.3.6.1.4.1.19376.3.276.1.5.9");
            var typAngehoerige = IHEXDStypeCode.GetValue("PATD", "1.3.6.1.4.1.19376.3.276.1.5.9");

            // Event codes come from a third code system; only some presets use one.
            var evenEntlassung = IHEXDSeventCodeList.GetValue("AD010104", "1.2.276.0.76.5.533");
            var evenDiagBild = IHEXDSeventCodeList.GetValue("DG020110", "1.2.276.0.76.5.533");
            var evenDiagSon = IHEXDSeventCodeList.GetValue("DG020111", "1.2.276.0.76.5.533");
            var evenFunEkg = IHEXDSeventCodeList.GetValue("DG060111", "1.2.276.0.76.5.533");
            var evenPatho = IHEXDSeventCodeList.GetValue("PT080102", "1.2.276.0.76.5.533");
            var evenFunLunge = IHEXDSeventCodeList.GetValue("DG060108", "1.2.276.0.76.5.533");
            var evenOpBericht = IHEXDSeventCodeList.GetValue("OP150103", "1.2.276.0.76.5.533");
            var evenDialyse = IHEXDSeventCodeList.GetValue("VL040202", "1.2.276.0.76.5.533");
            var evenUeber = IHEXDSeventCodeList.GetValue("AU050102", "1.2.276.0.76.5.533");
            var evenAdm = IHEXDSeventCodeList.GetValue("AU050101", "1.2.276.0.76.5.533");
            var evenAnam = IHEXDSeventCodeList.GetValue("AU010101", "1.2.276.0.76.5.533");
            var evenHisto = IHEXDSeventCodeList.GetValue("PT080101", "1.2.276.0.76.5.533");


            // Item2 is the group label. Entries with the same label are not always next to each
            // other: "Protokolle" appears once after the Bilddaten entries and again after the
            // Verordnungen entries. Any grouping must therefore use the label as a key rather than
            // rely on consecutive order.
            return new List<Tuple<Vorgabe, string>>
            {
                new Tuple<Vorgabe, string>(new Vorgabe("Arztbericht/Arztbrief", null, brief, typBrief, null, null), "Briefe"),
                new Tuple<Vorgabe, string>(new Vorgabe("Krankenhausentlassungsbericht", null, brief, typBrief, evenEntlassung, null), "Briefe"),
                new Tuple<Vorgabe, string>(new Vorgabe("Ergebnisse Diagnostik", null, bericht, typBericht, null,null), "Befunde"),
                new Tuple<Vorgabe, string>(new Vorgabe("Ergebnisse bildgebender Diagnostik (Radiologie)", null, bericht, typBild, evenDiagBild, null), "Befunde"),
                new Tuple<Vorgabe, string>(new Vorgabe("Ergebnisse bildgebender Diagnostik (Sonographie)", null, bericht, typBild, evenDiagSon, null), "Befunde"),
                new Tuple<Vorgabe, string>(new Vorgabe("Ergebnisse Funktionsdiagnostik (EKG)", null, bericht, typFunk, evenFunEkg, null), "Befunde"),
                new Tuple<Vorgabe, string>(new Vorgabe("Pathologiebefundberichte", null, bericht, typPath, evenPatho, null), "Befunde"),
                new Tuple<Vorgabe, string>(new Vorgabe("Ergebnisse Funktionsdiagnostik (Lunge)", null, bericht, typFunk, evenFunLunge, null), "Befunde"),
                new Tuple<Vorgabe, string>(new Vorgabe("Ergebnisse bildgebender Diagnostik", null, bild, typBild, null, null), "Bilddaten"),
                new Tuple<Vorgabe, string>(new Vorgabe("Fotodokumentation", null, bild, typFoto, null, null), "Bilddaten"),
                new Tuple<Vorgabe, string>(new Vorgabe("OP-Dokumente (OP-Bericht)", null, dokumentation, typOp, evenOpBericht, null), "Protokolle"),
                new Tuple<Vorgabe, string>(new Vorgabe("OP-Dokumente (OP-Vorbereitung)", null, dokumentation, typOp, null, null), "Protokolle"),
                new Tuple<Vorgabe, string>(new Vorgabe("Therapiedokumentation (Dialyse)", null, dokumentation, typTherapie, evenDialyse, null), "Protokolle"),
                new Tuple<Vorgabe, string>(new Vorgabe("Überweisung (Überweisungsschein)", null, verodnung, typPf, evenUeber,null), "Verordnungen"),
                new Tuple<Vorgabe, string>(new Vorgabe("Verordnung von Krankenhausbehandlung", null, verodnung, typPf, evenAdm, null), "Verordnungen"),
                new Tuple<Vorgabe, string>(new Vorgabe("Anamnese", null, dokumentation, typPf, null, null), "Protokolle"),
                new Tuple<Vorgabe, string>(new Vorgabe("Anamnesebogen", null, dokumentation, typPf, evenAnam, null), "Protokolle"),
                new Tuple<Vorgabe, string>(new Vorgabe("Therapiedokumentation", null, anforderung, typTherapie, null, null), "Anforderungen"),
                new Tuple<Vorgabe, string>(new Vorgabe("Histologieanforderung", null, anforderung, typPath, evenHisto, null), "Anforderungen"),
                new Tuple<Vorgabe, string>(new Vorgabe("Kontaktdaten Angehörige", null, administratives, typAngehoerige, null, null), "Sonstige"),
            };
        } }
    }
}
