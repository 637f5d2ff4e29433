using System;
using System.Runtime.InteropServices;

namespace Prilaria.TI.Konnektor
{



    /// <summary>
    /// Enthält das Ergebnis des Aufrufes von Konnektor.CheckCertificateExpiration.
    /// </summary>
    [System.Runtime.InteropServices.Guid("2C940D43-4D74-4CA2-83FA-9DF11CF145C4")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainerCheckCertificateResultat
    {
        /// <summary>
        /// Fehlerzahl
        /// </summary>
        string ErrorID { get; set; }
        /// <summary>
        /// Fehlerzeitstempel
        /// </summary>
        DateTime ErrorTimestamp { get; set; }
        /// <summary>
        /// Liste aller Fehler
        /// </summary>
        FehlerTrace[] ErrorTraces { get; set; }
        /// <summary>
        /// Liste der Zertifikate.
        /// </summary>
        Zertifikatsablauf[] Ablaufliste { get; set; }
        /// <summary>
        /// Prüfergebnis
        /// </summary>
        string CheckResult { get; set; }
    }
}
