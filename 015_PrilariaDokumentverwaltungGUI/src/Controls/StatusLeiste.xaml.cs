/*
 * Keeps a status bar that shows short-lived toasts through a bound toast control and keeps a
 * history of status messages in Meldungen, which is logged and made visible as entries arrive.
 * Toast records a plain message once its toast hides. ToastBusy and EndBusy form a pair keyed by
 * an integer id: ToastBusy counts up and records a busy entry when its toast hides, and EndBusy
 * counts down, remembers the id and clears the busy flag on matching entries. Because a busy toast
 * may hide before or after EndBusy runs, both sides check the shared state (_busyBeendetIds and
 * the existing entries) so the flag ends up false either way. StatusMeldung is the history entry
 * type; only its IsBusy raises change notifications.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using Prilaria.Logger;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// Interaction logic for StatusLeiste.xaml
    /// </summary>
    public partial class StatusLeiste : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Anzahl aller aktiven Busy-Operationen
        /// </summary>
        public int BusyCount { get; private set; }

        /// <summary>
        /// Ids passed to EndBusy. Entries are never removed, so they stay for the control's
        /// lifetime. ToastBusy's hide callback reads this list, because EndBusy may run before that
        /// callback has added the entry it would otherwise update.
        /// </summary>
        private List<int> _busyBeendetIds;

        public StatusLeiste()
        {
            // Hidden, not Collapsed, so the bar keeps its layout space while it is empty; the
            // first added message makes it visible.
            this.Visibility = Visibility.Hidden;

            this.Meldungen = new ObservableCollection<StatusMeldung>();
            // Runs on every change to Meldungen. It refreshes bindings to LetzteMeldung, writes
            // each new entry to the logger as "SubMessage | MainMessage" when a logger is set, and
            // shows the bar.
            this.Meldungen.CollectionChanged +=  (sender,e) => 
                                                        {
                                                            OnPropertyChanged("LetzteMeldung");
                                                            if (e.NewItems != null)
                                                            {
                                                                foreach(StatusMeldung meldung  in e.NewItems.OfType<StatusMeldung>())
                                                                {
                                                                    if (this.Logger != null)
                                                                    {
                                                                        this.Logger.Info(meldung.SubMessage + " | " + meldung.MainMessage);
                                                                    }
                                                                }
                                                            }
                                                            this.Visibility = System.Windows.Visibility.Visible;
                                                        };

            // The list and handlers are set up before InitializeComponent, so they already exist
            // when the XAML-defined parts are created.
            this._busyBeendetIds = new List<int>();
            this.LostFocus += StatusLeiste_LostFocus;
            InitializeComponent();

        }

        private void StatusLeiste_LostFocus(object sender, RoutedEventArgs e)
        {
            // Losing focus unchecks the toggle, so the history view it controls does not stay
            // open.
            this.Toggi.IsChecked = false;
        }

        /// <summary>
        /// Liste von anzuzeigenden Statusmeldungen
        /// </summary>
        public ObservableCollection<StatusMeldung> Meldungen { get; private set; }

        /// <summary>
        /// Gibt die letzte hinzugefügte Meldung aus der Meldungen-Liste zurück bzw null,
        /// wenn keine Meldung existiert
        /// </summary>
        public StatusMeldung LetzteMeldung
        {
            get
            {
                //Wurde nichts initial gesetzt, darf kein Fehler kommen
                if (this.Meldungen == null || this.Meldungen.Count < 1) return null;

                // Picks the entry by Zeitpunkt rather than by list position. Entries are added
                // when their toast hides but stamped with the time the toast started, so a message
                // added last can still be older than another.
                return this.Meldungen.OrderByDescending(x => x.Zeitpunkt).FirstOrDefault();
            }
        }


        /// <summary>
        /// Identifies the Logger dependency property.
        /// </summary>
        public static readonly DependencyProperty LoggerProperty =
            DependencyProperty.Register("Logger", typeof(ILogger), typeof(StatusLeiste));

        /// <summary>
        /// Den Logger der Statusleiste
        /// </summary>
        public ILogger Logger
        {
            get { return (ILogger)GetValue(LoggerProperty); }
            set { SetValue(LoggerProperty, value); }
        }

        public static readonly DependencyProperty ToasterProperty =
        DependencyProperty.Register("Toaster", typeof(ToastControl), typeof(StatusLeiste));

        /// <summary>
        /// Die Toasterklasse für die Statusleiste
        /// </summary>
        public ToastControl Toaster
        {
            get { return (ToastControl)GetValue(ToasterProperty); }
            set { SetValue(ToasterProperty, value); }
        }

        /// <summary>
        /// Versucht einen Toast anzuzeigen
        /// </summary>
        /// <param name="text">Anzuzeigender Text</param>
        /// <param name="durationInSec">Anzuzeigende Dauer in sec</param>
        /// <param name="heading">Titel vom Toast</param>
        /// <param name="actionWennToastEingeblendet">Action wenn Toast eingeblendet wird</param>
        /// <param name="actionWennToastAusgeblendet">Action wenn Toast ausgeblendet wird</param>
        public void Toast(string text, int durationInSec = 3, string heading = "", ToastType toastType = ToastType.Info, Action actionWennToastEingeblendet = null, Action actionWennToastAusgeblendet = null)
        {
            // Captured now so the history entry carries the time the toast was requested, not the
            // later time it hid.
            var toastStart = DateTime.Now;
            // Nothing is shown or recorded when no Toaster is bound. The entry is added only in
            // the hide callback, after the caller's own callback has run.
            this.Toaster?.ZeigeToast(text, durationInSec, heading, toastType, actionWennToastEingeblendet, () =>
            {
                actionWennToastAusgeblendet?.Invoke();
                // With a blank heading the entry's SubMessage is left empty instead of holding the
                // text.
                if (string.IsNullOrWhiteSpace(heading))
                {
                    Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = string.Empty, IsBusyMessage = false });
                }
                else
                {
                    Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = text, IsBusyMessage = false });
                }

                Scrolli.ScrollToTop();
                Scrollah.ScrollToBottom();
            });
        }

        public void ToastBusy(int id, string text, int durationInSec = 3, string heading = "", ToastType toastType = ToastType.Info, Action actionWennToastEingeblendet = null, Action actionWennToastAusgeblendet = null)
        {
            // Counted as soon as the toast is requested. EndBusy lowers the count again.
            this.BusyCount++;
            var toastStart = DateTime.Now;
            this.Toaster?.ZeigeToast(text, durationInSec, heading, toastType, actionWennToastEingeblendet, () =>
            {
                actionWennToastAusgeblendet?.Invoke();
                if (string.IsNullOrWhiteSpace(heading))
                {
                    // If EndBusy already ran for this id, the entry is created as not busy;
                    // otherwise it is created busy and EndBusy's loop will clear it later.
                    if (this._busyBeendetIds.Contains(id))
                    {
                        Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = string.Empty, ID = id, IsBusy = false, IsBusyMessage = true });
                    }
                    else
                    {
                        Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = string.Empty, ID = id, IsBusy = true, IsBusyMessage = true });
                    }
                }
                else
                {
                    if (this._busyBeendetIds.Contains(id))
                    {
                        Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = text, ID = id, IsBusy = false, IsBusyMessage = true });
                    }
                    else
                    {
                        Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = text, ID = id, IsBusy = true, IsBusyMessage = true });
                    }
                }

                Scrolli.ScrollToTop();
                Scrollah.ScrollToBottom();
            }, true, id);
        }

        public void EndBusy(int id, string text, int durationInSec = 3, string heading = "", ToastType toastType = ToastType.Info, Action actionWennToastEingeblendet = null, Action actionWennToastAusgeblendet = null)
        {
            // Never goes below zero. An EndBusy without a matching ToastBusy still lowers the
            // count, for example from 2 to 1.
            if(this.BusyCount > 0) { this.BusyCount--; }
            // Recorded before anything else so a busy toast that hides later still creates its
            // entry as not busy.
            this._busyBeendetIds.Add(id);
            var toastStart = DateTime.Now;
            // For a normal type a closing toast is shown and its entry is recorded when it hides.
            // For ToastType.IsBusy no toast is shown and the entry is added at once further down.
            if (toastType != ToastType.IsBusy)
            {
                this.Toaster?.ZeigeToast(text, durationInSec, heading, toastType, actionWennToastEingeblendet, () =>
                {
                    actionWennToastAusgeblendet?.Invoke();
                    if (string.IsNullOrWhiteSpace(heading))
                    {
                        Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = string.Empty, IsBusyMessage = false});
                    }
                    else
                    {
                        Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = text, IsBusyMessage = false });
                    }

                    Scrolli.ScrollToTop();
                    Scrollah.ScrollToBottom();
                });
            }

            // Clears the flag on entries that already exist with this id. Because IsBusy notifies,
            // bound history items update in place.
            foreach (var msg in Meldungen)
            {
                if (msg.ID == id)
                {
                    msg.IsBusy = false;
                }
            }
            // Ends the busy state of the toast that may still be on screen for this id.
            this.Toaster?.UnBusyToast(id);

            if (toastType == ToastType.IsBusy)
            {
                if (string.IsNullOrWhiteSpace(heading))
                {
                    // Entries added here keep the default ID, so they are not matched by a later
                    // EndBusy with a non-zero id.
                    Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = string.Empty, IsBusyMessage = false });
                }
                else
                {
                    Meldungen.Add(new StatusMeldung() { Zeitpunkt = toastStart, MainMessage = heading, SubMessage = text, IsBusyMessage = false });
                }

                Scrolli.ScrollToTop();
                Scrollah.ScrollToBottom();
            }
        }

        protected override void OnRender(System.Windows.Media.DrawingContext drawingContext)
        {
            // Hooks the host window's moves so the open history popup follows the window. The
            // window is not known in the constructor, which is why this happens at render time.
            var window = Window.GetWindow(this);
            if (window != null) window.LocationChanged += (sender, e) =>
                                                       {
                                                           PopUpNeuPositionieren();
                                                       };
            base.OnRender(drawingContext);
        }

        #region Popup neu positionieren
        private void PopUpNeuPositionieren()
        {
            if (this.VerlaufPopUp.IsOpen)
            {
                // Changing the offset by one and back leaves it unchanged but makes the popup
                // recompute its position against the moved window.
                this.VerlaufPopUp.HorizontalOffset = this.VerlaufPopUp.HorizontalOffset + 1;
                this.VerlaufPopUp.HorizontalOffset = this.VerlaufPopUp.HorizontalOffset - 1;
            }
        }

        #endregion

        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// History entry shown in the status bar. IsBusyMessage marks entries created by ToastBusy, and
    /// IsBusy is the flag EndBusy clears.
    /// </summary>
    public class StatusMeldung : INotifyPropertyChanged
    {
        public int ID { get; set; }

        public bool IsBusyMessage { get; set; }

        private bool _isBusy;
        public bool IsBusy
        {
            get
            {
                return this._isBusy;
            }
            set
            {
                // Raises a change for every set, even when the value is unchanged, so bindings
                // refresh when EndBusy sets false on an entry that is already false.
                this._isBusy = value;
                OnPropertyChanged("IsBusy");
            }
        }

        public DateTime Zeitpunkt { get; set; }

        public string MainMessage { get; set; }

        public string SubMessage { get; set; }

        // Create the OnPropertyChanged method to raise the event
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
