/*
 * Carries the outcome of a signature verification through a COM dispatch interface: the signed
 * document, the high-level result and its timestamp, any updated signature, and the checked
 * certificates.
 */
namespace Prilaria.TI.Konnektor
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides the interface for the verify result container.
    /// </summary>
    [GuidAttribute("CC82F42A-1178-4277-8015-77073FEB05E7")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainerVerifyResultat
    {
        // DFDL: Interfaces
        Dokument DokumentMitSignatur { get; set; }
        string HigLevelResult { get; set; }
        string TimestampType { get; set; }
        object UpdatedSignatureItem { get; set; }
        string UpdatedSignatureSchemaRefs { get; set; }
        string UpdatedSignatureType { get; set; }
        DateTime VerificationResultTimestamp { get; set; }

        /// <summary>
        /// A jagged array, so several byte blobs of differing length can be returned, one per inner
        /// array.
        /// </summary>
        byte[][] PruefZertifikat { get; set; }
    }
}
