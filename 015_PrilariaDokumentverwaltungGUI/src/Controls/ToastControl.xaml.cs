/*
 * Hosts a stack of ToastPart notifications. ZeigeToast builds a part, fills in its heading and
 * text, wires its shown and hidden events, adds it to ToastStack and starts its slide-in. A part
 * removes itself from the stack when its hide event fires. A change for AlleSchliessenSichtbar is
 * raised after each part finishes sliding in and after each removal. UnBusyToast and the close-all
 * handler close parts the same way a part's own close button does.
 */
using Prilaria.Dokumentverwaltung.DataClasses;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Dokumentverwaltung.GUI.Controls
{
    /// <summary>
    /// Interaction logic for ToastControl.xaml
    /// </summary>
    public partial class ToastControl : UserControl, INotifyPropertyChanged
    {
        public ToastControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Zeigt den Toast in die Mitte des Controls
        /// </summary>
        public void ZeigeToast(string text, int durationInSec = 3, string heading = "", ToastType toastType = ToastType.Info, Action actionWennToastEingeblendet = null, Action actionWennToastAusgeblendet = null, bool isBusy = false, int? id = null)
        {
            var toastPart = new ToastPart(toastType, isBusy, id);
            if (string.IsNullOrWhiteSpace(heading))
            {
                toastPart.ToastHeading.Visibility = Visibility.Collapsed;
            }
            else
            {
                toastPart.ToastHeading.Text = heading;
            }

            toastPart.ToastText.Text = text;
            toastPart.ToastFertigEingeblendet += (sender, e) => { actionWennToastEingeblendet?.Invoke(); };
            toastPart.ToastFertigEingeblendet += (sender, e) => { OnPropertyChanged("AlleSchliessenSichtbar"); };
            // The handler is declared before it is assigned so the lambda can unsubscribe itself.
            // The user action and the removal then run at most once per part, even if the hide
            // event is raised again.
            EventHandler ausgeblendetHandler = null;
            ausgeblendetHandler = (sender, args) =>
            {
                toastPart.ToastWiederAusgeblendet -= ausgeblendetHandler;
                actionWennToastAusgeblendet?.Invoke();
                this.ToastStack.Children.Remove(toastPart);
                OnPropertyChanged("AlleSchliessenSichtbar");
            };
            toastPart.ToastWiederAusgeblendet += ausgeblendetHandler;

            this.ToastStack.Children.Add(toastPart);

            // A duration of 0, or the Warning type, only slides the toast in, so it stays until it
            // is closed. Otherwise it hides itself after durationInSec seconds, for example 3.
            if (durationInSec == 0 || toastType == ToastType.Warning)
            {
                toastPart.MoveInToast();
            }
            else
            {
                toastPart.MoveInOutToast(durationInSec);
            }
        }

        /// <summary>
        /// Closes only the first part whose ID equals id; an unknown id does nothing. The return
        /// right after closing is needed because closing removes the part from ToastStack
        /// mid-enumeration.
        /// </summary>
        public void UnBusyToast(int id)
        {
            foreach (var child in ToastStack.Children)
            {
                var toastPart = child as ToastPart;
                if (toastPart != null && toastPart.ID != null && toastPart.ID == id)
                {
                    toastPart.IsBusy = false;
                    toastPart.CloseToastButton_Click(this, null);
                    return;
                }
            }
        }

        private void CloseAllButton_Click(object sender, RoutedEventArgs e)
        {
            // The parts are copied to a list first because each close removes its part from
            // ToastStack, which cannot change while it is being enumerated.
            var toastsForClosing = new List<ToastPart>();
            foreach (var child in ToastStack.Children)
            {
                var toastPart = child as ToastPart;
                if (toastPart != null)
                {
                    toastsForClosing.Add(toastPart);
                }
            }

            foreach (var toastPart in toastsForClosing)
            {
                toastPart.CloseToastButton_Click(this, null);
            }
        }

        /// <summary>
        /// With two toasts this is false; with three it is true.
        /// </summary>
        public bool AlleSchliessenSichtbar => ToastStack.Children.Count > 2;

        #region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
