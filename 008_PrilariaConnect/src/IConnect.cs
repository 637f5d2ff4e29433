using System.Runtime.InteropServices;

namespace Prilaria.Connect
{
    /// <summary>
    /// Die IConnect-Schnittstelle enthält die öffentlichen Methoden und Eigenschaften, die von anderen Anwendungen aufgerufen werden können.
    /// </summary> 
    [ComVisible(true)]
    [Guid("9C9F0894-4ABF-4265-AF1B-6314C16ECBCF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IConnect
    {
        /// <summary>
        /// DispIds are the numbers COM late-binding clients call by, so existing ones must not
        /// change or be reused.
        /// </summary>
        [DispId(1001)]
        string ElPfad { get; set; }

        [DispId(1002)]
        string Station { get; set; }

        [DispId(1003)]
        string Mandant { get; set; }

        [DispId(1004)]
        bool IstNebenstelle { get; set; }

        [DispId(1005)]
        bool IstTestModus { get; set; }

        [DispId(1006)]
        string Login { get; set; }

        /// <summary>
        /// The optional sofort parameter defaults to false for COM callers that omit it.
        /// </summary>
        [DispId(5001)]
        void ShowArztbriefVersand(string patNr, string lanrSender, string lanrEmpfaenger, string pdf, string profil, bool sofort = false);

        /// <summary>
        /// A handle of 0 is the default when the caller passes none.
        /// </summary>
        [DispId(5002)]
        void ShowZentrale(int handle = 0);

        [DispId(5003)]
        string ShowAdressVerzeichnis();

        [DispId(5004)]
        bool CloseKrankenBlatt(string patNr);

        [DispId(5005)]
        void ShowMessage(string messagePfad);

        /// <summary>
        /// Takes and returns plain strings so that IDispatch clients can call it without extra
        /// marshaling types.
        /// </summary>
        [DispId(5006)]
        string SendArztbrief(string parameter);

        /// <summary>
        /// Accident-insurance methods use the separate 5010 range next to the letter methods.
        /// </summary>
        [DispId(5010)]
        string SendDaleUvAbrechnung(string parameter);

        [DispId(5011)]
        string ReceiveDaleUvQuittung(string parameter);
    }

    /// <summary>
    /// Die IConnectEvents-Schnittstelle enthält die Ereignisse, die von Connect gefeuert werden und von aufrufenden Anwendung abgearbeitet werden können.
    /// </summary>
    [ComVisible(true)]
    [Guid("452B8661-A1C2-4CF6-BD8B-16C085CAC14D")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IConnectEvents
    {
        /// <summary>
        /// Das Ereignis "ArztbriefVersandClosed" wird gefeuert, wenn der Bereich "ArztbriefVerand" wieder geschlossen wird.
        /// </summary>
        [DispId(1)]
        void ArztbriefVersandClosed(string param);

        /// <summary>
        /// Das Ereignis "ZentraleClosed" wird gefeuert, wenn die Applikation Connect geschlossen wird.
        /// </summary>
        [DispId(2)]
        void ZentraleClosed(string param);

        /// <summary>
        /// Das Ereignis "OpenKrankenblatt" wird gefeuert, wenn das Krankenblatt geöffnet werden soll.
        /// </summary>
        [DispId(3)]
        void OpenKrankenblatt(string param);

        /// <summary>
        /// Das Ereignis "Versendung eines Arztbriefes" wird gefeuert, wenn ein Arztbrief gesendet wird.
        /// </summary>
        [DispId(5)]
        void ArztbriefVersendet(string param);

        /// <summary>
        /// Das Ereignis "Zuordnung einer Nachricht zu einem Patienten"
        /// </summary>
        [DispId(6)]
        void ArztbriefZugeordnet(string param);
    }
}
