/*
 * Creates a new message box for each call through the MessageBoxErzeuger factory, shows it, and
 * returns the button the user pressed for the caller to compare.
 */
using Prilaria.MessageBox.Kontrakt;
using System.Windows;

namespace Prilaria.AccountManager.Gui
{
    internal class NachrichtAnzeige
    {
        public static MessageBoxResult ShowMessagebox(string nachricht, string titel, MessageBoxButton buttons, MessageBoxImage icon, DependencyObject sender)
        {
            return new MessageBoxErzeuger().Erstellen().Show(nachricht, titel, buttons, icon);
        }
    }
}
