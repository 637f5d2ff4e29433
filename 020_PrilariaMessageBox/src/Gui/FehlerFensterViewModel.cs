/*
 * Builds the display state for an error dialog from a FehlerDialog model, for a WPF view that
 * binds to it. The constructor copies title and texts, hides sections that are empty, and maps up
 * to four button pairs onto four fixed button slots. It then either counts down the button lock
 * through TastenTimer events or releases the buttons at once. The saved taste texts are shared by
 * the tick and expiry handlers, so the buttons must be defined before the timer logic runs.
 * SetzeTastenAntwort writes the chosen answer back into the dialog model.
 */
using Prilaria.MessageBox.Controller;
using Prilaria.MessageBox.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using System.Runtime.InteropServices;
using RtfModul;

namespace Prilaria.MessageBox.Gui
{
	/// <summary>
	/// Properties are plain auto-properties and raise no change notification themselves, so every
	/// change made after construction is followed by an explicit OnPropertyChanged call with the
	/// property name.
	/// </summary>
	internal class FehlerFensterViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// The model that supplies all content and receives the chosen answer in
		/// SetzeTastenAntwort.
		/// </summary>
		internal FehlerDialog Dialog;
		/// <summary>
		/// Lock duration taken from the dialog; a value of zero or less releases the buttons
		/// without a timer.
		/// </summary>
		private int tastenFreischaltenZeit;

		//Buttontexte werden für die Tastensperre gesichert
		private string taste1Text = string.Empty;
		/// <summary>
		/// Only the first four pairs from TastenPaare fill these; unused slots stay empty strings.
		/// </summary>
		private string taste2Text = string.Empty;
		private string taste3Text = string.Empty;
		private string taste4Text = string.Empty;

		/// <summary>
		/// Starting state: all four buttons hidden and disabled. The default texts are replaced by
		/// the tick or expiry handler whenever the dialog constructor runs.
		/// </summary>
		internal FehlerFensterViewModel()
		{
			//Default Button-Text                            
			Button1Text = "_OK";
			Button2Text = "_Ja";
			Button3Text = "_Nein";
			Button4Text = "_Abbrechen";

			//Report-Button ausblenden
			ButtonReportVisibility = Visibility.Collapsed;

			//Default Button-Sichtbarkeit 
			Button1Visibility = Visibility.Collapsed;
			Button2Visibility = Visibility.Collapsed;
			Button3Visibility = Visibility.Collapsed;
			Button4Visibility = Visibility.Collapsed;

			//Button aktivieren
			IsButton1Enabled = false;
			IsButton2Enabled = false;
			IsButton3Enabled = false;
			IsButton4Enabled = false;
		}

		/// <summary>
		/// Chains to the parameterless constructor first so the hidden and disabled defaults are in
		/// place before the dialog values override them.
		/// </summary>
		internal FehlerFensterViewModel(FehlerDialog dialog)
			: this()
		{
			// Werte aus Dialog holen
			Dialog = dialog;

			Titel = Dialog.Titel;

			//Meldung, falls nicht vorhanden ausblenden
			if (Dialog.NachrichtenText != null && Dialog.NachrichtenText.Count > 0
				&& !string.IsNullOrWhiteSpace(Dialog.NachrichtenText[0]))
			{
				// The list is joined line by line; for example, ["A", "B"] becomes "A", a newline,
				// then "B".
				Meldung = SetzeStringListeInTextBlock(Dialog.NachrichtenText);
			}
			else
			{
				MeldungVisibility = Visibility.Collapsed;
			}


			// Unlike the other sections, the error text is always shown, and Fehlermeldung is
			// joined without a null or blank check.
			FehlerMeldung = SetzeStringListeInTextBlock(Dialog.Fehlermeldung);

			//Fehlercode, falls nicht vorhanden ausblenden
			if (Dialog.Fehlercode != string.Empty)
			{
				FehlerCode = Dialog.Fehlercode;
			}
			else
			{
				// Only an exact empty string hides the code; a whitespace-only code is still
				// shown.
				FehlerCodeVisibility = Visibility.Collapsed;
			}

			//Handlungsanweisung, falls nicht vorhanden, ausblenden
			if (Dialog.Handlungsanweisung.Count > 0 
				&& !string.IsNullOrWhiteSpace(Dialog.Handlungsanweisung[0]))
			{
				// Handlungsanweisung is read without a null check, so the model must supply a
				// list, even if empty.
				Handlungsanweisung = SetzeStringListeInTextBlock(Dialog.Handlungsanweisung);
			}
			else
			{
				HandlungsanweisungVisibility = Visibility.Collapsed;
			}

			// The list reference is taken over as is.
			FehlerInfos = Dialog.FehlerInfos;

			//Button-Texte definieren UND Button-Sichtbarkeit setzen
			DefiniereButtonTextUndSetzeButtonSichtbarkeit(Dialog.TastenPaare);

			// Must run after the button definition, because both handlers build their texts from
			// the saved taste texts.
			tastenFreischaltenZeit = Dialog.TastenFreischaltenZeit;
			if (tastenFreischaltenZeit > 0)
			{
                // Calling the tick handler once by hand shows the full count straight away. For
                // example, a 5 turns "_OK" into "_OK (5)" before the first real tick arrives.
                TastenSekundenTickEvent(this, new TimerEventArgs { TimerZeitRest = tastenFreischaltenZeit.ToString() });

				// The timer reports remaining time as a string through TastenTimerSekundenTick and
				// signals the end through TastenTimerAbgelaufen; this class holds no reference to
				// it after construction.
				TastenTimer tastenTimer = new TastenTimer();
				tastenTimer.TastenTimerSekundenTick += TastenSekundenTickEvent;
				tastenTimer.TastenTimerAbgelaufen += TastenTimerAbgelaufenEvent;
				tastenTimer.Start(tastenFreischaltenZeit);
			}
			else
			{
				// Without a lock, the expiry handler restores the texts and enables all four
				// buttons immediately.
				TastenTimerAbgelaufenEvent(this, EventArgs.Empty);
			}

			//Report-Button-Sichtbarkeit setzen
			if (string.IsNullOrWhiteSpace(Dialog.ReportDaten.Mandant)
				|| string.IsNullOrWhiteSpace(Dialog.ReportDaten.Lanr)
				|| string.IsNullOrWhiteSpace(Dialog.ReportDaten.ElPfad)
				|| string.IsNullOrWhiteSpace(Dialog.ReportDaten.ElLokalPfad))
			{
				// The report button appears only if Mandant, Lanr, ElPfad and ElLokalPfad are all
				// non-blank; any single missing value hides it.
				ButtonReportVisibility = Visibility.Collapsed;
			}
			else
			{
				ButtonReportVisibility = Visibility.Visible;
			}
		}

		#region Getter-Setter der Eigenschaften
		public string Titel { get; set; }
		public BitmapImage IconPfad { get; private set; }
		public string Meldung { get; set; }
		public string FehlerMeldung { get; set; }
		public string FehlerCode { get; set; }
		public string Handlungsanweisung { get; set; }
		public List<FehlerInfo> FehlerInfos { get; set; }

		public bool IsButton1Focused { get; set; }
		public bool IsButton2Focused { get; set; }
		public bool IsButton3Focused { get; set; }
		public bool IsButton4Focused { get; set; }

		public bool IsButton1Enabled { get; set; }
		public bool IsButton2Enabled { get; set; }
		public bool IsButton3Enabled { get; set; }
		public bool IsButton4Enabled { get; set; }

		public Visibility Button1Visibility { get; set; }
		public Visibility Button2Visibility { get; set; }
		public Visibility Button3Visibility { get; set; }
		public Visibility Button4Visibility { get; set; }
		public Visibility MeldungVisibility { get; set; }
		public Visibility FehlerCodeVisibility { get; set; }
		public Visibility HandlungsanweisungVisibility { get; set; }
		public Visibility ButtonReportVisibility { get; set; }

		public string Button1Text { get; set; }
		public string Button2Text { get; set; }
		public string Button3Text { get; set; }
		public string Button4Text { get; set; }
		#endregion

		private void OnPropertyChanged([CallerMemberName]string propertyName = "")
		{
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

		//tastenText bei jeder Sekunde aktualisieren
		private void TastenSekundenTickEvent(object sender, TimerEventArgs e)
		{
			// In string meldung wird die Verbleibende Zeit als Zahl übergeben 
			var verbleibeneZeit = e.TimerZeitRest;

			// Hidden slots also receive a count suffix, but they stay collapsed, so the text is
			// not seen.
			Button1Text = taste1Text + " (" + verbleibeneZeit + ")"; ;
			Button2Text = taste2Text + " (" + verbleibeneZeit + ")";
			Button3Text = taste3Text + " (" + verbleibeneZeit + ")";
			Button4Text = taste4Text + " (" + verbleibeneZeit + ")";

			OnPropertyChanged("Button1Text");
			OnPropertyChanged("Button2Text");
			OnPropertyChanged("Button3Text");
			OnPropertyChanged("Button4Text");
		}

		//Timer ist abgelaufen -> Buttons einblenden und Tastentext zurücksetzen
		private void TastenTimerAbgelaufenEvent(object sender, EventArgs e)
		{
			//bei jedem Timeraustritt auch die Ursprungswerte der Buttontexte zurückspeichern
			Button1Text = taste1Text;
			Button2Text = taste2Text;
			Button3Text = taste3Text;
			Button4Text = taste4Text;

			// All four slots are enabled, including hidden ones; visibility alone decides which
			// buttons can be used.
			IsButton1Enabled = true;
			IsButton2Enabled = true;
			IsButton3Enabled = true;
			IsButton4Enabled = true;

			//Properties aktualisieren
			OnPropertyChanged("Button1Text");
			OnPropertyChanged("Button2Text");
			OnPropertyChanged("Button3Text");
			OnPropertyChanged("Button4Text");

			OnPropertyChanged("IsButton1Enabled");
			OnPropertyChanged("IsButton2Enabled");
			OnPropertyChanged("IsButton3Enabled");
			OnPropertyChanged("IsButton4Enabled");
		}

		/// <summary>
		/// Puts Environment.NewLine between entries but not after the last one. An empty list
		/// yields "", and a single entry is returned unchanged.
		/// </summary>
		private string SetzeStringListeInTextBlock(List<string> nachrichtenText)
		{
			var meldung = "";
			var counter = 0;

			var anzahlListeneintraege = nachrichtenText.Count;

			foreach (var stringItem in nachrichtenText)
			{
				counter++;

				// nach letzem String mit NewLine Einschub trennen
				if (counter == anzahlListeneintraege)
				{
					meldung += stringItem;
				}
				else
				{
					meldung += stringItem + Environment.NewLine;
				}
			}

			return meldung;
		}

		/// <summary>
		/// Slot numbers follow list order. A fifth or later pair falls into the default case, so
		/// its text is never shown.
		/// </summary>
		private void DefiniereButtonTextUndSetzeButtonSichtbarkeit(List<TastenPaar> buttonPaare)
		{
			//Buttons und Textanzeige auf den Buttons setzen
			var paarNummer = 1;

			foreach (var item in buttonPaare)
			{
				switch (paarNummer)
				{
					case (1):
						Button1Visibility = Visibility.Visible;
						taste1Text = item.TastenText;
						break;
					case (2):
						Button2Visibility = Visibility.Visible;
						taste2Text = item.TastenText;
						break;
					case (3):
						Button3Visibility = Visibility.Visible;
						taste3Text = item.TastenText;
						break;
					case (4):
						Button4Visibility = Visibility.Visible;
						taste4Text = item.TastenText;
						break;
					default:
						break;
				}

				paarNummer++;
			}

			OnPropertyChanged("Button1Visibility");
			OnPropertyChanged("Button2Visibility");
			OnPropertyChanged("Button3Visibility");
			OnPropertyChanged("Button4Visibility");
		}

		/// <summary>
		/// Passes the dialog's report data to RtfInterface with false as the second argument.
		/// </summary>
		internal void SpeicherFehlerReport()
		{
			new RtfInterface().AnzeigenFehlerReport(Dialog.ReportDaten, false);
		}

		internal void SetzeTastenAntwort(int tastenValue)
		{
			// tastenValue is used directly as an index into TastenPaare, so it must be below the
			// number of pairs in the list.
			Dialog.DialogAntwort = Dialog.TastenPaare[tastenValue].Antwort;
		}
	}
}
