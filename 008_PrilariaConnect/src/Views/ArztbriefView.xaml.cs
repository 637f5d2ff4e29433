using System.Windows.Controls;

namespace Prilaria.Connect.Views {
    /// <summary>
    ///     Interaction logic for ArztbriefView.xaml
    /// </summary>
    public partial class ArztbriefView : UserControl {
        /// <summary>
        /// Only loads the XAML; the attachment list has no code-behind here.
        /// </summary>
        public ArztbriefView() {
            InitializeComponent();
        }
    }
}
