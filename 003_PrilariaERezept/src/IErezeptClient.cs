/*
 * Defines the COM automation surface of the e-prescription client: an IDispatch interface with
 * fixed dispatch IDs, plus enums for the runtime environment and for the creation step that was
 * reached.
 */
using Hl7.Fhir.Model;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Daten;
using Prilaria.ERezept.Helfer;
using Prilaria.ERezept.Logging;
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Prilaria.ERezept
{
    /// <summary>
    /// Enum zum Feststellen, welchen Schritt die Erstellung umgab
    /// </summary>
    enum AktionTyp { Unbekannt, Initialisieren, Erstellen, Signieren, Aktivieren }

    #region Interface
    /// <summary>
    /// Interface für Kommunikation mit einem COM-Objekt
    /// </summary>
    [Guid("1AA28200-26D9-4ED0-AB0F-4732D3DBDCA3")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [ComVisible(true)]
    public interface IErezeptClient
    {
        /// <summary>
        /// Late-bound COM callers bind to these dispatch IDs, so changing a number breaks clients
        /// that still use the old one.
        /// </summary>
        [DispId(9506)]
        string Init(string elWinPfad, string elLokalPfad, string  mandant, string  platz, int umgebung);

        /// <summary>
        /// Several medication IDs go in as one array, and the results come back as a string array.
        /// </summary>
        [DispId(9515)]
        string[] ErstellenRezept(string[] medikationId, string lanr, bool erstellenFhirDateien, bool fhirNichtValidieren, bool rezeptNichtAktivieren, string  aktuelleZeit, int Workflowtyp);

        [DispId(9502)]
        string[] LoeschenRezept(string medikationId);

        [DispId(9503)]
        void BeendenClient();

        [DispId(9505)]
        string AbfragenFachdienst();

        [DispId(9504)]
        string[] GematikTest(string medikationId, string lanr, string userId, int testNr);
    }
    #endregion

    /// <summary>
    /// Umgebung, in der der Client arbeitet
    /// </summary>
    enum UmgebungTyp { RU, PU, Titus, RUErp }
}
