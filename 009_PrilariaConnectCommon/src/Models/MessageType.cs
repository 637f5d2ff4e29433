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
        EauFehlerKasseV11
    }
}
