/*
 * Hosts the AMTS main window. The constructor builds a VmAmts from the context and logger, hands
 * it the consent control and makes it the DataContext. Button handlers forward to the view model,
 * some also passing this window. Closing is guarded against a running transfer or an unsaved eMP,
 * and it may still be refused by the view model. Rueckmeldung exposes the view model's action
 * text, which AmtsClient reads once ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;

using Prilaria.Amts.Helper;
using Prilaria.Amts.Interface.Logging;

namespace Prilaria.Amts.Gui {
  public partial class ViewAmts : Common.Wpf.WindowBase {
    private VmAmts _vm;
    private IAmtsLogger _logger;

    public ViewAmts(IAmtsClientKontext kontext, IAmtsLogger logger) {
      InitializeComponent();
      this.WindowStartupLocation = WindowStartupLocation.CenterScreen;

      _logger = logger;
      // The view model has to exist before DataContext, Title and the radio buttons read from it.
      _vm = new VmAmts(kontext, logger);
      _vm.SetzenView(EinwilligungView);
      DataContext = _vm;

      // Appends the insured person's data to the title set in XAML.
      Title = Title + " für " + _vm.VersicherternDaten;

      // Checks the radio button that matches the view model's initial VertreterPin.
      if (_vm.VertreterPin) {
        RbtVertreter.IsChecked = true;
      } else {
        RbtVersicherter.IsChecked = true;
      }
      _logger.Logeintrag(string.Format("Initialisierung AmtsWindow beendet Pfad: {0} ElNr: {1} Lanr: {2} Mandant: {3} ", kontext.ElPfad, kontext.ElNummer, kontext.Lanr, kontext.Mandant));
    }

    /// <summary>
    /// Read by AmtsClient after the dialog closes and returned to the COM caller.
    /// </summary>
    internal string Rueckmeldung {
      get {
        return _vm.AktionenText;
      }
    }

    private void BtnEnde_Click(object sender, RoutedEventArgs e) {
      Close();
    }

    /// <summary>
    /// Each button handler forwards to one view model method; the ones that pass this also hand
    /// over the window.
    /// </summary>
    private void BtnKartenEinlesen_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.EinlesenKarten();
      }
    }

    private void BtnEmpEinlesen_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.EinlesenEmp();
      }
    }
    private void BtnEmpSchreiben_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.SchreibenEmp(this);
      }
    }

    private void BtnEinwilligungEinlesen_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.EinlesenEinwilligung();
      }
    }

    private void BtnEinwilligungSchreiben_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.SchreibenEinwilligung(this);
      }
    }

    private void BtnPinAktivieren_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.AktivierenPin();
      }
    }

    private void BtnPinDeaktivieren_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.DeaktivierenPin(this);
      }
    }

    private void BtnPinAendernVersicherter_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.AendernPinVersicherter();
      }
    }

    private void BtnPinAendernVertreter_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.AendernPinVertreter();
      }
    }

    private void BtnEmpNeu_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.ErstellenEmp(this);
      }
    }

    private void BtnEmpBearbeiten_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.BearbeitenEmp(this);
      }
    }

    private void BtnEmpSpeichern_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.ZwischenspeichernEmp();
      }
    }

    private void BtnEmpUebertragen_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        _vm.UebertragenEmp(this);
      }
    }

    /// <summary>
    /// Asks only while a transfer runs; with no transfer AbbrechenUebertragen is called without a
    /// question, and a No answer leaves everything unchanged.
    /// </summary>
    private void BtnEmpUebertragenAbbrechen_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        if (_vm.IstDatenUebertragung) {
          var erg = NachrichtAnzeige.ShowMessagebox(
            "Wollen Sie die Datenübertragung des eMPs wirklich abbrechen?",
            "Abbruch eMP-Datenübertragung",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning,
            this);
          if (erg == MessageBoxResult.No) {
            return;
          }
        }
        _vm.AbbrechenUebertragen();
      }
    }

    /// <summary>
    /// Asks only when no transfer runs; during a transfer LoeschenEmp is called directly.
    /// </summary>
    private void BtnEmpLoeschen_Click(object sender, RoutedEventArgs e) {
      if (_vm != null) {
        if (!_vm.IstDatenUebertragung) {
          var erg = NachrichtAnzeige.ShowMessagebox(
            "Die eMP-Daten und die Einwilligung für den eMP werden auf der eGK gelöscht!\nWollen Sie den eMP auf der Karte wirklich löschen?",
            "eMP löschen",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question,
            this);
          if (erg == MessageBoxResult.No) {
            return;
          }
        }
        _vm.LoeschenEmp();
      }
    }

    /// <summary>
    /// A Tag of "Vertreter" selects the representative's PIN. Any other Tag, including null,
    /// selects the insured person's PIN.
    /// </summary>
    private void PinPerson_Checked(object sender, RoutedEventArgs e) {
      var rbt = sender as RadioButton;
      if (rbt != null) {
        if ((string)rbt.Tag == "Vertreter") {
          _vm.VertreterPin = true;
        } else {
          _vm.VertreterPin = false;
        }
      }
    }

    /// <summary>
    /// There are three cases. During a transfer, or while an eMP is still being edited, the close
    /// is cancelled unless the user answers Yes. Otherwise the outside medication is entered first.
    /// In every case OnClosing runs last and can still refuse.
    /// </summary>
    private void Hauptfenster_Closing(object sender, CancelEventArgs e) {
      if (_vm.IstDatenUebertragung) {
        // Cancel is set before the box is shown, so any answer other than Yes keeps the window
        // open.
        e.Cancel = true;
        var erg = NachrichtAnzeige.ShowMessagebox(
          "Es findet zur Zeit eine Datenübetragrung statt. Die Übertragung wird abgebrochen wenn der Dialog jetzt geschlossen wird.\n\nWollen Sie den Dialog wirklich schließen?",
          "Eine eMP-Datenübertragung findet statt",
          MessageBoxButton.YesNo,
          MessageBoxImage.Warning,
          this);
        if (erg == MessageBoxResult.Yes) {
          e.Cancel = false;
        }
      } else {
        if (!_vm.KannProgrammBeenden) {
          e.Cancel = true;
          var erg = NachrichtAnzeige.ShowMessagebox(
            "Es wird aktuell noch ein eMP bearbeitet.\nWenn der Dialog jetzt geschlossen wird, wird der eMP nicht gespeichert und die geänderten Daten gehen verloren.\nFür einen sicheren Fortgang sollten Sie erst die Bearbeitung des eMPs beenden!\n\nWollen Sie den Dialog wirklich schließen?",
            "eMP wird noch bearbeitet!",
            MessageBoxButton.YesNo,
            MessageBoxImage.Warning,
            this);
          if (erg == MessageBoxResult.Yes) {
            e.Cancel = false;
          }
        } else {
          // Passes a position relative to this window: Left 100, Width 800 and Top 50 give x = 100
          // + 400 − 260 = 240 and y = 146.
          _vm.EintragenFremdmedikation(this.Left + this.Width / 2.0 - 260, this.Top + 96);
        }
      }
      // OnClosing runs only when the close is still going ahead; a false result cancels it.
      if (!e.Cancel) {
        e.Cancel = !_vm.OnClosing();
      }
    }
  }

}
