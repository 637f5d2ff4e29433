/*
 * Defines the late-bound COM surface of the connector client. It has five settable configuration
 * properties, then operations for PINs, cards and terminals, events and subscriptions, keep-alive
 * polling, on-card medical data, signing and verification, certificates and EPA records. Every
 * operation except IstKonnektorVerfuegbar takes a KonnektorKontext first and returns an Ergebnis,
 * so COM callers read each outcome from the same result type. Each member carries an explicit
 * DispId, which keeps the dispatch IDs that late-bound callers resolve stable even if members are
 * reordered or added.
 */
namespace Prilaria.TI.Konnektor
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Provides the interface for the connector client.
    /// </summary>
    [GuidAttribute("4A53C82B-58E5-42B2-A7A1-E3798C9E6B46")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IKonnektorClient
    {
        /// <summary>
        /// Properties use the 1002–1006 range and operations start at 5001, which keeps the two
        /// groups apart. A new member needs an ID that no member here already uses.
        /// </summary>
        [DispId(1002)]
        string ElPfad { get; set; }
        [DispId(1003)]
        string Station { get; set; }
        [DispId(1004)]
        string Mandant { get; set; }
        [DispId(1005)]
        string Login { get; set; }
        [DispId(1006)]
        bool IstNebenstelle { get; set; }

        /// <summary>
        /// The PIN operations identify the card by a handle string and the PIN by a PinTyp string
        /// rather than an enum, so PIN type values are not checked at compile time.
        /// </summary>
        [DispId(5001)]
        Ergebnis ChangePin(KonnektorKontext Kontext, string CardHandle, string PinTyp);
        [DispId(5002)]
        Ergebnis UnblockPin(KonnektorKontext Kontext, string CardHandle, string PinTyp, bool SetNewPin);
        [DispId(5003)]
        Ergebnis VerifyPin(KonnektorKontext Kontext, string CardHandle, string PinTyp);
        [DispId(5004)]
        Ergebnis GetPinStatus(KonnektorKontext Kontext, string CardHandle, string PinTyp);
        [DispId(5005)]
        Ergebnis GetDienstVerzeichnis(KonnektorKontext Kontext);
        /// <summary>
        /// mandantWide has no default here, unlike in GetSubscription, so every caller must pass
        /// it.
        /// </summary>
        [DispId(5006)]
        Ergebnis GetKartenTerminals(KonnektorKontext Kontext, bool mandantWide);
        [DispId(5007)]
        Ergebnis GetKarten(KonnektorKontext Kontext, string CtId, string SlotId, bool mandantWide);
        [DispId(5008)]
        Ergebnis ReadVSD(KonnektorKontext Kontext, string EhcHandle, string HpcHandle, bool OnlineCheck, bool OnlineReceipt);
        [DispId(5009)]
        Ergebnis ReadKVK(KonnektorKontext Kontext, string SelectedCard);
        /// <summary>
        /// StopEventService, AbonniereEreignis and AbbestelleEreignis also take an int tnPort, the
        /// same parameter name and type used here.
        /// </summary>
        [DispId(5010)]
        Ergebnis StartEventService(KonnektorKontext Kontext, string tcHost, int tnPort, bool UseTls);
        [DispId(5011)]
        Ergebnis StopEventService(KonnektorKontext Kontext, int tnPort);
        [DispId(5012)]
        Ergebnis AbonniereEreignis(KonnektorKontext Kontext, int tnPort, string tcTopic, string tcFilter);
        [DispId(5013)]
        Ergebnis AbbestelleEreignis(KonnektorKontext Kontext, int tnPort, string SubscriptionID);
        [DispId(5014)]
        Ergebnis GetResourceInformation(KonnektorKontext Kontext, string CardHandle, string CtId, string Iccsn, string SlotId);
        /// <summary>
        /// The default of false makes mandantWide optional. C# callers may omit it, and COM export
        /// marks the parameter optional with that default.
        /// </summary>
        [DispId(5015)]
        Ergebnis GetSubscription(KonnektorKontext Kontext, string SubscriptionID, bool mandantWide = false);
        /// <summary>
        /// Takes an array of subscription IDs, so several subscriptions go into one call, unlike
        /// the single ID in GetSubscription.
        /// </summary>
        [DispId(5016)]
        Ergebnis RenewSubscriptions(KonnektorKontext Kontext, string[] arrSubscriptionID);
        /// <summary>
        /// Timeout is passed as a string here and in EjectCard, unlike the int millisecond interval
        /// of StartKeepAlivePolling.
        /// </summary>
        [DispId(5017)]
        Ergebnis RequestCard(KonnektorKontext Kontext, string CtId, string SlotId, string CardType, string DisplayMsg, string Timeout);
        [DispId(5018)]
        Ergebnis EjectCard(KonnektorKontext Kontext, string CardHandle, string CtId, string SlotId, string DisplayMsg, string Timeout);
        /// <summary>
        /// This is the only operation that returns a bool instead of an Ergebnis.
        /// </summary>
        [DispId(5019)]
        bool IstKonnektorVerfuegbar(KonnektorKontext Kontext);
        /// <summary>
        /// intervallMS defaults to 3000 ms, i.e. 3 seconds, when the caller omits it.
        /// StopKeepAlivePolling takes only the context.
        /// </summary>
        [DispId(5020)]
        Ergebnis StartKeepAlivePolling(KonnektorKontext Kontext, int intervallMS = 3000);
        [DispId(5021)]
        Ergebnis StopKeepAlivePolling(KonnektorKontext Kontext);
        [DispId(5022)]
        Ergebnis ReadNFD(KonnektorKontext Kontext, string EhcHandle, string HpcHandle, bool EmergencyIndicator, bool UpdateIndicator);
        /// <summary>
        /// WriteNFD takes the document both as the string NFDDocument and as the byte array
        /// signierteNFD, while WriteDPE takes only a string.
        /// </summary>
        [DispId(5023)]
        Ergebnis WriteNFD(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string NFDDocument, byte[] signierteNFD);
        [DispId(5024)]
        Ergebnis EraseNFD(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle);
        [DispId(5025)]
        Ergebnis ReadDPE(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, bool EmergencyIndicator, bool UpdateIndicator);
        [DispId(5026)]
        Ergebnis WriteDPE(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string DPEDocument);
        [DispId(5027)]
        Ergebnis EraseDPE(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle);
        [DispId(5028)]
        Ergebnis ReadEMP(KonnektorKontext Kontext, string EhcHandle, string HpcHandle, bool istVertreter);
        [DispId(5029)]
        Ergebnis WriteEMP(KonnektorKontext Kontext, string EhcHandle, string HpcHandle, string MpData, bool istVertreter);

        [DispId(5030)]
        Ergebnis ReadConsent(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle);
        [DispId(5031)]
        Ergebnis WriteConsent(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle, string ConsentData);
        [DispId(5032)]
        Ergebnis DeleteConsent(KonnektorKontext meinKontext, string EhcHandle, string HpcHandle);

        [DispId(5033)]
        Ergebnis SignDocument(KonnektorKontext meinKontext, string CardHandle, ContainerSignRequest SignRequest, string JobNumber, string signaturAlgo);
        [DispId(5034)]
        Ergebnis EnablePin(KonnektorKontext Kontext, string CardHandle, string PinTyp);
        [DispId(5035)]
        Ergebnis DisablePin(KonnektorKontext Kontext, string CardHandle, string PinTyp);
        [DispId(5036)]
        Ergebnis GetJobNumber(KonnektorKontext meinKontext);
        [DispId(5037)]
        Ergebnis VerifyDocument(KonnektorKontext meinKontext, ContainerVerifyRequest VerifyRequest);
        [DispId(5038)]
        Ergebnis ReadCertificate(KonnektorKontext meinKontext, ContainerReadCertificate ReadCert);
        [DispId(5039)]
        Ergebnis VerifyCertificate(KonnektorKontext meinKontext, ContainerVerifyCertificate VerifyCertificateRequest);
        [DispId(5040)]
        Ergebnis AktiviereAktenkonto(KonnektorKontext meinKontext, string EhcHandle, string HomeCommunityID, string KVNR);
        /// <summary>
        /// DispId 5041 is assigned to no member, so the numbers are not contiguous from here on.
        /// </summary>
        [DispId(5042)]
        Ergebnis EpaDokumenteEinstellen(KonnektorKontext meinKontext, ContainerSubmissionSet container);
        /// <summary>
        /// EpaDokumentSuchen, GibEpaOrdner and GibEpaOrdnerInhalt all take the same
        /// ContainerEpaSuchparameter type, so one search-parameter object type serves both document
        /// and folder queries.
        /// </summary>
        [DispId(5043)]
        Ergebnis EpaDokumentSuchen(KonnektorKontext meinKontext, ContainerEpaSuchparameter container);
        [DispId(5044)]
        Ergebnis ErfrageBerechtigung(KonnektorKontext meinKontext, ContainerErfrageBerechtigung container);
        [DispId(5045)]
        Ergebnis ErmittleAktenanbieter(KonnektorKontext meinKontext, string KVNR);
        [DispId(5046)]
        Ergebnis GetEpaAutorisierungsliste(KonnektorKontext meinKontext);

        [DispId(5047)]
        Ergebnis EpaDokumentHerunterladen(KonnektorKontext meinKontext, ContainerEpaDokumentHerunterladen container);
        [DispId(5048)]
        Ergebnis AuthExternalAuthenticate(KonnektorKontext meinKontext, AuthParameter parmAuth);

        [DispId(5049)]
        Ergebnis ActivateComfortSignature(KonnektorKontext meinKontext, string CardHandle);
        /// <summary>
        /// Unlike ActivateComfortSignature, which takes a card handle, this takes a string array
        /// named Parameter.
        /// </summary>
        [DispId(5050)]
        Ergebnis DeActivateComfortSignature(KonnektorKontext meinKontext, string[] Parameter);
        [DispId(5051)]
        Ergebnis GetSignatureMode(KonnektorKontext meinKontext, string CardHandle);
        [DispId(5052)]
        Ergebnis CheckCertificateExpiration(KonnektorKontext meinKontext, ContainerCheckCertificateExpiration CheckCertificateRequest);

        [DispId(5053)]
        Ergebnis GetEpaAutorisierungsZustand(KonnektorKontext meinKontext, ContainerGetAuthorizationState container);

        /// <summary>
        /// The context parameter is lowercase kontext here and in GibEpaOrdnerInhalt, while other
        /// members use Kontext or meinKontext. The exact names matter to COM callers that pass
        /// arguments by name.
        /// </summary>
        [DispId(5054)]
        Ergebnis GibEpaOrdner(KonnektorKontext kontext, ContainerEpaSuchparameter container);

        [DispId(5055)]
        Ergebnis GibEpaOrdnerInhalt(KonnektorKontext kontext, ContainerEpaSuchparameter container);
    }
}
