using Prilaria.Konfigurationsdialog.Data;
using Prilaria.Konfigurationsdialog.Logging;
using Prilaria.Konfigurationsdialog.View;
using System.Runtime.InteropServices;

namespace Prilaria.Konfigurationsdialog
{
    /// <summary>
    /// COM entry point for the practice software: opens the TI configuration as a modal dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("3C0B5E2A-7D41-4F8E-9B16-5A2D8E4C9F31")]
    [ProgId("Prilaria.Konfigurationsdialog.Client")]
    public class KonfigurationsdialogClient
    {
        public void StartenKonfigurationsdialog(string elPfad, string elMandant, string arbeitsplatz)
        {
            var verbindungsinformationen = new Verbindungsinformationen { ElPfad = elPfad, Elmandant = elMandant, Arbeitsplatz = arbeitsplatz };
            var dataManager = new DataManager(verbindungsinformationen, new KonfigurationLogger(elPfad, arbeitsplatz));
            ZeigenDialog(dataManager, verbindungsinformationen);
        }

        // Kept apart so that the WPF types are loaded only when the window opens.
        private static void ZeigenDialog(DataManager dataManager, Verbindungsinformationen verbindungsinformationen)
        {
            new KonfigurationsdialogWindow(dataManager, verbindungsinformationen).ShowDialog();
        }
    }
}
