/*
 * Code-behind for a splash window with a main text, a secondary text and three layouts: vertical,
 * horizontal and an error view. The constructor shows either the vertical or the horizontal
 * layout. AktiviereFehlerModus later hides both in favour of the error grid. A left-button press
 * drags the window, and a button click raises OkEvent for whatever has subscribed.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Prilaria.Common.Wpf;

namespace Prilaria.Dokumentverwaltung.GUI.Views
{
    /// <summary>
    /// SplashScreen
    /// </summary>
    internal partial class ELSplashScreen : WindowBase
    {
        private string _text;

        private string _unterText;

        /// <summary>
        /// Der angezeigte Hauptteil
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                SetProperty(ref _text, value, "Text");
            }
        }

        public string UnterText
        {
            get
            {
                return _unterText;
            }
            set
            {
                SetProperty(ref _unterText, value, "UnterText");
            }
        }

        internal event EventHandler OkEvent;

        internal ELSplashScreen(bool horizontal = false)
        {
            InitializeComponent();
            // This runs after InitializeComponent because the grids exist only once the XAML is
            // loaded, and it leaves exactly one of the two layouts visible.
            if (horizontal)
            {
                this.VerticalGrid.Visibility = System.Windows.Visibility.Collapsed;
                this.HorizontalGrid.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.VerticalGrid.Visibility = System.Windows.Visibility.Visible;
                this.HorizontalGrid.Visibility = System.Windows.Visibility.Collapsed;
            }
            this.MouseDown += ELSplashScreen_MouseDown;
        }

        void ELSplashScreen_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // WPF's DragMove works only while the left button is held down and throws otherwise,
            // so presses with other buttons are ignored.
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }
        /// <summary>
        /// Both VerticalGrid and HorizontalGrid are hidden, so only the error grid is shown.
        /// </summary>
        public void AktiviereFehlerModus()
        {
            this.VerticalGrid.Visibility = System.Windows.Visibility.Collapsed;
            this.HorizontalGrid.Visibility = System.Windows.Visibility.Collapsed;
            this.VerticalFehlerGrid.Visibility = System.Windows.Visibility.Visible;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // With no subscriber the delegate is null, so this check keeps a click from throwing a
            // NullReferenceException.
            if (OkEvent != null)
                OkEvent(this, EventArgs.Empty);
        }
    }
}
