/*
 * Shows a modal window bound to an operation manager while its work finishes, and closes the
 * window once the manager reports it is no longer working. Show sets the manager as both the field
 * and the DataContext, takes the title from the entry assembly's title attribute and blocks in
 * ShowDialog. The Loaded handler then watches the manager's property changes, and the cancel
 * button only asks the manager to cancel.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;

namespace x.common.WPF.Threading
{
    internal partial class OperationFinishingDialog : Window
    {
        private UIControlledOperationManager _operationManager;
        public static void Show(UIControlledOperationManager operationManager)
        {
            var window = new OperationFinishingDialog
            {
                _operationManager = operationManager,
                DataContext = operationManager,
            };

            window.Title = ((AssemblyTitleAttribute)Attribute.GetCustomAttribute(Assembly.GetEntryAssembly(), typeof(AssemblyTitleAttribute))).Title;

            window.ShowDialog();
        }

        /// <summary>
        /// Set before Close, so the subscription and the immediate check never both close the
        /// window.
        /// </summary>
        private bool _closed = false;

        public OperationFinishingDialog()
        {
            InitializeComponent();
        }

        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            _operationManager.PropertyChanged += (sender2, arg) =>
            {
                if (!_operationManager.Working && !_closed)
                {
                    _closed = true;
                    Close();
                }
            };

            // The work may already have finished before the window loaded, and then no further
            // property change would arrive to close it.
            if (!_operationManager.Working && !_closed)
            {
                _closed = true;
                Close();
            }
        }

        private void BtnCancelClick(object sender, RoutedEventArgs e)
        {
            _operationManager.RequestCancelling();
        }
    }
}
