/*
 * Enumerates document class codes as static instances of the Enumeration base. Each has a code, a
 * short German name and a long German scope note that says which documents belong to it and which
 * go to another class. GetValue hands the code to XDS parameter building through IXdsParameter,
 * and ToString gives the short name for display. All codes but one are three-letter abbreviations
 * equal to the field name. PPCAD is the exception.
 */
using Prilaria.TI.Common;
using Prilaria.TI.Konnektor;

namespace Prilaria.TI.Ihe
{
    public class IheDocumentClass : Enumeration, IXdsParameter
    {
        /// <summary>
        /// The scope notes point at each other. ADM takes consents, contracts and non-medical
        /// requests, medical requests stay with ANF, and medical passes such as vaccination records
        /// go to AUS.
        /// </summary>
        public static readonly IheDocumentClass ADM = new IheDocumentClass("ADM", "Administratives Dokument", "Anträge, Aufklärung, Bescheinigungen; auch juristische Dokumente, Vereinbarungen und Verträge; Anmeldungen, Regelungen, Einwilligungen, Bestellungen, Rechnungen, Bescheide, Anordnungen(im juristischen Sinne), Aufträge, Ausweise(außer medizinische Ausweise wie Impfpässe, siehe Konzept AUS (\"Medizinischer Ausweis\")), Meldungen, Qualitätssicherungsdokumente");
        public static readonly IheDocumentClass ANF = new IheDocumentClass("ANF", "Anforderung", "Anforderung von Diagnostik oder therapeutischen Interventionen; Ausnahmen: nicht medizinische Anforderungen werden über \"Administratives Dokument\" abgedeckt.");
        /// <summary>
        /// ASM and GUT split by purpose: scoring forms that serve the patient's treatment belong
        /// here, while quality assessments and expert opinions belong to GUT.
        /// </summary>
        public static readonly IheDocumentClass ASM = new IheDocumentClass("ASM", "Assessment", "Bewertungsbögen zur Bestimmung von Scores und ähnlichen Kennwerten zum gesundheitlichen Zustand des Patienten, die primär der Behandlung des Patienten dienen Value Sets für XDS - sonst handelt es sich um das Konzept GUT (\"Qualitätsmanagement\")");
        /// <summary>
        /// BEF is the fallback for findings reports only while no narrower class such as LAB
        /// applies. Further specialisation is carried by typeCode or practiceSettingCode, not by
        /// another class here.
        /// </summary>
        public static readonly IheDocumentClass BEF = new IheDocumentClass("BEF", "Befundbericht", "Befundberichte von bildgebenden Modalitäten (CT, MRT), weiterer Funktionsdiagnostik(EEG, EKG), sowie manuellen Untersuchungen; solange es keine spezifischeren classCodes gibt(z.B LAB \"Laborergebnisse\"). Eine weitere Spezialisierung der Befundberichte(z.B.Histopathologie) kann über den typeCode realisiert werden, insofern sie nicht über den practiceSettingCode abgebildet werden.");
        /// <summary>
        /// Images of text documents are classed by the text they contain, and video goes to VID, so
        /// BIL holds visual depictions such as scans and photos.
        /// </summary>
        public static readonly IheDocumentClass BIL = new IheDocumentClass("BIL", "Bilddaten", "Dokumentenklassen Unter diesem Konzept werden alle Dokumente zusammengefasst, deren Ziel es ist, einen Sachverhalt optisch darzustellen.Beispiele sind Röntgen-, MRT-, CT-Aufnahmen oder Fotos von Wunden, Körperteilen oder ähnlichem.Bilder von Textdokumenten werden nach dem enthaltenen Text klassiert, Videodokumente unter Videodaten.");
        /// <summary>
        /// Letters and summaries with a medical or nursing assessment belong here. Findings reports
        /// stay in BEF.
        /// </summary>
        public static readonly IheDocumentClass BRI = new IheDocumentClass("BRI", "Brief", "Dokumentenklassen Alle Varianten von Arztbriefen wie Überweisungsbrief, Entlassbrief, etc.sowie weitere zusammenfassende Dokumente mit einer ärztlichen oder pflegerischen Bewertung der Fakten. Befundberichte werden über das Konzept \"BEF\" (Befundbericht) abgedeckt.");
        public static readonly IheDocumentClass DOK = new IheDocumentClass("DOK", "Dokumente ohne besondere Form (Notizen)", "Dokumentenklassen Notizen und ähnliche Dokumente die keinen inhaltlichen Vorgaben folgen, aber für die weitere Behandlung des Patienten bedeutend sind.");
        /// <summary>
        /// Covers protocols and raw measurements without a human assessment, but not image or video
        /// data. Intermediate formats such as a dictated letter take the class of their content,
        /// which in that example is BRI.
        /// </summary>
        public static readonly IheDocumentClass DUR = new IheDocumentClass("DUR", "Durchführungsprotokoll", "Dokumentenklassen Maschinell oder von Menschen erstellte Protokolle durchgeführter Anamnese, Diagnostik oder Therapie, z.B. Anamnesebogen, OP-Berichte, Medikamentenverabreichungen; hierzu zählen auch ausgefüllte Checklisten die das prozesskonforme Vorgehen während einer Untersuchung oder OP dokumentieren.Die Protokolle können auch Handlungsanweisungen bzw.Empfehlungen beinhalten, z.B.Visitenprotokoll, Konsilbericht. Dazu gehören auch Messdaten (oft auch als Quelldaten oder Rohdaten bezeichnet) ohne menschliche Bewertung wie Temperaturkurven, Blutdruck-Messungen, Blutzuckerkurven, unbefundete EKGs, Herz-Tonaufnahmen, Bestrahlungsprotokoll, Dosiswerte, Value Sets für XDS 30/97 etc.mit Ausnahme von Bilddaten und Videodaten.Der Begriff \"Patientenkurve\" wird in einigen Fällen für eine Sammlung von Temperatur-, Blutdruck- und weiteren pflegerischen Beobachtungen verwendet und sollte dann auch über das Konzept DUR (\"Durchführungsprotokoll\") abgedeckt werden.Da der Begriff \"Patientenkurve\" auch für andere Dokumente (bzw.Dokumentenkombinationen) verwendet wird, sollte vor einer solchen Abbildung eine Analyse der so bezeichneten Dokumente durchgeführt und das entsprechende Konzept verwendet werden. Dokumente die mit diesem Konzept bezeichnet werden können maschinenlesbar sein, müssen es jedoch nicht (z.B.sowohl EKG-Kurve wie auch eingescanntes EKG sind abgedeckt). Ursprungs- und Zwischenformate(wie z.B. Diktat eines Arztbriefes) werden mit dem inhaltlich sinnvollen classCode gekennzeichnet(Brief in diesem Beispiel).");
        /// <summary>
        /// Consents and information sheets for research go to ADM, not here.
        /// </summary>
        public static readonly IheDocumentClass FOR = new IheDocumentClass("FOR", "Forschung", "Dokumente, die ausschließlich für Forschungsvorhaben erstellt wurden oder gepflegt werden(außer Einwilligungen und Aufklärungen für Forschungsvorhaben, siehe Konzept ADM(\"administratives Dokument\"))");
        public static readonly IheDocumentClass GUT = new IheDocumentClass("GUT", "Gutachten und Qualitätsmanagement", "Medizinische Gutachten und Stellungnahmen, die eine Qualitätsbewertung als Ziel haben, nicht primär die Unterstützung der Behandlung des Patienten(da sonst das Konzept ASM(\"Assessment\") verwendet werden sollte). Hierbei handelt es sich nicht notwendigerweise um Gutachten im juristischen Sinn.");
        public static readonly IheDocumentClass LAB = new IheDocumentClass("LAB", "Laborergebnisse", "Sowohl automatisch erstellte Analysen wie auch Dokumente die primär die Interpretation des Laborarztes darstellen.Auch Dokumentation von Prozessen von Blutbanken, wie auch Human - genetische Analysen gehören hierzu.");
        /// <summary>
        /// Allergy passes, vaccination passes and the emergency data set are given as examples.
        /// </summary>
        public static readonly IheDocumentClass AUS = new IheDocumentClass("AUS", "Medizinischer Ausweis", "Ausweise, Pässe und ähnliche kurze Datensätze, die wichtige medizinische Informationen zusammenfassen. Beispiele: Allergiepass, Allergieausweis, Impfpass, Impfausweis, Impfbuch, Notfalldatensatz");
        public static readonly IheDocumentClass PLA = new IheDocumentClass("PLA", "Planungsdokument", "Dokumente zur Behandlungsplanung (z.B. Bestrahlungsplan, Medikationsplan) oder Versorgungsplanung(z.B.Nachsorge-Plan). Weitere Beispiele: Wiedereingliederungsplan.");
        /// <summary>
        /// The only entry whose Id is neither the field name nor a three-letter code. GetValue
        /// returns "57016-8", so any lookup by Id must use that string. Its note ties it to patient
        /// consents that refer to predefined access rules.
        /// </summary>
        public static readonly IheDocumentClass PPCAD = new IheDocumentClass("57016-8", "Patienteneinverständniserklärung", "IHE BPPC verwendet laut IHE ITI TF-3 Rev 12.1(5.1.2.1.1.1) diesen Class Code für \"Patient Privacy Consent Acknowledgment Documents\", d.h. Patienteneinwilligungen, die auf vordefinierte Zugriffsregelungen verweisen.");
        /// <summary>
        /// Prescriptions and referrals to other physicians both fall under VER, while requests for
        /// diagnostics go to ANF.
        /// </summary>
        public static readonly IheDocumentClass VER = new IheDocumentClass("VER", "Verordnung", "Verordnungen für Krankenhausbehandlung, Arzneimittel bzw.Heil - und Hilfsmittel, sowie Überweisungen an andere Ärzte");
        public static readonly IheDocumentClass VID = new IheDocumentClass("VID", "Videodaten", "Videodaten mit und ohne Tonspuren, sowie gemischte Bild - und Videodaten");

        public IheDocumentClass(string id, string name, string beschreibung) : base(id, name, beschreibung)
        {

        }

        /// <summary>
        /// Returns the code sent as the parameter value, for example "BRI".
        /// </summary>
        public string GetValue()
        {
            return this.Id;
        }

        /// <summary>
        /// Returns the short name, for example "Brief", so showing an instance never shows its
        /// code.
        /// </summary>
        public override string ToString()
        {
            return this.Name;
        }

    }
}
