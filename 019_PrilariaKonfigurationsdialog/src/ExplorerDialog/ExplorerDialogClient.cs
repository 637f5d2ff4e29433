/*
 * Lets a caller pick a file through the Win32 open-file dialog. ExplorerDialogClient holds the
 * start folder, the title and the extension filter. Its open method constructs an ExplorerDialog,
 * whose constructor shows the dialog modally and stores the chosen path, and then returns that
 * path. The whole dialog runs inside the constructor, so the path is ready as soon as construction
 * ends.
 */
using System;
using System.Windows.Controls;
using Microsoft.Win32;

namespace Prilaria.Konfigurationsdialog.ExplorerDialog
{
    class ExplorerDialogClient
    {
        internal String _elPfad;
        internal String _titel;
        internal String _filter;
        
        public ExplorerDialogClient(String elPfad, String title, String anzuzeigendeDateiendung)
        {
            _elPfad = elPfad;
            _titel = title;

            // The filter pairs the given extension with an all-files entry, e.g. ".pem" gives
            // "(*.pem)|*.pem|All files (*.*)|*.*", and ".p12" in any casing becomes the upper-case
            // ".P12" form.
            if (anzuzeigendeDateiendung.Equals(".P12", StringComparison.OrdinalIgnoreCase))
                _filter = "(*.P12)|*.P12|All files (*.*)|*.*";
            else
                _filter = "(*" + anzuzeigendeDateiendung + ")|*" + anzuzeigendeDateiendung + "|All files (*.*)|*.*";
        }

        public String OeffneDialogUndGibGewaehlteDateiAlsStringZurueck()
        {
            ExplorerDialog explorerdialog = new ExplorerDialog(this);

            return explorerdialog.gewaehlterPfad;
        }
    }

    /// <summary>
    /// Interaktionslogik für ExplorerDialog.xaml
    /// </summary>
    public partial class ExplorerDialog : UserControl
    {
        internal String gewaehlterPfad { get; set; }

        internal ExplorerDialog(ExplorerDialogClient client)
        {
            InitializeComponent();

            var fileDialog = new OpenFileDialog();

            fileDialog.InitialDirectory = client._elPfad;
            fileDialog.Title = client._titel;
            fileDialog.Filter = client._filter;

            fileDialog.ShowDialog();

            // If the user cancels, FileName keeps its default empty string, so the caller receives
            // an empty string.
            this.gewaehlterPfad = fileDialog.FileName;
        }
    }
}
