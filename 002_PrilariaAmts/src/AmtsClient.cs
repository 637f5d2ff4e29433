/*
 * Runs the AMTS dialog as a COM-visible entry point and returns what the user did. The constructor
 * starts with an empty context and subscribes to the AppDomain's unhandled exceptions. StartenAmts
 * then optionally copies the caller's context, builds the logger from ElPfad and Arbeitsplatz,
 * logs the version, reads the skin from the ini and shows ViewAmts modally. Log is assigned only
 * in StartenAmts, so every logging call after it depends on that step running first.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

using Prilaria.Amts.Gui;
using Prilaria.Amts.Helper;
using Prilaria.Amts.Interface.Logging;

namespace Prilaria.Amts {

  [ClassInterface(ClassInterfaceType.None)]
  [ComVisible(true)]
  [Guid("B7BB0B44-0231-432B-9221-4CD00DB1742F")]
  [ProgId("Prilaria.Amts.Client")]
  public class AmtsClient : IAmtsClient {
    private IAmtsClientKontext _kontext;

    public AmtsClient() {
      Log = null;
      _kontext = new AmtsClientKontext();
      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
    }

    public IAmtsClientKontext Kontext {
      get {
        return _kontext;
      }
    }

    internal IAmtsLogger Log { get; private set; }

    /// <summary>
    /// A null kontext keeps the current context: the empty one from the constructor, or the copy
    /// from an earlier call. A given context is copied field by field, so the caller's object is
    /// not held.
    /// </summary>
    public string StartenAmts(IAmtsClientKontext kontext) {
      if (kontext != null) {
        _kontext = new AmtsClientKontext(kontext);
      }

      Log = new AmtsLogger(_kontext.ElPfad, _kontext.Arbeitsplatz);
      SchreibenClientInfo();
      Log.Logeintrag("Start AMTS-Modul");
      Style.Wpf.SkinOrganization.SkinOrganizer.ReadSkinValueFromIni(_kontext.ElPfad, _kontext.Arbeitsplatz);
      var amtsWindow = new ViewAmts(_kontext, Log);
      // ShowDialog blocks until the window closes, so Rueckmeldung holds the final action text.
      amtsWindow.ShowDialog();
      var rueckmeldung = amtsWindow.Rueckmeldung;
      Log.Logeintrag("Rückmeldung :" + rueckmeldung);
      Log.Logeintrag("AMTS-Modul beendet");
      return rueckmeldung;
    }

    private void SchreibenClientInfo() {
      var versionInfo    = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
      string fileversion = versionInfo.FileVersion;
      Log.Logeintrag("Initialisierung von AmtsClient Version: " + fileversion);
    }

    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e) {
      Log.Logeintrag("Unbehandelte Ausnahme: ", e.ExceptionObject as Exception);
      Log.Logeintrag(((Exception)e.ExceptionObject).StackTrace, LoggingStufe.Fehler);
    }
  }
}
