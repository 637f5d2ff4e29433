/*
 * Keeps the visible and selectable state of one UI element. On each change it reports the name of
 * the bound property through onChange, so a view model can raise PropertyChanged for it.
 * Sichtbarkeit turns the state into a WPF Visibility.
 */
using System;
using System.Windows;

namespace Prilaria.Amts.Helper {
  class PropertyStatus {
    private Action<string> _onChange;
    private bool           _istSichtbar;
    private bool           _istAuswaehlbar;

    public PropertyStatus(string enabledName, string visibilityName, Action<string> onChange) {
      EnabledPropertyName    = enabledName;
      VisibilityPropertyName = visibilityName;
      _onChange              = onChange;
      _istSichtbar           = false;
      _istAuswaehlbar        = false;
      SollUnsichtbarSein     = false;
    }

    public string EnabledPropertyName { get; private set; }
    public string VisibilityPropertyName { get; private set; }

    public bool IstSichtbar {
      get {
        return _istSichtbar;
      }
      // Notifies on every set, even when the value is unchanged; with no property name given,
      // nothing is reported.
      set {
        _istSichtbar = value;
        if (!string.IsNullOrEmpty(VisibilityPropertyName)) {
          _onChange?.Invoke(VisibilityPropertyName);
        }
      }
    }

    public bool IstAuswaehlbar {
      get {
        return _istAuswaehlbar;
      }
      set {
        _istAuswaehlbar = value;
        if (!string.IsNullOrEmpty(EnabledPropertyName)) {
          _onChange?.Invoke(EnabledPropertyName);
        }
      }
    }

    /// <summary>
    /// Setting this sends no notification; it only takes effect on the next read of Sichtbarkeit.
    /// </summary>
    public bool SollUnsichtbarSein { get; set; }
    /// <summary>
    /// When not visible, Collapsed frees the layout space and Hidden keeps it; SollUnsichtbarSein
    /// picks between them.
    /// </summary>
    public Visibility Sichtbarkeit {
      get {
        if (!IstSichtbar) {
          if (SollUnsichtbarSein) {
            return Visibility.Collapsed;
          } else {
            return Visibility.Hidden;
          }
        } else {
          return Visibility.Visible;
        }
      }
    }
  }
}
