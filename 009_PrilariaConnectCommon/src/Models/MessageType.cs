namespace Prilaria.Connect.Common.Models
{
    /// <summary>
    /// Values are numbered by position, so new members go at the end to keep any stored numbers
    /// valid.
    /// </summary>
    public enum MessageType
    {
        Unbekannt,
        eArztbrief,
        eArztbriefQuittung,
        eArztbriefPruefProtokoll,
        eDMP,
        eDMPQuittung,
        DALEUV,
        DALEUVQuittung,
        ClickAbrechnung,
        ClickAbrechnungQuittung,
        ClickAbrechnungRueckMeldung,
        eNachricht,
        eNachrichtQuittung,
        eNachrichtPruefProtokoll,
        LdtBefundLieferung,
        LdtBefundQuittung,
        LdtBefundStatus,
        LdtBefundTrigger,
        EtsAnforderungMuster6,
        EtsLieferungMuster6,
        EtsAnforderungPtv11,
        EtsLieferungPtv11,
        EtsFehlernachricht,
        EtsAbrechnungsinformationAnforderung,
        EtsAbrechnungsinformationLieferung,
        Fehlernachricht,
        /// <summary>
        /// Delivery notices have no service identifier in KomDienstkennungen.
        /// </summary>
        DeliveryStatusNotification,
        EauLieferung,
        EauStorno,
        EauFehlerKasse,
        KimDefault,
        KimAbwesenheit,
        EauLieferungV11,
        EauStornoV11,
        EauFehlerKasseV11,
        // Die folgenden Namen nutzen KomUtils (Dienstkennung und Datenbankkürzel), die ViewModels und 017.
        eArztbriefPruefprotokoll,
        eNachrichtPruefprotokoll,
        eDmpEinsendung,
        eDmpQuittung,
        DaleUvAuftrag,
        DaleUvQuittung,
        eAbrechnung,
        eAbrechnungQuittung,
        eAbrechnungRueckmeldung,
        LdtLaborbefund,
        LdtLaborbefundQuittung,
        LdtLaborbefundStatus,
        LdtLaborbefundAnforderung,
        VermittlungscodeAnforderung,
        VermittlungscodeLieferung,
        VermittlungscodePtv11Anforderung,
        VermittlungscodePtv11Lieferung,
        eTsFehler,
        TssZusatzhonorarAnforderung,
        TssZusatzhonorarLieferung,
        KvCfnFehler,
        eAu,
        eAuStorno,
        eAuFehler,
        eAuV11,
        eAuStornoV11,
        eAuFehlerV11,
        KimMailDefault,
        KimMailAbwesenheitsnotiz,
        /// <summary>
        /// Zustellbericht (DSN, multipart/report delivery-status).
        /// </summary>
        Ndr,
        /// <summary>
        /// Lesebestätigung (MDN, multipart/report disposition-notification), ohne und mit weiteren Inhalten.
        /// </summary>
        Quittung,
        Quittung_und_Inhaltsdaten,
        /// <summary>
        /// Selbst geschriebene Nachricht ohne Dienstkennung.
        /// </summary>
        Normal,
        // Andere Namen derselben Typen: ein versendeter Arztbrief (EArztbrief) ist beim Lesen ein
        // eArztbrief (Arztbrief), ein Zustellbericht ein Ndr, die Fehlernachricht der Kasse eine eAU-Fehlernachricht.
        EArztbrief = eArztbrief,
        Arztbrief = eArztbrief,
        MailInDeliveryStatusNotification = Ndr,
        FaultLoadAndStore = eAuFehler,
        FaultReceiveExchange = eAuFehlerV11
    }
}
