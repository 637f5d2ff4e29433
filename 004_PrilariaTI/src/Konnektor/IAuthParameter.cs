namespace Prilaria.TI.Konnektor
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Parameter für Authentisierung.
    /// </summary>
    [Guid("06F1185D-D2CD-4BCB-9837-8FFBE39A1EE3")]
	[ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAuthParameter
    {
        /// <summary>
        /// Kartenhandle
        /// </summary>
        string KartenHandle { get; set; }

        /// <summary>
        /// Mimetype
        /// </summary>
        string MimeType { get; set; }

        /// <summary>
        /// ID
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// Signaturtype
        /// </summary>
        string SignatureType { get; set; }

        /// <summary>
        /// RefType
        /// </summary>
        string RefType { get; set; }

        /// <summary>
        /// Uri
        /// </summary>
        string RefUri { get; set; }

        /// <summary>
        /// SchemaReferenz
        /// </summary>
        string SchemaRefs { get; set; }

        /// <summary>
        /// SignatureSchemes
        /// </summary>
        string SignatureSchemes { get; set; }

        /// <summary>
        /// Wert als Byte-Array
        /// </summary>
        byte[] Base64Value { get; set; }

    }
}
