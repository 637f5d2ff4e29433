/*
 * Window for the eAU signing dialog. It binds to the view model, loads the cards once it is shown,
 * gives the view model a Close action that runs on the UI thread, and refuses to close while the
 * view model is busy.
 */
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Eau
{
    /// <summary>
    /// Interaktionslogik für EauView.xaml
    /// </summary>
    public partial class EauView
    {
        private EauViewModel _vm;
        public EauViewModel Vm
        {
            get => _vm;
            set => SetProperty(ref _vm, value);
        }

        public EauView(EauViewModel vm)
        {
            InitializeComponent();
            Vm = vm;
            DataContext = Vm;
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            Vm?.LadeKarten();

            // ExecuteSignCommand calls Close after awaiting with ConfigureAwait(false), so that
            // call may come from a pool thread. Dispatcher.Invoke moves the call onto the window's
            // thread.
            Vm.Close = () => Dispatcher?.Invoke(Close);
        }

        private void WindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(Vm.IsBusy)
            {
                // The sign run sets IsBusy back to false before it calls Close, so its own close
                // is not blocked here.
                e.Cancel = true;
            }
        }
    }
}
