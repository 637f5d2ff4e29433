/*
 * Shows a patient's consent through a VmEinwilligung. It starts with a view model built from
 * nulls, which the Einwilligung setter replaces. The control re-raises the view model's change
 * events through EinwilligungChangedHandler, so the owner never subscribes to the view model
 * itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Prilaria.Amts.Gui {
  /// <summary>
  /// User control for the patient's consent
  /// </summary>
  public partial class ViewEinwilligung : UserControl {
    private VmEinwilligung _vm;

    public ViewEinwilligung() {
      InitializeComponent();
      _vm = new VmEinwilligung(null, null, null);
      _vm.ChangedHandler += OnEinwilligungChanged;
      DataContext = _vm;
    }

    internal EventHandler<EinwilligungChangedArgs> EinwilligungChangedHandler;

    /// <summary>
    /// Values that are not a VmEinwilligung, including null, are ignored and the current view model
    /// stays.
    /// </summary>
    internal object Einwilligung {
      set {
        if (value is VmEinwilligung) {
          _vm                = (VmEinwilligung)value;
          _vm.ChangedHandler += OnEinwilligungChanged;
          DataContext        = _vm;
        }
      }
    }

    internal bool DatenSindAenderbar {
      get {
        return _vm.IstAenderbar;
      }
      set {
        _vm.IstAenderbar = value;
      }
    }

    internal bool EinwilligungIstLeer {
      get {
        return _vm.IstLeer;
      }
    }

    private void Arztdaten_Click(object sender, RoutedEventArgs e) {
      _vm.UebernehmenArztdaten();
    }

    /// <summary>
    /// Passes on the original sender; nothing happens when no one has subscribed.
    /// </summary>
    private void OnEinwilligungChanged(object sender, EinwilligungChangedArgs args) {
      EinwilligungChangedHandler?.Invoke(sender, args);
    }

  }
}
