/*
 * Models one prescription and turns it into a FHIR MedicationRequest. The constructor sets every
 * property to an unset value and takes the profile URL and version from the shared Umgebung
 * instance, and callers then fill the properties. PruefenMehrfachverordnung checks the
 * split-prescription fields against the workflow and status and collects its findings through
 * HinzufuegenFehler. WandelnInFhir reads the same properties plus Umgebung's current time and
 * profile switch time, which choose between the ERP and the FOR extension names. It links the
 * medication, patient, issuer and insurance objects through their LokaleUrl.
 */
using Hl7.Fhir.Model;
using Newtonsoft.Json.Linq;
using Prilaria.ERezept.Daten;
using Prilaria.ERezept.Helfer;
using System;
using System.Windows;

namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Derives from Profil, whose ObjektId, ProfilUrl, ProfilVersion and WandelnInMeta are used
    /// below.
    /// </summary>
    internal class Verordnung : Profil
    {
        #region Ableitung von BaseElement

        public Verordnung ()
            : base()
        {
            ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Prescription";
            // The version is taken from Umgebung when the object is built, not when it is
            // converted.
            ProfilVersion = Umgebung.Instanz.KbvErpVersion;
            ZahlungsStatus = ZahlungsStatusTyp.NichtGesetzt;
            IstNotdienstGebuehr = false;
            IstBvg = false;
            UnfallKennzeichen = UnfallKennzeichenTyp.NichtGesetzt;
            UnfallBetrieb = "";
            UnfallTag = null;
            IstMehrfachVerordnung = false;
            IdMerfachverordnung = "";
            AktuelleMehrfachverordnung = 0;
            MaximaleMehrfachverordnung = 0;
            StartMehrfachverordnung = null;
            EndeMehrfachverordnung = null;
            // MedikationDaten starts as null and must be assigned before WandelnInFhir, which
            // dereferences it for the medication reference. Dosierung is not set here and stays
            // null until assigned, which the conversion tolerates.
            MedikationDaten = null;
            PatientDaten = new Patient();
            AusstellungsDatum = null;
            Aussteller = new Arzt();
            Versicherung = new AllgemeineAngaben();
            Bemerkung = "";
            IstDosierung = null;
            PackungsAnzahl = 0;
            AutIdem = false;
        }

        /// <summary>
        /// This is the relative reference other resources use to point at this one; for example,
        /// ObjektId "abc" gives "MedicationRequest/abc".
        /// </summary>
        public override string LokaleUrl
        { get { return "MedicationRequest/" + ObjektId; } }
        #endregion

        #region Eigenschaften
        public ZahlungsStatusTyp ZahlungsStatus { get; set; }

        public bool IstNotdienstGebuehr { get; set; }

        public bool IstBvg { get; set; }

        public UnfallKennzeichenTyp UnfallKennzeichen { get; set; }

        public string UnfallBetrieb { get; set; }

        public DateTime? UnfallTag { get; set; }

        public bool IstMehrfachVerordnung { get; set; }

        public string IdMerfachverordnung { get; set; }

        /// <summary>
        /// This is the 1-based position of this prescription within the series; the check rejects
        /// 0, values above MaximaleMehrfachverordnung and values above 4.
        /// </summary>
        public decimal AktuelleMehrfachverordnung { get; set; }

        /// <summary>
        /// This is the total number of prescriptions in the series; the check requires a value from
        /// 2 to 4.
        /// </summary>
        public decimal MaximaleMehrfachverordnung { get; set; }

        public DateTime? StartMehrfachverordnung { get; set; }

        public DateTime? EndeMehrfachverordnung { get; set; }

        public Medikation MedikationDaten { get; set; }

        public Patient PatientDaten { get; set; }

        public DateTime? AusstellungsDatum { get; set; }

        public Arzt Aussteller { get; set; }

        public AllgemeineAngaben Versicherung { get; set; }

        /// <summary>
        /// This is tri-state: null writes the dosage flag without a value, false writes false, and
        /// only true lets the Dosierung text through.
        /// </summary>
        public bool? IstDosierung { get; set; }

        public string Dosierung { get; set; }

        public string Bemerkung { get; set; }

        public decimal PackungsAnzahl { get; set; }

        public bool AutIdem { get; set; }
        #endregion

        #region Methoden

        /// <summary>
        /// Returns every rule violation found, joined by line breaks; an empty string means the
        /// split prescription passed. Only the first check and a non-split prescription return
        /// early, so all later findings are collected together.
        /// </summary>
        public string PruefenMehrfachverordnung(WorkflowTyp workflowTyp, StatsusKennzeichenTyp status)
        {
            string meldung = "";
            // A prescription not marked as split must carry no split data; any count above zero or
            // any set date returns this single message at once and skips every later check.
            if (!IstMehrfachVerordnung && (MaximaleMehrfachverordnung > 0 || AktuelleMehrfachverordnung > 0
                || StartMehrfachverordnung.HasValue || EndeMehrfachverordnung.HasValue))
            {
                meldung = "Die Verordnung ist keine Mehrfachverordnung, enthält aber Angaben für eine Mehrfachverordnung.";
                return meldung;
            }
            // A plain prescription without split data passes with an empty result.
            if (!IstMehrfachVerordnung)
            {
                return meldung;
            }
            // Only these four workflow types allow splitting. For the others the message is
            // assigned directly, which drops nothing because meldung is still empty here.
            switch (workflowTyp)
            {
                case WorkflowTyp.Muster16Apotheke:
                case WorkflowTyp.Muster16Direkt:
                case WorkflowTyp.PkvApotheke:
                case WorkflowTyp.PkvDirekt:
                    break;
                default:
                    meldung = "Die Mehrfachverordnung ist für den Rezepttyp " + workflowTyp.ToString() + " nicht zuzlässig.";
                    break;

            }
            // Checks after this point append rather than stop. For example, Maximale 4 with
            // Aktuelle 5 fails this check and the index check below and gives two lines, while
            // Maximale 3 with Aktuelle 2 passes both.
            if (MaximaleMehrfachverordnung > 4 || AktuelleMehrfachverordnung > 4)
            {
                meldung = HinzufuegenFehler("Eine Mehrfachverordnung darf aus maximal vier Einzelverordnungen bestehen.", meldung);
            }
            if (AktuelleMehrfachverordnung == 0)
            {
                meldung = HinzufuegenFehler("Eine Mehrfachverordnung muss mindesten eine aktuelle Verordnung enthalten.", meldung);
            }
            if (MaximaleMehrfachverordnung < AktuelleMehrfachverordnung)
            {
                meldung = HinzufuegenFehler("Der Index der aktuellen Verordnung ist zu groß. Der aktuelle Index der Mehrfachverordnung darf höchsten der Anzahl der maximalen Verordnungen sein.", meldung);
            }
            // Maximale 1 with Aktuelle 1 passes the index check but fails here.
            if (MaximaleMehrfachverordnung < 2)
            {
                meldung = HinzufuegenFehler("Eine Mehrfachverordnung muss aus mindestens zwei Einzelverordnungen bestehen.", meldung);
            }
            if (!StartMehrfachverordnung.HasValue)
            {
                meldung = HinzufuegenFehler("Eine Mehrfachverordnung muss einen Gültigkeitbeginn haben.", meldung);
            }
            // The date comparisons use calendar days only and run only when an issue date is set;
            // without one, not even end-before-start is checked.
            if (AusstellungsDatum.HasValue)
            {
                DateTime datum = AusstellungsDatum.Value.Date;
                if (StartMehrfachverordnung.HasValue)
                {
                    DateTime start = StartMehrfachverordnung.Value.Date;
                    if (start < datum)
                    {
                        meldung = HinzufuegenFehler("Der Gültigkeitbeginn einer Mehrfachverordnung kann nicht vor dem Ausstellungsdatum liegen.", meldung);
                    }
                    // A start exactly 365 days after the issue date passes, and one 366 days after
                    // fails.
                    if (start > datum.AddDays(365))
                    {
                        meldung = HinzufuegenFehler("Eine Mehrfachverordnung kann nicht mehr als 365 Tage nach dem Ausstellungsdatum beginnen.", meldung);
                    }
                }
                if (EndeMehrfachverordnung.HasValue)
                {
                    DateTime ende = EndeMehrfachverordnung.Value.Date;
                    if (ende > datum.AddDays(365))
                    {
                        meldung = HinzufuegenFehler("Eine Mehrfachverordnung kann nicht nach mehr als 365 Tage nach dem Ausstellungsdatum enden.", meldung);
                    }
                    if (StartMehrfachverordnung.HasValue)
                    {
                        DateTime start = StartMehrfachverordnung.Value.Date;
                        if (ende < start)
                        {
                            meldung = HinzufuegenFehler("Das Gültigkeitsende einer Mehrfachverordnung kann nicht vor dem Beginn liegen.", meldung);
                        }
                    }
                }
            }
            // Split prescriptions are refused for discharge and for every replacement status;
            // Ohne, Asv, Tss and NichtGesetzt pass.
            switch (status)
            {
                case StatsusKennzeichenTyp.Entlassung:
                case StatsusKennzeichenTyp.Ersatzverordnung:
                case StatsusKennzeichenTyp.TssErsatzverordnung:
                case StatsusKennzeichenTyp.AsvErsatzverordnung:
                case StatsusKennzeichenTyp.EntlassungErsatzverordnung:
                    meldung = HinzufuegenFehler("Die Mehrfachverordnung ist für ein Rezept mit dem Status " + status.ToString() + " nicht zuzlässig.", meldung);
                    break;
            }
            return meldung;
        }

        /// <summary>
        /// Appends meldung, the new text, to fehler, the text collected so far, and inserts a line
        /// break only when something is already collected. For example, "" plus A gives "A", and
        /// "A" plus B gives A, a line break, then B.
        /// </summary>
        private string HinzufuegenFehler (string meldung, string fehler)
        {
            if (fehler != "")
            { fehler += Environment.NewLine; }
            fehler += meldung;
            return fehler;
        }

        #region FHIR

        /// <summary>
        /// Builds the resource from the current property values without calling
        /// PruefenMehrfachverordnung, so a caller that wants the split checks runs them beforehand.
        /// </summary>
        public override Hl7.Fhir.Model.Resource WandelnInFhir()
        {
            var ressource = new MedicationRequest();
            try
            {
                // zies becomes true once the environment's current time reaches the profile switch
                // time. It selects the FOR URLs and the capitalised sub-extension names instead of
                // the ERP ones.
                var zies = Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit;
                ressource.Id = ObjektId;
                ressource.Meta = WandelnInMeta();

                //Zahlungsstatus
                if (ZahlungsStatus != ZahlungsStatusTyp.NichtGesetzt)
                {
                    var extZahlungsstatus = new Extension();
                    if (!zies)
                    { extZahlungsstatus.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_StatusCoPayment"; }
                    else
                    { extZahlungsstatus.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_StatusCoPayment"; }

                    var codingZahlungsstatus = new Coding();
                    if (!zies)
                    { codingZahlungsstatus.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_ERP_StatusCoPayment"; }
                    else
                    { codingZahlungsstatus.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_StatusCoPayment"; }
                    // Gebuehrenpflichtig maps to 0, Befreit to 1 and Befruchtung to 2;
                    // NichtGesetzt skips the whole extension above.
                    switch (ZahlungsStatus)
                    {
                        case ZahlungsStatusTyp.Gebuehrenpflichtig:
                            codingZahlungsstatus.Code = "0";
                            break;
                        case ZahlungsStatusTyp.Befreit:
                            codingZahlungsstatus.Code = "1";
                            break;
                        case ZahlungsStatusTyp.Befruchtung:
                            codingZahlungsstatus.Code = "2";
                            break;
                    }
                    extZahlungsstatus.Value = codingZahlungsstatus;
                    ressource.Extension.Add(extZahlungsstatus);
                }

                //Notdienstgebühr
                ressource.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_EmergencyServicesFee", new FhirBoolean(IstNotdienstGebuehr));

                //BVG
                ressource.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_BVG", new FhirBoolean(IstBvg));

                //Unfallkennzeichen
                if (UnfallKennzeichen != UnfallKennzeichenTyp.NichtGesetzt)
                {
                    // This repeats the zies comparison inline, so both pick the same variant; the
                    // Ursache code system below is the same in both cases.
                    var extUnfallkennzeichen = new Extension();
                    if (Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit)
                    { extUnfallkennzeichen.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Accident"; }
                    else
                    { extUnfallkennzeichen.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_FOR_Accident"; }
                    var unfallKennzeichen = new Extension
                    {
                        Url = zies ? "Unfallkennzeichen" : "unfallkennzeichen",
                    };
                    var codingUurache = new Coding
                    {
                        System = "https://fhir.kbv.de/CodeSystem/KBV_CS_FOR_Ursache_Type"
                    };

                    // Unfall maps to 1, Arbeitsunfall to 2 and Berufskrankheit to 4.
                    switch (UnfallKennzeichen)
                    {
                        case UnfallKennzeichenTyp.Unfall:
                            codingUurache.Code = "1";
                            break;
                        case UnfallKennzeichenTyp.Arbeitsunfall:
                            codingUurache.Code = "2";
                            break;
                        case UnfallKennzeichenTyp.Berufskrankheit:
                            codingUurache.Code = "4";
                            break;
                    }
                    unfallKennzeichen.Value = codingUurache;
                    extUnfallkennzeichen.Extension.Add(unfallKennzeichen);
                    // The company and the accident day are added as sub-extensions only when they
                    // are present, and their names switch case with zies like the accident code.
                    if (!string.IsNullOrEmpty(UnfallBetrieb))
                    { extUnfallkennzeichen.AddExtension(zies ? "Unfallbetrieb" : "unfallbetrieb", new FhirString(UnfallBetrieb.Left(75))); }
                    if (UnfallTag.HasValue)
                    { extUnfallkennzeichen.AddExtension(zies ? "Unfalltag" : "unfalltag", new Date(UnfallTag.Value.Year, UnfallTag.Value.Month, UnfallTag.Value.Day)); }
                    ressource.Extension.Add(extUnfallkennzeichen);
                }

                //Mehrfachverordnung
                var extMehrfachVeordnung = new Extension();
                // This extension is always written; for a plain prescription it holds only
                // Kennzeichen false and no further sub-extensions.
                extMehrfachVeordnung.Url = "https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Multiple_Prescription";
                extMehrfachVeordnung.AddExtension("Kennzeichen", new FhirBoolean(IstMehrfachVerordnung));
                if (IstMehrfachVerordnung)
                {
                    // The numbering is written only when both counts are positive; for example, 2
                    // of 4 gives the Ratio 2/4, and a zero in either count omits it.
                    if (AktuelleMehrfachverordnung > 0 && MaximaleMehrfachverordnung > 0)
                    {
                        var numerierung = new Extension();
                        numerierung.Url = "Nummerierung";
                        var rational = new Ratio
                        {
                            Numerator = new Quantity { Value = AktuelleMehrfachverordnung },
                            Denominator = new Quantity { Value = MaximaleMehrfachverordnung }
                        };
                        numerierung.Value = rational;
                        extMehrfachVeordnung.Extension.Add(numerierung);
                    }
                    // The period bounds are written as date-only strings, which drops the time of
                    // day, and either bound may be missing.
                    if (StartMehrfachverordnung.HasValue || EndeMehrfachverordnung.HasValue)
                    {
                        var gueltigkeit = new Extension();
                        gueltigkeit.Url = "Zeitraum";
                        var periode = new Period();
                        if (StartMehrfachverordnung.HasValue)
                        { periode.Start = StartMehrfachverordnung.Value.ToString("yyyy-MM-dd"); }
                        if (EndeMehrfachverordnung.HasValue)
                        { periode.End = EndeMehrfachverordnung.Value.ToString("yyyy-MM-dd"); }
                        gueltigkeit.Value = periode;
                        extMehrfachVeordnung.Extension.Add(gueltigkeit);
                    }
                    // The series ID is written only after the profile switch and when it is
                    // non-empty. The code adds the urn:uuid: prefix, so the property holds the
                    // bare identifier.
                    if (Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit
                        && IdMerfachverordnung != "")
                    {
                        extMehrfachVeordnung.AddExtension("ID", new Identifier("urn:ietf:rfc:3986", "urn:uuid:" + IdMerfachverordnung));
                    }
                }
                ressource.Extension.Add(extMehrfachVeordnung);

                // Status and intent are the same for every resource built here.
                ressource.Status = MedicationRequest.MedicationrequestStatus.Active;
                ressource.Intent = MedicationRequest.MedicationRequestIntent.Order;

                //Medikation
                ressource.Medication = new ResourceReference(MedikationDaten.LokaleUrl);

                //Patient
                ressource.Subject = new ResourceReference(PatientDaten.LokaleUrl);

                //Ausstellungsdatum
                if (AusstellungsDatum.HasValue)
                { ressource.AuthoredOnElement = new FhirDateTime(AusstellungsDatum.Value.Year, AusstellungsDatum.Value.Month, AusstellungsDatum.Value.Day); }
                else
                {
                    // Without an issue date, the environment's current date is used, so AuthoredOn
                    // is always filled; only the year, month and day are kept.
                    var aktuellesDatum = Umgebung.Instanz.AktuelleZeit.Date;
                    ressource.AuthoredOnElement = new FhirDateTime(aktuellesDatum.Year, aktuellesDatum.Month, aktuellesDatum.Day);
                }

                //Aussteller
                ressource.Requester = new ResourceReference(Aussteller.LokaleUrl);

                //Versicherungsdaen
                ressource.Insurance.Add(new ResourceReference(Versicherung.LokaleUrl));

                //Bemerkung
                if (!string.IsNullOrEmpty(Bemerkung))
                {
                    var note = new Annotation();
                    note.Text = new Markdown(Bemerkung.Left(160));
                    ressource.Note.Add(note);
                }

                //Dosierung
                var dosage = new Dosage();
                // The flag extension is always present and carries IstDosierung even when it is
                // null.
                dosage.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_DosageFlag", new FhirBoolean(IstDosierung));
                if (IstDosierung.HasValue)
                {
                    // The text is written only when the flag is true and text exists; with false
                    // or null, any Dosierung text is dropped.
                    if (IstDosierung.Value && !string.IsNullOrEmpty(Dosierung))
                    { dosage.Text = Dosierung.Left(60); }
                }
                ressource.DosageInstruction.Add(dosage);

                //Menge
                ressource.DispenseRequest = new MedicationRequest.DispenseRequestComponent();
                // The amount is the number of packages, given as a UCUM quantity with the
                // {Package} code.
                ressource.DispenseRequest.Quantity = new Quantity();
                ressource.DispenseRequest.Quantity.Value = PackungsAnzahl;
                ressource.DispenseRequest.Quantity.System = "http://unitsofmeasure.org";
                ressource.DispenseRequest.Quantity.Code = "{Package}";

                //Arzneimittelaustausch
                ressource.Substitution = new MedicationRequest.SubstitutionComponent();
                // AutIdem true marks substitution as allowed.
                ressource.Substitution.Allowed = new FhirBoolean(AutIdem);
            }
            catch (ErezeptException xex)
            {
                // An ErezeptException from the steps above is thrown again as is. Any other
                // exception, including one caused by a null linked object, is wrapped in an
                // ErezeptException with a German message.
                throw xex;
            }
            catch (Exception ex)
            {
                throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Verordnung-Daten", ex);
            }
            return ressource;
        }

        #endregion FHIR

        #endregion
    }
}
