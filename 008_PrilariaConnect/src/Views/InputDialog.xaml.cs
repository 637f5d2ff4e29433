/*
 * Shows a modal prompt with one question and returns the typed answer, using either a plain text
 * box or a masked password box. The password flag decides which box is hidden, which one gets
 * focus after rendering, and which one Answer reads.
 */
using System;
using System.Windows;

namespace Prilaria.Connect.Views
{
    /// <summary>
    /// Interaction logic for InputDialog.xaml
    /// </summary>
    public partial class InputDialog : Window
    {
        /// <summary>
        /// Set only by the second constructor; Window_ContentRendered and Answer read it so both
        /// use the visible box.
        /// </summary>
        private bool _password;

        /// <summary>
        /// Leaves _password false, so Answer reads the text box.
        /// </summary>
        public InputDialog()
        {
            InitializeComponent();
        }
        public InputDialog(string question, bool password, string title = "Eingabe", string defaultAnswer = "")
        {
            this.InitializeComponent();
            this._password = password;
            this.lblQuestion.Content = question;
            if (password)
            {
                // In password mode defaultAnswer is ignored.
                this.txtAnswer.Visibility = Visibility.Collapsed;
            }
            else
            {
                this.txtPassword.Visibility = Visibility.Collapsed;
                this.txtAnswer.Text = defaultAnswer;
            }
            this.Title = title;
        }

        private void btnDialogOk_Click(object sender, RoutedEventArgs e)
        {
            // For a window opened with ShowDialog, this closes it and ShowDialog returns true.
            this.DialogResult = true;
        }

        /// <summary>
        /// Focus is set after rendering; SelectAll lets typing replace any default answer.
        /// </summary>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            if (this._password)
            {
                this.txtPassword.SelectAll();
                this.txtPassword.Focus();
            }
            else
            {
                this.txtAnswer.SelectAll();
                this.txtAnswer.Focus();
            }
        }

        public string Answer {
            get
            {
                if (!this._password)
                    return this.txtAnswer.Text;
                return this.txtPassword.Password;
            }
        }
    }
}
