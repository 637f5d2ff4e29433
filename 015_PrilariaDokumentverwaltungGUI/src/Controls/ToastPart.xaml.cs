/*
 * Shows one toast that slides in from the left by animating its Margin. It reports when it has
 * fully appeared and when it has been hidden again. ToastControl creates it through the
 * parameterised constructor and then calls one of two methods: MoveInOutToast for a timed toast,
 * or MoveInToast for one that stays until CloseToastButton_Click hides it.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ToastPart.xaml
    /// </summary>
    public partial class ToastPart : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised at the end of the slide-out, or at once by CloseToastButton_Click; ToastControl
        /// removes the part in response.
        /// </summary>
        public event EventHandler ToastWiederAusgeblendet;
        public event EventHandler ToastFertigEingeblendet;

        public int? ID { get; set; }
        public ToastType CurrentToastType { get; set; }

        private Duration animationDuration;
        private Thickness startMargin;
        private Thickness endMargin;

        private bool _isBusy;
        public bool IsBusy { get => _isBusy; set { _isBusy = value; OnPropertyChanged("IsBusy"); } }

        public DateTime ToastStartTime { get; set; }

        public ToastPart()
        {

        }

        /// <summary>
        /// Setting DataContext to the instance makes the XAML bindings resolve against its own
        /// properties, such as IsBusy. The toast starts at a left margin of -400, off to the left,
        /// and rests at 10. Each move takes 200 ms.
        /// </summary>
        public ToastPart(ToastType toastType, bool isBusy = false, int? id = null) : this()
        {
            this.DataContext = this;
            this.CurrentToastType = toastType;
            this.IsBusy = isBusy;
            this.ID = id;
            this.ToastStartTime = DateTime.Now;
            InitializeComponent();
            animationDuration = new Duration(TimeSpan.FromMilliseconds(200));
            startMargin = new Thickness(-400, 0, 0, 10);
            endMargin = new Thickness(10, 0, 0, 10);
        }

        /// <summary>
        /// Hides the toast immediately without the slide-out animation and raises the same hide
        /// event that a finished slide-out raises.
        /// </summary>
        public void CloseToastButton_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = Visibility.Collapsed;
            ToastWiederAusgeblendet?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The slide-out is started only once the slide-in completes, and its BeginTime counts from
        /// that moment. With durationInSec 3, the toast takes 200 ms to arrive, rests for 3 s and
        /// leaves in 200 ms, about 3.4 s in all.
        /// </summary>
        public void MoveInOutToast(int durationInSec)
        {
            this.Visibility = Visibility.Visible;
            ThicknessAnimation moveIn = new ThicknessAnimation
            {
                From = startMargin,
                To = endMargin,
                Duration = animationDuration
            };
            ThicknessAnimation fadeOutAnimation = new ThicknessAnimation
            {
                From = endMargin,
                To = startMargin,
                Duration = animationDuration,
                BeginTime = TimeSpan.FromSeconds(durationInSec),
            };

            moveIn.Completed += (sender, e) =>
            {
                ToastFertigEingeblendet?.Invoke(this, EventArgs.Empty);
                this.BeginAnimation(MarginProperty, fadeOutAnimation);
            };
            fadeOutAnimation.Completed += (sender, e) =>
            {
                // The part is collapsed before the event is raised, so it disappears even when no
                // handler removes it.
                this.Visibility = Visibility.Collapsed;
                ToastWiederAusgeblendet?.Invoke(this, EventArgs.Empty);
            };

            this.BeginAnimation(MarginProperty, moveIn);
        }

        /// <summary>
        /// Uses the same slide-in as MoveInOutToast but schedules no slide-out, so only
        /// CloseToastButton_Click hides the toast.
        /// </summary>
        public void MoveInToast()
        {
            this.Visibility = Visibility.Visible;
            ThicknessAnimation moveIn = new ThicknessAnimation
            {
                From = startMargin,
                To = endMargin,
                Duration = animationDuration
            };

            moveIn.Completed += (sender, e) =>
            {
                ToastFertigEingeblendet?.Invoke(this, EventArgs.Empty);
            };

            this.BeginAnimation(MarginProperty, moveIn);
        }

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
