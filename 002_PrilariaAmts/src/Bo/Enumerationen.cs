using System;

namespace Prilaria.Amts.Bo
{
    /// <summary>
    /// Status der eMP-Daten. Wird als Zahl in ti_amts.status gespeichert, daher sind die Werte fest.
    /// </summary>
    public enum EmpStatus
    {
        Unbekannt = 0,
        Gelesen = 1,
        Geschrieben = 2,
        Erstellt = 3,
        Geloescht = 4
    }

    /// <summary>
    /// Die im Dialog durchgeführten Aktionen, werden als Rückmeldung an die EL gegeben.
    /// </summary>
    [Flags]
    public enum AktionenTyp
    {
        Keine = 0,
        EmpGelesen = 1,
        EmpGeschrieben = 2,
        EmpGeloescht = 4,
        EinwilligungGelesen = 8,
        EinwilligungGeschrieben = 16,
        EmpUebertragen = 32
    }

    /// <summary>
    /// Herkunft der angezeigten Einwilligungs- bzw. eMP-Daten
    /// </summary>
    public enum DatenQuelleOrt
    {
        NichtVorhanden,
        Karte,
        LokalErstellung,
        LokalKarte,
        Bmp
    }

    /// <summary>
    /// Schritte der Übertragung des eMPs von der alten auf die neue eGK
    /// </summary>
    public enum UebertragungStatus
    {
        NochNichtGestartet,
        Start,
        KarteAltGelesen,
        EinwilligungAltGelesen,
        EmpAltGelesen,
        EgkGewechseltAufNeu,
        EinwilligungNeuGeschrieben,
        EmpNeuGeschrieben,
        EgkGewechseltAufAlt,
        Ende,
        Fehler,
        Abbruch
    }

    /// <summary>
    /// Auslastung des Speicherplatzes für den eMP auf der eGK
    /// </summary>
    public enum EmpAuslastung
    {
        Unbekannt,
        Frei,
        FastVoll,
        Voll,
        ZuGross
    }

    /// <summary>
    /// Geschlecht nach den Codes der eGK (egk_psex)
    /// </summary>
    public enum Geschlecht
    {
        X,
        M,
        W,
        D
    }
}

namespace Prilaria.Amts.Bo.Ti
{
    /// <summary>
    /// Wessen PIN auf der eGK: des Versicherten oder seines Vertreters
    /// </summary>
    public enum PinPerson
    {
        Versicherter,
        Vertreter
    }

    /// <summary>
    /// Welche Daten ein TiErgebnis enthält
    /// </summary>
    public enum TiErgebnisTyp
    {
        Unbekannt,
        eMP,
        Einwilligung
    }
}
