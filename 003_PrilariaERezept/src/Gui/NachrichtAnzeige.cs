/*
 * Shows a message box from an instance newly created by MessageBoxErzeuger for each call, and
 * returns the button the user chose.
 */
using System.Windows;
using Prilaria.MessageBox.Kontrakt;

namespace Prilaria.ERezept.Gui
{
    class NachrichtAnzeige
    {
        public static MessageBoxResult ShowMessagebox(string nachricht, string titel, MessageBoxButton buttons, MessageBoxImage icon, DependencyObject sender)
        {
            var msBox = new MessageBoxErzeuger().Erstellen();
            return msBox.Show(nachricht, titel, buttons, icon);
        }
    }
}
