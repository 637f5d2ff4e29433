using Prilaria.Common.Wpf;
using Prilaria.Connect.ViewModels;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Signaturdialog: schließt mit true, sobald alle Dokumente signiert sind; "Ohne Signatur" schließt mit false.
    /// </summary>
    public partial class SignaturView : WindowBase
    {
        public SignaturView(SignaturViewModel vm)
        {
            InitializeComponent();
            DataContext = vm;
            vm.SignaturAbgeschlossen += (sender, alle) =>
            {
                if (alle)
                {
                    DialogResult = true;
                }
            };
        }
    }
}
