namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// DMP bei der gkv-Versicherung 
    /// </summary>
    internal enum DmpTyp
    {
        /// <summary>
        /// nicht gesetzt
        /// </summary>
        NichtGesetzt,
        /// <summary>
        /// Diabetes Typ2
        /// </summary>
        DM2,
        /// <summary>
        /// Brustkrebs
        /// </summary>
        BRK,
        /// <summary>
        /// Koronare Herzkrankheit
        /// </summary>
        KHK,
        /// <summary>
        /// Diabetes Typ1
        /// </summary>
        DM1,
        /// <summary>
        /// Asthma
        /// </summary>
        Asthma,
        /// <summary>
        /// Chronisch obstruktive Lungenkrankheit
        /// </summary>
        COPD,
        /// <summary>
        /// Herzinsuffizient
        /// </summary>
        HI,
        /// <summary>
        /// Depression
        /// </summary>
        Depression,
        /// <summary>
        /// Rückenschmerzen
        /// </summary>
        Ruckenschmerz,
        /// <summary>
        /// Rheuma
        /// </summary>
        Rheuma,
        /// <summary>
        /// Osteoporose
        /// </summary>
        Osteoporose
    }
}
