/*
 * Gathers service identifiers as string constants, one for each combination of service, message
 * kind and version. Each value has three semicolon-separated fields: "eDMP;Einsendung;V1.0" splits
 * into "eDMP", "Einsendung" and "V1.0". Because the version is part of the text, every version of
 * a message has its own constant, and text compared against these values must match in all three
 * fields. The class is static and holds only constants, so nothing has to be set up before use.
 */
namespace Prilaria.Connect.Common
{
    public static class KomDienstkennungen
    {
        public const string Fehlernachricht = "KVCFN;Fehlernachricht;V1.0";

        public const string ArztbriefVersand = "Arztbrief;VHitG-Versand;V1.0";

        public const string ArztbriefQuittung = "Arztbrief;Eingangsbestaetigung;V1.0";

        public const string ArztbriefPruefprotokoll = "Arztbrief;Pruefprotokoll;V1.0";

        /// <summary>
        /// This has the same first two fields as ArztbriefVersand above and differs only in the
        /// version, so a comparison against one of them never matches the other.
        /// </summary>
        public const string ArztbriefVersand1_2 = "Arztbrief;VHitG-Versand;V1.2";

        public const string ArztbriefQuittung1_2 = "Arztbrief;Eingangsbestaetigung;V1.2";

        public const string eDMPEinsendung = "eDMP;Einsendung;V1.0";

        public const string eDMPQuittung = "eDMP;Quittung;V1.0";

        public const string DaleUVEinsendung = "DALE-UV;Einsendung;V1.0";

        public const string DaleUVQuittung = "DALE-UV;Quittung;V1.0";

        /// <summary>
        /// The 1ClickAbrechnung group has three kinds, Lieferung, Eingangsbestaetigung and
        /// Rueckmeldung, in V1.0 here and again in V2.0 below.
        /// </summary>
        public const string ClickAbrechnungLieferung = "1ClickAbrechnung;Lieferung;V1.0";

        public const string ClickAbrechnungQuittung = "1ClickAbrechnung;Eingangsbestaetigung;V1.0";

        public const string ClickAbrechnungRueckmeldung = "1ClickAbrechnung;Rueckmeldung;V1.0";

        public const string ClickAbrechnungLieferungV2 = "1ClickAbrechnung;Lieferung;V2.0";

        public const string ClickAbrechnungQuittungV2 = "1ClickAbrechnung;Eingangsbestaetigung;V2.0";

        public const string ClickAbrechnungRueckmeldungV2 = "1ClickAbrechnung;Rueckmeldung;V2.0";

        /// <summary>
        /// The abD values use "abD-" plus a suffix as the service name, with Einsendung or Quittung
        /// as the kind. AbDQuittung alone uses the bare name "abD".
        /// </summary>
        public const string AbDeHKSEinsendung = "abD-eHKS;Einsendung;V1.0";

        public const string AbDFEKEinsendung = "abD-FEK;Einsendung;V1.0";

        public const string AbDDIAEinsendung = "abD-DIA;Einsendung;V1.0";

        public const string AbDBERSTEinsendung = "abD-BERST;Einsendung;V1.0";

        public const string AbDeHKSQuittung = "abD-eHKS;Quittung;V1.0";

        public const string AbDFEKQuittung = "abD-FEK;Quittung;V1.0";

        public const string AbDDIAQuittung = "abD-DIA;Quittung;V1.0";

        public const string AbDBERSTQuittung = "abD-BERST;Quittung;V1.0";

        public const string AbDQuittung = "abD;Quittung;V1.0";

        /// <summary>
        /// The middle field is empty, so splitting at ';' gives an empty second part. The service
        /// name here is "Nachricht", not "eNachricht" as in the V2.0 and V2.1 values below.
        /// </summary>
        public const string eNachricht = "Nachricht;;V1.0";

        public const string eNachrichtQuittung = "Nachricht;Eingangsbestaetigung;V1.0";

        public const string eNachrichtLieferungV2 = "eNachricht;Lieferung;V2.0";

        public const string eNachrichtQuittungV2 = "eNachricht;Eingangsbestaetigung;V2.0";

        public const string eNachrichtPruefProtokoll = "eNachricht;Pruefprotokoll;V2.0";

        public const string eNachrichtLieferungV2_1 = "eNachricht;Lieferung;V2.1";

        public const string eNachrichtQuittungV2_1 = "eNachricht;Eingangsbestaetigung;V2.1";

        public const string eNachrichtPruefProtokollV2_1 = "eNachricht;Pruefprotokoll;V2.1";

        /// <summary>
        /// The verbatim @ prefix changes nothing here, since these strings contain no backslashes.
        /// </summary>
        public const string LdtBefundLieferung = @"LDT-Befund;Lieferung;V1.0";

        public const string LdtBefundQuittung = @"LDT-Befund;Eingangsbestaetigung;V1.0";

        public const string LdtBefundStatus = @"LDT-Befund;Status;V1.0";

        public const string LdtBefundTrigger = @"LDT-Befund;Trigger;V1.0";

        /// <summary>
        /// The eTS kinds carry extra hyphen-joined parts inside the second field, so the
        /// three-field layout still holds.
        /// </summary>
        public const string EtsVermittlungscodeAnforderungMuster6 = @"eTS;Vermittlungscode-Anforderung-Muster06;V2.0";

        public const string EtsVermittlungscodeLieferungMuster6 = @"eTS;Vermittlungscode-Lieferung-Muster06;V2.0";

        public const string EtsVermittlungscodeAnforderungPTV11 = @"eTS;Vermittlungscode-Anforderung-PTV11;V2.0";

        public const string EtsVermittlungscodeLieferungPTV11 = @"eTS;Vermittlungscode-Lieferung-PTV11;V2.0";

        public const string EtsFehlernachricht = @"eTS;Fehlernachricht;V1.0";

        public const string EtsAbrechnungsinformationAnforderung = @"eTS;TSS-Abrechnungsinformation-Anforderung;V2.0";

        public const string EtsAbrechnungsinformationLieferung = @"eTS;TSS-Abrechnungsinformation-Lieferung;V2.0";

        public const string KimDefault = "KIM-Mail;Default;V1.0";

        public const string KimAbwesenheitsnotiz = "KIM-Mail;Abwesend;V1.0";

        public const string Selbsttest = "Selbsttest;Lieferung;V1.0";

        /// <summary>
        /// The eAU kinds appear in V1.0 here and again in V1.1 below, with the same second fields.
        /// </summary>
        public const string EauLieferung = "eAU;Lieferung;V1.0";

        public const string EauStorno = "eAU;Storno-Arzt;V1.0";

        public const string EauFehlerKasse = "eAU;Fehler-Kasse;V1.0";

        public const string EauLieferungV11 = "eAU;Lieferung;V1.1";

        public const string EauStornoV11 = "eAU;Storno-Arzt;V1.1";

        public const string EauFehlerKasseV11 = "eAU;Fehler-Kasse;V1.1";
    }
}
