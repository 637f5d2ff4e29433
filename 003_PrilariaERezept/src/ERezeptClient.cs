using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Prilaria.ERezept.Bo;
using Prilaria.ERezept.Daten;
using Prilaria.ERezept.Gui;
using Prilaria.ERezept.Logging;
using Prilaria.Style.Wpf.SkinOrganization;
using Prilaria.TiAdapter;

namespace Prilaria.ERezept
{
	///-------------------------------------------------------------------------
	///   Klasse: ErezeptClient
	/// Beschreibung: Der Client stellt die Medienschnittstelle für VBScript dar. VBScript muss eine Assembly vom Typ COM aufrufen.
	///               Voraussetzung ist, dass die Assembly vom Typ COM registriert wurde.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ProgId("Prilaria.ERezept.Client")]
	[Guid("10A1A507-2923-43AA-AF83-E26D01B545CE")]
	[ComVisible(true)]
	public class ErezeptClient : IErezeptClient
	{
		Prozess _prozess;
		ILogger _logger;

		/// <summary>
		/// The default logger exists so the unhandled-exception handler can log even before Init
		/// has run.
		/// </summary>
		public ErezeptClient()
		{
			_logger = new ErezeptLogger();
			// The AppDomain event holds a reference to this instance, so each created client stays
			// alive and logs for as long as the AppDomain lives.
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(OnUnhandledException);
		}

		/// <summary>
		///   Klasse ErezeptClient
		///   Methode: Init(string elWinPfad, string LokalPfad, string mandant, string platz, int umgebung)
		///   Beschreibung: 
		///         Initialisierung des Prozesses mit den Parametern.
		/// elWinPfad: 
		/// elLokalPfad: 
		/// mandant:
		/// platz:
		/// umgebung: 0 = Default, 1= Prod, 2=RU, 3= TU, 4=Dev
		///   Return:
		///         Erfolgreich: ""
		///         Fehlermeldung: z.B. Ausnahme, Methode konnte nicht ausgeführt werden.
		/// </summary>
		public string Init(string elWinPfad, string elLokalPfad, string mandant, string platz, int umgebung)
		{
			// Init replaces the default logger with one bound to the EL path and workstation, so
			// later entries go to that log.
			_logger = new ErezeptLogger(elWinPfad, platz);
			_logger.Logeintrag("Init ErezeptClient");
			var version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
			_logger.Logeintrag("Version: " + version.FileVersion);
			_logger.Logeintrag("EL-Pfad: " + elWinPfad);
			_logger.Logeintrag("Mandant: " + mandant);
			_logger.Logeintrag("Platz:   " + platz);
			_logger.Logeintrag("Umgebung: " + umgebung.ToString());
			var ergebnis = "";
			try
			{
				// Any value outside 1..4, including 0 (Default), is treated as 1 (Prod).
				if (umgebung < 1 || umgebung > 4)
				{
					umgebung = 1;
				}
				// The environment is held in a shared instance, so it applies to everything in
				// this AppDomain, not just this client.
				Umgebung.Instanz.SetzenTyp(umgebung);
				// On success the method returns "". If construction throws, _prozess keeps its
				// previous value, which is null on a first call.
				_prozess = new Prozess(elWinPfad, elLokalPfad, mandant, platz, _logger, true);
			}
			catch (ErezeptException ex)
			{
				_logger.Logeintrag("InitRezept", ex);
				ergebnis = ex.Anzeige();
			}
			catch (Exception ex)
			{
				_logger.Logeintrag("InitRezept", ex);
				ergebnis = ex.Message;
			}
			_logger.Logeintrag("Initrückgabe: " + ergebnis);
			return ergebnis;
		}

		/// <summary>
		///   Klasse ErezeptClient
		///   Methode: ErstellenRezept (string[] medikationIds, string lanr)
		///   Beschreibung: 
		///         Erstellen und Einstellen eines eRezepts für die eine oder mehrere Medikationen.
		///         Die MedikationsId ist die eindeutige Identität der Medikation in der ELO.
		///   zu signierende Dokumente sowie im Falle der Medikation für das Rezept der für die Patientin bzw. den Patienten verfüg-
		///   bare Medikationsplan und die Lieferinformationen oder ggf. mehrere Medikationen zur Auswahl an.
		/// medikationIds:  
		///   Parameteranteil/Wert: MedikationIds=xx,xx,.. , hier wird die MedikationsId aus dem ZE_ROW Feld der 
		///   ELO zurückgegeben.
		/// lanr:
		///   Optimal ist es, wenn die LANR des Rezeptes an den Befaufrufer zurück gegeben wird. 
		///   Dieser muss die Anzeige aufrufen.
		///   Sollte dies nicht möglich sein, dann kann die LANR über den Parameter übergeben werden.
		/// aktuelleZeit: optional
		///   Eine alternative Zeitangabe, die dann beim erstellen von Dokumenten verwendet wird.
		///  
		///   Return:
		///         String Array 
		///         [0]: OK, Fehler, Abbruch
		///         [1]: Eine Meldung, die angezeigt werden kann.
		///         [2]: MedikationsIds mit Status (Medikationen mit Fehler bei der Erstellung oder Aktivierung sind nicht enthalten)
		///              [ID],[1|10|11|12] getrennt durch ;
		///              [1]:  Erstellt, [10]: Erfolgreich aktiviert, [11]: Signierung abgebrochen, [12]: Aktivierung abgebrochen
		/// </summary>
		public string[] ErstellenRezept(string[] medikationIds, string lanr, bool erstellenFhirDateien,
			bool fhirNichtValidieren, bool rezeptNichtAktivieren, string aktuelleZeit, int workflowtyp = 160)
		{
			
			_logger.LogeintragMethode(true, "ErstellenRezept");
			// Null is treated as empty. A string that does not parse is ignored, and the shared
			// current time stays as it was.
			if (aktuelleZeit == null) aktuelleZeit = "";
			if (aktuelleZeit != "")
			{
				DateTime temp;
				// This is set on the shared Umgebung instance, so it also applies to later calls.
				if( DateTime.TryParse(aktuelleZeit, out temp)) Umgebung.Instanz.AktuelleZeit = temp;
			}
			_logger.Logeintrag("Zeit: " + aktuelleZeit);
			var rueckgabe = new string[3] { "", "", "" };
			var ende = false;
			try
			{
				if (_prozess != null)
				{
					// The result is reset first so statuses and messages from an earlier call do
					// not carry into this return array.
					_prozess.ErgebnisAktuell.Loeschen();
					var workflow = WorkflowTyp.Muster16Apotheke;
					// An undefined workflow number falls back to Muster16Apotheke.
					if (Enum.IsDefined(typeof(WorkflowTyp), workflowtyp))
					{
						workflow = (WorkflowTyp)workflowtyp;
					}
					_prozess.ErstellenNeuesRezept(medikationIds, erstellenFhirDateien, fhirNichtValidieren, rezeptNichtAktivieren, workflow);
					// The skin is read before the window is created so the dialog opens with it
					// applied.
					SkinOrganizer.ReadSkinValueFromIni(_prozess.ElWinPfad, _prozess.Arbeitsplatz);
					var erp = new ErpWindow();
					erp.Init(_prozess, medikationIds);
					_logger.Logeintrag("Start Dialog");
					// This blocks until the dialog closes. All outcomes are then read from
					// _prozess.ErgebnisAktuell.
					erp.ShowDialog();
					_logger.Logeintrag("Ende Dialog");
					// Wenn Fenster über X geschlossen wurde und kein Rezept aktiviert wurde, dann abbruch
					if (_prozess.AktionAktuell != AktionTyp.Aktivieren && _prozess.ErgebnisAktuell.FehlerMeldung == "")
					{
						var meldung = "Der Vorgang wurde abgebrochen.";
						switch (_prozess.AktionAktuell)
						{
							case AktionTyp.Erstellen:
								meldung += " Das Rezept wurde erstellt aber nicht signiert und nicht aktiviert.";
								break;
							case AktionTyp.Signieren:
								meldung += " Das Rezept wurde signiert aber nicht aktiviert.";
								break;
						}
						_prozess.ErgebnisAktuell.SetzenAbbruch(meldung);
					}
				}
				else
				{
					// When _prozess is null, this exception is caught below and reaches the branch
					// that fills rueckgabe directly.
					throw new ErezeptException("Die Initialisierung des Prozesses zur Erstellung eines eRezept wurde noch nicht erfolgreich durchgeführt.");
				}

			}
			catch (ErezeptException ex)
			{
				_logger.Logeintrag("ErstellenRezept", ex);
				// With a process present, the error goes into ErgebnisAktuell and is returned
				// through its Rueckgabe below.
				if (_prozess != null)
				{
					_prozess.ErgebnisAktuell.SetzenFehlerMeldung("Bei Öffnen des Dialogs zur Rezepterstellung ist folgende Ausnahme aufgetreten:" + Environment.NewLine + ex.Anzeige(), "");
				}
				else
				{
					rueckgabe[0] = "Fehler";
					rueckgabe[1] = "Beim Öffnen des Dialogs zur Rezepterstellung ist das Prozessobjekt nicht initialisiert und es ist folgende allgemeine Ausnahme aufgetreten:" + Environment.NewLine + ex.Message;
				}
			}
			catch (Exception ex)
			{
				_logger.Logeintrag("ErstellenRezept", ex);
				_prozess.ErgebnisAktuell.SetzenFehlerMeldung("Beim Öffnen des Dialogs zur Rezepterstellung ist folgende allgemeine Ausnahme aufgetreten:" + Environment.NewLine + ex.Message, "");
				rueckgabe = _prozess.ErgebnisAktuell.Rueckgabe;
				ende = true;
			}
			// When _prozess is set and ende is false, the returned array comes entirely from
			// ErgebnisAktuell and replaces the local defaults.
			if (_prozess != null && !ende)
			{
				rueckgabe = _prozess.ErgebnisAktuell.Rueckgabe;
				_logger.Logeintrag("ErstellenRezept-Rückmeldung: [0]=" + rueckgabe[0] + " [1]=" + rueckgabe[1] + " [2]=" +
					rueckgabe[2]);
			}
			return rueckgabe;
		}

		/// <summary>
		///   Klasse ErezeptClient
		///   Methode: LoeschenRezept (string medikationId)
		///   Beschreibung: 
		///          Löscht das im Fachdienst gespeicherte Rezept mit der Medikationsid.
        /// medikationsIds:  
		///   Parameteranteil/Wert: MedikationId=xxxx
		///   Return:
		///         String Array 
		///         [0]: OK, Fehler
		///         [1]: Eine Meldung, die angezeigt werden kann.
		///         [2]: MedikationsIds mit Status (Medikationen mit Fehler bei der Erstellung oder Aktivierung sind nicht enthalten)
		///              [ID],[1|10|11|12] getrennt durch ;
		///              [1]:  Erstellt, [10]: Erfolgreich aktiviert, [11]: Signierung abgebrochen, [12]: Aktivierung abgebrochen
		/// </summary>
		public string[] LoeschenRezept(string medikationId)
		{
			_logger.LogeintragMethode(true, "LoeschenRezept");
			// A fresh result object is used, so the return reflects only this deletion. No
			// statuses are added, so [2] is always "".
			var ergebnis = new ProzessErgebnis();
			try
			{
				if (_prozess != null)
				{
					// The shared result is cleared as well, so a later read of ErgebnisAktuell
					// does not show older data.
					_prozess.ErgebnisAktuell.Loeschen();
					_prozess.LoeschenRezept(medikationId);
					ergebnis.SetzenMeldung($"Das eRezept für die Medikation {medikationId} wurde erfolgreich gelöscht.", medikationId);
				}
				else
				{
					throw new ErezeptException("Die Initialisierung des Prozesses zum Löschen eines eRezept wurde noch nicht erfolgreich durchgeführt.\"");
				}
			}
			catch (ErezeptException ex)
			{
				_logger.Logeintrag("ErstellenRezept", ex);
				ergebnis.SetzenFehlerMeldung("Während des Löschens des eRezepts für die Medikation " + medikationId + " ist folgende Ausnahme aufgetreten:" + Environment.NewLine + ex.Anzeige(), medikationId);
			}
			catch (Exception ex)
			{
				_logger.Logeintrag("LoeschenRezept", ex);
				ergebnis.SetzenFehlerMeldung("Während des Löschens des eRezepts für die Medikation " + medikationId + " ist folgende Ausnahme aufgetreten:" + Environment.NewLine + ex.Message, medikationId);
			}
			var rueckgabe = ergebnis.Rueckgabe; 
			_logger.Logeintrag("LoeschenRezept-Rückmeldung: [0]=" + rueckgabe[0] + " [1]=" + rueckgabe[1] + " [2]=" +
				rueckgabe[2]);
			return rueckgabe;
		}

		/// <summary>
		///   Klasse ErezeptClient
		///   Methode: AbfragenFachdienst ()
		///   Beschreibung: 
		///          Testet die Verbindung auf den Fachdienst für eRezepte.
        /// medikationsIds:  
		///   Rückgabe (string) ist "OK" oder eine Fehlermeldung
		/// </summary>
		public string AbfragenFachdienst()
		{
			_logger.LogeintragMethode(true, "AbfragenFachdienst");
			var rueckgabe = "OK";
			try
			{
				// The service is checked before the IDP. If both are unreachable, only the service
				// message is returned.
				StatusFachdienst status = _prozess.AbfragenIdpUndFachdienst();
				if (!status.Fachdienst)
				{
					rueckgabe = "Der eRezept-Fachdienst ist zurzeit nicht erreichbar. Versuchen Sie es zu einem späteren Zeitpunkt wieder.";
				}
				else if (!status.Idp)
				{
					rueckgabe = "Der Dienst zur Autorisierung für die Benutzung des eRezept-Fachdiensts ist zurzeit nicht erreichbar. Versuchen Sie es zu einem späteren Zeitpunkt wieder.";
				}

			}
			catch (ErezeptException ex)
			{
				_logger.Logeintrag("AbfragenFachdienst", ex);
				rueckgabe = ex.Anzeige();
			}
			catch (Exception ex)
			{
				_logger.Logeintrag("AbfragenFachdienst", ex);
				rueckgabe = ex.Message;
			}
			_logger.Logeintrag("AbfragenFachdienst: " + rueckgabe);
			return rueckgabe;
		}

		/// <summary>
		///   Klasse ErezeptClient
		///   Methode: GematikTest (string medikationId, string lanr, string userId, int testNr)
		///   Beschreibung: 
		///   userId = 12345
		///   testNr: Gibt die auszuführende Aktion an.
		///   1: Erstellen eines eRezepts
		///   2: Erstellen, Signieren und einstellen eines eRezepts
		///   3: Löschen des eRezepts
		///   4: Feststellung, ob die Komfortsignatur in der TI aktiv ist
		///   5: Feststellung, ob die Datei mit der Komfortsignatur signiert werden kann.
		///   6: Logging der Komfortsignatur Parameter
		///   7: Deaktiviere Komfortsignatur
		///   8: GetAccessToken
		///   Return:
		///         String Array 
		///         [0]: OK, Fehler
		///         [1]: Eine Meldung, die angezeigt werden kann.
		/// </summary>
		public string[] GematikTest(string medikationId, string lanr, string userId, int testNr)
		{
			// All tests use the Muster16Apotheke workflow.
			var workflow = WorkflowTyp.Muster16Apotheke;
			_logger.LogeintragMethode(true, "GematikTest");
			var ausgabe = new string[] { "", "", "" };
			try
			{
				// The branches are separate ifs and the numbers are exclusive, so one call runs at
				// most one test. An unknown testNr returns three empty strings.
				if (testNr == 1)
				{
					// eRezept nur Erstellen
					_prozess.ErstellenNeuesRezept(new string[] { medikationId }, false, false, true, workflow);
					// Tests call the process actions directly, without the dialog used by
					// ErstellenRezept.
					_prozess.AusfuehrenAktion(AktionTyp.Erstellen, null);
					ausgabe[0] = "OK";
					ausgabe[1] = "Das Rezept wurde erstellt.";
				}
				if (testNr == 2)
				{
					// eRezept Erstellen, Signieren und Einstellen
					SetzenTitusHba(_prozess);
					// Activation is allowed here, unlike tests 1 and 3, so the following
					// Aktivieren step can run.
					_prozess.ErstellenNeuesRezept(new string[] { medikationId }, false, false, false, workflow);
					_prozess.AusfuehrenAktion(AktionTyp.Erstellen, null);
					_prozess.AusfuehrenAktion(AktionTyp.Signieren, null);
					_prozess.AusfuehrenAktion(AktionTyp.Aktivieren, null);
					ausgabe[0] = "OK";
					ausgabe[1] = "Das Rezept wurde eingestellt.";
				}
				if (testNr == 3)
				{
					_prozess.ErstellenNeuesRezept(new string[] { medikationId }, false, false, true, workflow);
					_prozess.AusfuehrenAktion(AktionTyp.Erstellen, null);
					// The whole array is replaced by the deletion result, whose [2] is "".
					ausgabe = LoeschenRezept(medikationId);
				}
				if (testNr == 4)
				{
					SetzenTitusHba(_prozess);
					if (!_prozess.AktivierenKomfortsignatur())
					{
						throw new ErezeptException("Komfortsignatur konnte nicht aktiviert werden.");
					}
					ausgabe[0] = "OK";
					ausgabe[1] = "Komfortsignatur aktiviert";
				}
				if (testNr == 5)
				{
					SetzenTitusHba(_prozess);
					string signierenErp = _prozess.ErstellenFhirXml(medikationId, "160.100.000.000.027.58", true);
					// wird nicht über Antwort geprüft
					var signierenTest = new Dictionary<string, string> { { medikationId, signierenErp } };
					// The TI environment is checked before signing so that signing only runs once
					// the check has passed.
					_prozess.PruefenTiUmgebung();
					_prozess.SignierenErezept(signierenTest);
					ausgabe[0] = "OK";
					ausgabe[1] = "Das Dokument wurde signiert.";
				}
				if (testNr == 6)
				{
					SetzenTitusHba(_prozess);
					KomfortSignaturModus status = _prozess.GibSignaturModus();
					ausgabe[0] = "OK";
					ausgabe[1] = "Status der Komfortsignatur: " + status.IstKomfortSignaturAn.ToString();
				}
				if (testNr == 7)
				{
					SetzenTitusHba(_prozess);
					_prozess.DeaktivierenKomfortsignatur();
					ausgabe[0] = "OK";
					ausgabe[1] = "Komfortsignatur deaktiviert";
				}
				if (testNr == 8)
				{
					_prozess.GibAccessToken();
					ausgabe[0] = "OK";
					ausgabe[1] = "Ein neues Access-Token wurde vom IDP geholt.";
				}
			}
			catch (ErezeptException ex)
			{
				_logger.Logeintrag("ErstellenRezept", ex);
				ausgabe[0] = "Fehler";
				ausgabe[1] = "Während des Test für die Medikation " + medikationId + " ist folgende Ausnahme aufgetreten:" +
					Environment.NewLine + ex.Anzeige();
			}
			catch (Exception ex)
			{
				_logger.Logeintrag("LoeschenRezept", ex);
				ausgabe[0] = "Fehler";
				ausgabe[1] = "Während des Test für die Medikation " + medikationId + " ist folgende Ausnahme aufgetreten:" +
					Environment.NewLine + ex.Message;
			}

			_logger.Logeintrag("TestRezept-Rückmeldung: [0]=" + ausgabe[0] + " [1]=" + ausgabe[1]);
			return ausgabe;
		}

		/// <summary>
		/// This selects the first HBA whose Handle contains "ARZT". If none matches, HbaAktuell
		/// becomes null.
		/// </summary>
		internal void SetzenTitusHba(Prozess prozess)
		{
			var hba = prozess.GibAlleHba();
			prozess.HbaAktuell = hba.FirstOrDefault(k => k.Handle.Contains("ARZT"));
		}


		///-------------------------------------------------------------------------
        ///   Methode: BeendenClient 
        /// Beschreibung: Diese Methode wird am Ende des VBS-Skriptes aufgerufen, um den Prozess zu beenden.
        /// </summary>
		public void BeendenClient()
		{
			// This can be called without Init; it then does nothing.
			if (_prozess != null)
			{
				_prozess.Beenden();
				_prozess.Dispose();
			}
		}

		/// <summary>
		/// Allgemeine Ausnahmen innerhalb der Assembley werden in Logdatei geschrieben.
		/// </summary>
		private void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			_logger.Logeintrag("Unbehandelte Ausnahme für ErezeptClient: ", e.ExceptionObject as Exception);
			_logger.Logeintrag(((Exception)e.ExceptionObject).StackTrace);
		}
	}
}
