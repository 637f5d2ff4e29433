using Xceed.Wpf.Toolkit;
using System.Windows;
using System.Windows.Media;
using Xceed.Wpf.Toolkit.Primitives;
using System.Windows.Controls;

namespace Prilaria.Amts.Helper {
  /// <summary>
  /// Hilfsklasse für die NachrichtenAnzeige
  /// </summary>
  class NachrichtAnzeige {
    /// <summary>
    /// Zeigt eine Nachricht an. Wird zum Sender ein Fenster gefunden,
    /// wird die Nachricht mit deutschen Schaltflächentexten über diesem Fenster angezeigt.
    /// </summary>
    /// <param name="nachricht">Nachricht</param>
    /// <param name="titel">Titel</param>
    /// <param name="buttons">Buttons</param>
    /// <param name="icon">Icon</param>
    public static MessageBoxResult ShowMessagebox(string nachricht, string titel, MessageBoxButton buttons, MessageBoxImage icon, DependencyObject sender) {
      // Walks up the visual tree until a Window is found or the root is passed, giving null.
      var obj = sender;
      while (!(obj is Window) && obj != null) {
        obj = VisualTreeHelper.GetParent(obj);
      }

      // With an owner window the themed Xceed box is shown centred on it with German button texts;
      // otherwise the plain WPF box is used without owner.
      if (obj != null) {
        var groupStyle = new System.Windows.Style();
        groupStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.YesButtonContentProperty, "Ja"));
        groupStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.NoButtonContentProperty, "Nein"));
        groupStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.OkButtonContentProperty, "OK"));
        groupStyle.Setters.Add(new Setter(Xceed.Wpf.Toolkit.MessageBox.CancelButtonContentProperty, "Abbruch"));
        groupStyle.Setters.Add(new Setter(Control.BackgroundProperty, new SolidColorBrush(Color.FromRgb(240, 240, 240))));
        groupStyle.Setters.Add(new Setter(WindowControl.WindowBackgroundProperty, new SolidColorBrush(Color.FromRgb(169, 195, 221))));
        return Xceed.Wpf.Toolkit.MessageBox.Show((Window)obj, nachricht, titel, buttons, icon, groupStyle);
      } else {
        return System.Windows.MessageBox.Show(nachricht, titel, buttons, icon);
      }
    }
  }
}
