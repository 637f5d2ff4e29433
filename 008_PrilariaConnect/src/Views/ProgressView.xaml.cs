/*
 * Shows a progress window that is its own DataContext and exposes its own bindable progress
 * properties. Once loaded, it awaits the view model's Send, then marks itself closable and closes.
 * Until then, the Closing handler cancels every close attempt. A Progress<ProgressMessage> copies
 * each reported Fortschritt and FortschrittText into the bound properties.
 */
using System;
using System.Windows;
using Prilaria.Common.Wpf;
using Prilaria.Connect.ViewModels;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaction logic for Progress.xaml
    /// </summary>
    public partial class ProgressView : WindowBase
    {


        private string _fortschrittText;
        public string FortschrittText
        {
            get { return _fortschrittText; }
            set { SetProperty(ref _fortschrittText, value, "FortschrittText"); }
        }
        private string _beschreibung;
        public string Beschreibung
        {
            get { return _beschreibung; }
            set { SetProperty(ref _beschreibung, value, "Beschreibung"); }
        }
        private double _fortschritt;
        public double Fortschritt
        {
            get { return _fortschritt; }
            set { SetProperty(ref _fortschritt, value, "Fortschritt"); }
        }

        private double _maximum;
        public double Maximum
        {
            get { return _maximum; }
            set { SetProperty(ref _maximum, value, "Maximum"); }
        }
        private double _minimum;
        public double Minimum
        {
            get { return _minimum; }
            set { SetProperty(ref _minimum, value, "Minimum"); }
        }
        private bool _isIndeterminate;
        public bool IsIndeterminate
        {
            get { return _isIndeterminate; }
            set { SetProperty(ref _isIndeterminate, value, "IsIndeterminate"); }
        }




        Progress<ProgressMessage> _progress;
        ProgressViewModel vm;
        bool _closable;
        public ProgressView(ProgressViewModel vm)
        {
            InitializeComponent();
            this.vm = vm;
            this.DataContext = this;
            // Progress<T> captures the synchronization context that is current when it is
            // constructed. Because this runs on the UI thread, ProgressChanged is raised there and
            // can set bound properties directly.
            _progress = new Progress<ProgressMessage>();
            _progress.ProgressChanged += _progress_ProgressChanged;
        }

        private void _progress_ProgressChanged(object sender, ProgressMessage e)
        {
            Fortschritt = e.Fortschritt;
            FortschrittText = e.FortschrittText;
        }

        /// <summary>
        /// An event handler has to be async void. The window stays open until Send completes.
        /// </summary>
        private async void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            await vm.Send();
            // Set before Close so that the Closing handler lets this close go through.
            _closable = true;
            this.Close();
        }

        private void WindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancels closes started by the user, such as the close button or Alt+F4, while
            // sending is still in progress.
            if (!_closable)
            {
                e.Cancel = true;
            }
        }

        public class ProgressMessage
        {
            public string FortschrittText { get; set; }
            public double Fortschritt { get; set; }
        }
    }
}
