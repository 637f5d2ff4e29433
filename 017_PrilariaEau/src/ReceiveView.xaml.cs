/*
 * Shows a modal busy window that receives replies through the view model as soon as it loads, then
 * closes itself. The Closing handler cancels every close attempt until Receive has finished, so
 * the user cannot dismiss the window mid-transfer. The window is its own DataContext, so bindings
 * reach BusyMessage, IsBusy and Vm.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Prilaria.Common.Wpf;
using Prilaria.Eau.Helper;

namespace Prilaria.Eau
{
    public partial class ReceiveView : WindowBase
    {
        private string _busyMessage;
        private bool _isBusy;
        private bool _closeable;
        
        public string BusyMessage
        {
            get => _busyMessage;
            set => SetProperty(ref _busyMessage, value);
        }
        
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }
        
        public ReceiveViewModel Vm { get; set; }
        
        public ReceiveView(ReceiveViewModel vm)
        {
            InitializeComponent();
            Vm = vm;
            DataContext = this;
        }
        
        private async void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            await Receive();
        }
        
        private async Task Receive()
        {
            try
            {
                IsBusy = true;
                BusyMessage = "Empfange Rückmeldungen";
                // The finally block sets _closeable before Close, so the window closes whether
                // Receive succeeds or throws.
                await Vm.Receive(Vm.Ids);
            }
            finally
            {
                IsBusy = false;
                _closeable = true;
                Close();
            }
        }

        private void WindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!_closeable)
            {
                // Cancels user-initiated closes, such as the title-bar button or Alt+F4, while a
                // transfer is running.
                e.Cancel = true;
            }
        }

        private void WindowBase_SourceInitialized(object sender, EventArgs e)
        {
            this.DisableMinimizeWindowButton();
            this.DisableMaximizeWindowButton();
        }
    }
}
