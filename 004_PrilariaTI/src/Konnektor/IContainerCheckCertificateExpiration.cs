/*
 * Declares a COM-visible pair of string properties, a card handle and a crypt type.
 */
using System;
using System.Runtime.InteropServices;
namespace Prilaria.TI.Konnektor
{



    /// <summary>
    /// This is a dispatch-only interface, so COM clients bind its members by name at run time.
    /// </summary>
    [Guid("1687F50F-CF59-4998-95AA-FFEF2D6772BC")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IContainerCheckCertificateExpiration
    {
        /// <summary>
        /// Kartenhandle
        /// </summary>
        string CardHandle { get; set; }
        /// <summary>
        /// CryptType
        /// </summary>
        string CryptType { get; set; }
    }
}
