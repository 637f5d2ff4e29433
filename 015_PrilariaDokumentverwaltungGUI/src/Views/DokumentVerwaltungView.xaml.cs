using System;
using System.ComponentModel;
using Prilaria.Common.Wpf;
using Prilaria.Logger;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// The window of the document management. ViewManager puts MainStructure into
    /// MainContentGrid; the window's size and place are kept through FormDimStore, and
    /// OnClosingAction (saving the splitter sizes) runs when it closes.
    /// </summary>
    public partial class DokumentVerwaltungView : WindowBase
    {
        public ILogger Logger { get; set; }

        public Action OnClosingAction { get; set; }

        public DokumentVerwaltungView()
        {
            InitializeComponent();
            SourceInitialized += (s, e) => RestoreFormDimension();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
            if (e.Cancel) return;
            try
            {
                OnClosingAction?.Invoke();
                SaveFormDimension();
            }
            catch (Exception ex)
            {
                Logger?.Error(ex, "Fehler beim Schließen der Dokumentenverwaltung");
            }
        }
    }
}
