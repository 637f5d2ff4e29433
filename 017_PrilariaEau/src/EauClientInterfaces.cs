using Hl7.Fhir.Model;
using MimeKit;
using Prilaria.Connect.Common.Helper;
using Prilaria.Eau.Data;
using Prilaria.Logger;
using System;
using System.Data.OleDb;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Timers;
using ILogger = Prilaria.Logger.ILogger;
using Task = System.Threading.Tasks.Task;

namespace Prilaria.Eau
{
    /// <summary>
    /// Interface of EAU client.
    /// </summary>
    [Guid("BFA2A7B5-C331-4E39-8B8B-8EF962764284")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEauClient
    {
        /// <summary>
        /// Property for connect path for data in el system. Normally inherited from el session.
        /// If not set otherwise the singleton instance is used.
        /// </summary>
        [DispId(1001)]
        string ElPfad { get; set; }

        /// <summary>
        /// Station identifier. Used for selecting special configurations per station.
        /// If not set otherwise the singleton instance is used.
        /// </summary>
        [DispId(1002)]
        string Station { get; set; }

        /// <summary>
        /// Mandant number. Used for selecting special configurations per instance.
        /// If not set otherwise the singleton instance is used.
        /// </summary>
        [DispId(1003)]
        string Mandant { get; set; }

        /// <summary>
        /// Determines whether this instance is a el-subsystemt or the main system. Used for selecting special configurations per instance.
        /// If not set otherwise the singleton instance is used.
        /// </summary>
        [DispId(1004)]
        bool IstNebenstelle { get; set; }

        /// <summary>
        /// Determines whether this instance is a purely internal test system. Used for selecting special configurations per instance.
        /// If not set otherwise the singleton instance is used.
        /// </summary>
        [DispId(1005)]
        bool IstTestModus { get; set; }

        /// <summary>
        /// Determines the name/account within E-L and optional KoopKasse and magic phrase. Used for selecting special configurations per instance.
        /// Format: 'EL-Loginname' or 'EL-Loginname-KoopKasse' or  'EL-Loginname-KoopKasse-Zauberfloete'.
        /// If not set otherwise the singleton instance is used.
        /// </summary>
        [DispId(1006)]
        string Login { get; set; }

        /// <summary>
        /// Sends the given eaus to the Telematikinfrastruktur
        /// </summary>
        /// <param name="ids">IDs of the eaus to send, separated by "/"</param>
        /// <returns></returns>
        [DispId(5001)]
        string SendEaus(string ids);

        /// <summary>
        /// Sends the given eaus to the Telematikinfrastruktur
        /// </summary>
        /// <param name="ids">IDs of the eaus to send</param>
        /// <returns></returns>
        [DispId(5002)]
        string SendEauStornos(string ids);

        /// <summary>
        /// Shows an eAU in a dialogue allowing modifications
        /// </summary>
        /// <param name="id">Id of the eau in eau_send</param>
        /// <returns></returns>
        [DispId(5003)]
        string ShowEau(string id);

        /// <summary>
        /// Shows an eAU Storno in a dialogue allowing modifications
        /// </summary>
        /// <param name="id">Id of the eau in eau_send</param>
        /// <returns></returns>
        [DispId(5004)]
        string ShowEauStorno(string id);

        /// <summary>
        /// Receives DSNs for eaus.
        /// </summary>
        /// <param name="ids">Ids of eau in eau.dbf</param>
        /// <returns></returns>
        [DispId(5005)]
        string Receive(string ids);

        /// <summary>
        /// Starts a timmer to call methods internally to e.g. receive DSNs.
        /// </summary>
        /// <param name="intervall"></param>
        [DispId(5006)]
        void StartTimer(int intervall);

        /// <summary>
        /// Stops the internal timer.
        /// </summary>
        [DispId(5007)]
        void StopTimer();
    }

    /// <summary>
    /// Eventumleitung der eAU Klasse.
    /// </summary>
    [Guid("69025FA2-3E29-43E0-8F5B-97306397E564")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IEauEvents
    {
        /// <summary>
        /// Event for notifying timers.
        /// </summary>
        [DispId(1)]
        void TimerFired(string param);
    }
}
