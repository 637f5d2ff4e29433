/*
 * Defines a fixed set of document categories as static readonly instances of a value-enum type.
 * Each instance carries a code, two German display texts, a category number string, a level and a
 * type. Callers pick a category through its static field, or list all of them through Alle, which
 * hands off to the base class's GetAll. The static fields are created when the type is first used.
 */
using System.Collections.Generic;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class DmDokumentkategorie : IheValueEnum
    {
        /// <summary>
        /// The six arguments go, in order, to the base's code, name, beschreibung, codesystem,
        /// level and type. Here the fourth argument is a category number such as "1a1", not an OID.
        /// All 24 entries pass "1" as level and "L" as type.
        /// </summary>
        public static readonly DmDokumentkategorie practitioner = new DmDokumentkategorie("practitioner", "Hausarzt", "Hausarzt/ Hausärztin", "1a1", "1", "L");
        public static readonly DmDokumentkategorie hospital = new DmDokumentkategorie("hospital", "Krankenhaus", "Krankenhaus", "1a2", "1", "L");
        public static readonly DmDokumentkategorie laboratory = new DmDokumentkategorie("laboratory", "Labor und Humangenetik", "Labor und Humangenetik", "1a3", "1", "L");
        public static readonly DmDokumentkategorie physiotherapy = new DmDokumentkategorie("physiotherapy", "Physiotherapeut", "Physiotherapeut", "1a4", "1", "L");
        public static readonly DmDokumentkategorie psychotherapy = new DmDokumentkategorie("psychotherapy", "Psychotherapeut", "Psychotherapeut", "1a5", "1", "L");
        public static readonly DmDokumentkategorie dermatology = new DmDokumentkategorie("dermatology", "Dermatologie", "Dermatologie", "1a6", "1", "L");
        /// <summary>
        /// The field name drops the underscore that the code keeps ("gynaecology_urology");
        /// othermedical does the same. Look values up by the code string, not by the field name.
        /// </summary>
        public static readonly DmDokumentkategorie gynaecologyurology = new DmDokumentkategorie("gynaecology_urology", "Urologie/Gynäkologie", "Urologie/Gynäkologie", "1a7", "1", "L");
        public static readonly DmDokumentkategorie dentistry_oms = new DmDokumentkategorie("dentistry_oms", "Zahnheilkunde und Mund-Kiefer-Gesichtschirurgie", "Zahnheilkunde und Mund-Kiefer-Gesichtschirurgie", "1a8", "1", "L");
        public static readonly DmDokumentkategorie othermedical = new DmDokumentkategorie("other_medical", "Weitere Fachärzte/Fachärztinnen", "Weitere Fachärzte/Fachärztinnen", "1a9", "1", "L");
        public static readonly DmDokumentkategorie other_non_medical = new DmDokumentkategorie("other_non_medical", "Weitere nicht-ärztliche Berufe", "Weitere nicht-ärztliche Berufe", "1a10", "1", "L");
        /// <summary>
        /// After the ten 1a entries the numbering goes on with 1b, 1c and 1d.
        /// </summary>
        public static readonly DmDokumentkategorie emp = new DmDokumentkategorie("emp", "Medikationsplan", "Medikationsplan", "1b", "1", "L");
        public static readonly DmDokumentkategorie nfd = new DmDokumentkategorie("nfd", "Notfalldaten", "Notfalldaten", "1c", "1", "L");
        public static readonly DmDokumentkategorie eab = new DmDokumentkategorie("eab", "eArztbrief", "eArztbrief", "1d", "1", "L");
        /// <summary>
        /// From here the category numbers are plain integers. No entry uses "10": care is "9" and
        /// prescription is "11".
        /// </summary>
        public static readonly DmDokumentkategorie dentalrecord = new DmDokumentkategorie("dentalrecord", "Zahnbonusheft", "Zahnbonusheft", "2", "1", "L");
        public static readonly DmDokumentkategorie childsrecord = new DmDokumentkategorie("childsrecord", "Kinderuntersuchungsheft", "Kinderuntersuchungsheft", "3", "1", "L");
        public static readonly DmDokumentkategorie mothersrecord = new DmDokumentkategorie("mothersrecord", "Mutterpass", "Mutterpass", "4", "1", "L");
        public static readonly DmDokumentkategorie vaccination = new DmDokumentkategorie("vaccination", "Impfpass", "Impfpass", "5", "1", "L");
        public static readonly DmDokumentkategorie patientdoc = new DmDokumentkategorie("patientdoc", "Vom Versicherten eingestellte Daten", "Vom Versicherten eingestellte Daten", "6", "1", "L");
        public static readonly DmDokumentkategorie ega = new DmDokumentkategorie("ega", "eGA -Daten", "eGA -Daten", "7", "1", "L");
        /// <summary>
        /// Name and beschreibung differ only here and for practitioner. Here the beschreibung adds
        /// a long German explanation after the short name.
        /// </summary>
        public static readonly DmDokumentkategorie receipt = new DmDokumentkategorie("receipt", "Quittungen", "Quittungen (bei den Krankenkassen gespeicherte Daten über die in Anspruch genommenen Leistungen des Versicherten)", "8", "1", "L");
        public static readonly DmDokumentkategorie care = new DmDokumentkategorie("care", "Pflegedokumente", "Pflegedokumente", "9", "1", "L");
        public static readonly DmDokumentkategorie prescription = new DmDokumentkategorie("prescription", "Rezept", "Rezept", "11", "1", "L");
        public static readonly DmDokumentkategorie eau = new DmDokumentkategorie("eau", "Arbeitsunfähigkeitsbescheinigung", "Arbeitsunfähigkeitsbescheinigung", "12", "1", "L");
        public static readonly DmDokumentkategorie other = new DmDokumentkategorie("other", "sonstige von den Leistungserbringern für den Versicherten bereitgestellte Daten", "sonstige von den Leistungserbringern für den Versicherten bereitgestellte Daten", "13", "1", "L");

        /// <summary>
        /// Passes all six values to the base unchanged.
        /// </summary>
        public DmDokumentkategorie(string code, string name, string beschreibung, string codesystem, string level, string type) : base(code, name, beschreibung, codesystem, level, type)
        {

        }
        /// <summary>
        /// Each read calls GetAll again. Callers that enumerate often may want to keep the result.
        /// </summary>
        public static IEnumerable<DmDokumentkategorie> Alle
        {
            get { return GetAll<DmDokumentkategorie>(); }
        }
    }
}
