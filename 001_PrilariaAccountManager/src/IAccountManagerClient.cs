/*
 * Exposes the account manager to COM clients through a dispatch-only interface covering
 * initialization, account creation, client-module start, stop and status, route checks and
 * setting, and client-module data creation; every member returns a string.
 */
using System;
using System.Runtime.InteropServices;

namespace Prilaria.AccountManager
{
    /// <summary>
    /// Wird für das Vorweg-Binding benötigt und vom Client verwendet, der den AccountManager einbinden will.
    /// </summary>
    [ComVisible(true)]
    [Guid("A29E055E-EC39-441A-A711-1AC17D2DE34C")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAccountManagerClient
    {
        /// <summary>
        /// Callers that bind ahead of time use these fixed dispatch IDs and the interface GUID, so
        /// changing either breaks them.
        /// </summary>
        [DispId(8201)]
        string Initialisierung(string elMandant, string elWinPfad, string arbeitsPlatz, bool istNebenstelle, string elLokal);

        [DispId(8202)]
        string ErstellenKimAccount();

        [DispId(8203)]
        string IstClientmodulAktiv();

        [DispId(8204)]
        string StartenClientModul();

        [DispId(8205)]
        string BeendenClientModul();

        [DispId(8206)]
        string SindRoutenGesetzt();

        [DispId(8207)]
        string SetztenRouten();

        [DispId(8208)]
        string ErstellenClientmodulDaten(string updateOrdner);

    }
}
