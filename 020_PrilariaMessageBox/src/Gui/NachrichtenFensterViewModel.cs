/*
 * Builds the display state for a general message dialog from a NachrichtenDialog model, for a WPF
 * view that binds to it. The constructor sets the title, chooses one of four icons and the width
 * of the icon column, joins the message lines into Meldung, and maps up to four button pairs onto
 * fixed slots. It marks the slot whose answer matches the default answer as focused. A button lock
 * either counts down through TastenTimer events or is released at once; both paths use the taste
 * texts saved during button definition. The view model also attaches a ButtonImFocusAdorner, built
 * from the path and workplace values passed in, to the focused button, and removes it again.
 * SetzeTastenAntwort writes the chosen answer back into the model.
 */
using static Prilaria.MessageBox.Kontrakt.Aufzaehlungen;
using Prilaria.MessageBox.Controller;
using Prilaria.MessageBox.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Controls;


namespace Prilaria.MessageBox.Gui
{
	/// <summary>
	/// Auto-properties raise no notification on their own; any change after construction needs the
	/// matching OnPropertyChanged call.
	/// </summary>
	internal class NachrichtenFensterViewModel : INotifyPropertyChanged
	{
		public event PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Source of all content, and the target of the selected answer.
		/// </summary>
		internal NachrichtenDialog Dialog;
		private int tastenFreischaltenZeit;

		//Buttontexte werden für die Tastensperre gesichert
		private string taste1Text = string.Empty;
		/// <summary>
		/// Filled only for slots that receive a pair; the tick and expiry handlers build every
		/// button text from these fields.
		/// </summary>
		private string taste2Text = string.Empty;
		private string taste3Text = string.Empty;
		private string taste4Text = string.Empty;

		//ElPfad wird von Dialog an NachrichtenFenster-ViewModel übergeben
		private string _elPfad = string.Empty;
		/// <summary>
		/// Kept only to be handed to each ButtonImFocusAdorner created in
		/// SetzeAdornerAufFocusButton.
		/// </summary>
		private string _arbeitsPlatz = string.Empty;

		/// <summary>
		/// Starting state: no icon, a zero-width icon column, and four hidden and disabled buttons.
		/// </summary>
		internal NachrichtenFensterViewModel()
		{
			//Icon der Nachrichtenbox setzen
			InfoIconVisibility = Visibility.Collapsed;
			FehlerIconVisibility = Visibility.Collapsed;
			FrageIconVisibility = Visibility.Collapsed;
			WarnungIconVisibility = Visibility.Collapsed;
			IconSpalteBreite = 0;

			//Default Button-Text                            
			Button1Text = "_OK";
			Button2Text = "_Ja";
			Button3Text = "_Nein";
			Button4Text = "_Abbrechen";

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
		/// Chains to the parameterless constructor so that every icon and button starts hidden
		/// before the dialog values are applied.
		/// </summary>
		internal NachrichtenFensterViewModel(NachrichtenDialog dialog, string elPfad, string arbeitsPlatz)
			: this()
		{
			// Werte aus Dialog holen
			Dialog = dialog;

			//_elPfad wird von Dialog an NachrichtenFenster-ViewModel übergeben
			_elPfad = elPfad;
			_arbeitsPlatz = arbeitsPlatz;

			//Dialog Textdaten abfragen

			//Dialog Titel
			Titel = Dialog.Titel;

			//Icon des Fensters
			SetzeBildDesNachrichtenFensters(Dialog.Icon);

			//Nachricht
			SetzeStringListeInTextBlock(Dialog.NachrichtenText);

			//Button-Texte definieren UND Button-Sichtbarkeit setzen, Focus auf Default-Buttton setzen
			//Button-Text werden erst ins VM geschrieben, wenn Tasten freigeschalten sind....
			DefiniereButtonTextUndSetzeButtonSichtbarkeit(Dialog.TastenPaare, dialog.DefaultAntwort);

			//Button-Freischaltungs-Timer starten
			//Timer-Daten abspeichern
			tastenFreischaltenZeit = Dialog.TastenFreischaltenZeit;

			// A positive value starts the lock countdown. Zero or a negative value goes straight
			// to the expiry handler, which enables the buttons.
			if (tastenFreischaltenZeit > 0)
			{
				// The first count is shown immediately rather than after the first timer tick.
				// With 3 seconds, "_Ja" shows as "_Ja (3)".
				TastenSekundenTickEvent(this, new TimerEventArgs { TimerZeitRest = tastenFreischaltenZeit.ToString()});

				// The timer is held only through its event subscriptions to this instance.
				TastenTimer tastenTimer = new TastenTimer();
				tastenTimer.TastenTimerSekundenTick += TastenSekundenTickEvent;
				tastenTimer.TastenTimerAbgelaufen += TastenTimerAbgelaufenEvent;
				tastenTimer.Start(tastenFreischaltenZeit);
			}
			else
			{
				// Restores the saved texts and enables all four buttons without any countdown.
				TastenTimerAbgelaufenEvent(this, EventArgs.Empty);
			}				
		}

		#region Getter-Setter der Eigenschaften
		public string Titel { get; set; }
		public string Meldung { get; set; }

		public Visibility InfoIconVisibility { get; set; }
		public Visibility FehlerIconVisibility { get; set; }
		public Visibility FrageIconVisibility { get; set; }
		public Visibility WarnungIconVisibility { get; set; }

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

		public string Button1Text { get; set; }
		public string Button2Text { get; set; }
		public string Button3Text { get; set; }
		public string Button4Text { get; set; }

		//Breite der Iconspalte
		public int IconSpalteBreite { get; set; }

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

			// The remaining time is appended as a bracketed suffix to the saved text, so the
			// displayed text changes every tick while the saved text stays untouched.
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

			// Every slot is enabled here; hidden slots stay hidden through their visibility, not
			// through this flag.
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
		/// Joins the lines with Environment.NewLine between them and assigns the result to Meldung.
		/// An empty list gives "". NachrichtenText is read without a null check.
		/// </summary>
		private void SetzeStringListeInTextBlock(List<string> nachrichtenText)
		{
			var counter = 0;

			var anzahlListeneintraege = nachrichtenText.Count;

			var meldung = "";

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

			Meldung = meldung;
		}

		/// <summary>
		/// Each known DialogBildArt value shows exactly one icon and widens the column to 70. Any
		/// other value leaves all icons collapsed and the width at 0.
		/// </summary>
		private void SetzeBildDesNachrichtenFensters(DialogBildArt icon)
		{
			switch (icon)
			{
				case (DialogBildArt.Information):
					InfoIconVisibility = Visibility.Visible;
					IconSpalteBreite = 70;
					break;
				case (DialogBildArt.Fehler):
					FehlerIconVisibility = Visibility.Visible;
					IconSpalteBreite = 70;
					break;
				case (DialogBildArt.Frage):
					FrageIconVisibility = Visibility.Visible;
					IconSpalteBreite = 70;
					break;
				case (DialogBildArt.Warnung):
					WarnungIconVisibility = Visibility.Visible;
					IconSpalteBreite = 70;
					break;
				default:
					//Keine WarnungsBox....
					break;
			}
		}

		/// <summary>
		/// The adorner goes onto the button's adorner layer; WPF's GetAdornerLayer returns null
		/// when no layer exists above the element, so the button must sit inside one.
		/// </summary>
		internal void SetzeAdornerAufFocusButton(Button buttonImFocus)
		{
			var adorner = new ButtonImFocusAdorner(buttonImFocus, _elPfad, _arbeitsPlatz);

			AdornerLayer.GetAdornerLayer(buttonImFocus).Add(adorner);
		}

		/// <summary>
		/// Removes every adorner on that button from the layer, not only the ones added by
		/// SetzeAdornerAufFocusButton.
		/// </summary>
		internal void EntferneAdornerAusAdornerLayer(Button buttonVerliertFocus)
		{
			AdornerLayer layer = AdornerLayer.GetAdornerLayer(buttonVerliertFocus);

			var adorners = layer.GetAdorners(buttonVerliertFocus);

			foreach (var adorner in adorners)
			{
				layer.Remove(adorner);
			}
		}

		/// <summary>
		/// Pairs are assigned to slots 1 to 4 in list order; later pairs are ignored. Each pair
		/// whose answer equals defaultAntwort sets its slot's focus flag, so duplicate answers can
		/// mark more than one slot.
		/// </summary>
		private void DefiniereButtonTextUndSetzeButtonSichtbarkeit(List<TastenPaar> buttonPaare, DialogAntwortTyp defaultAntwort)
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
						if (item.Antwort == defaultAntwort)
						{
							// The focus flag is announced at once, so a binding to
							// FocusErweiterung.IsFocused would focus this button when it reads
							// true.
							IsButton1Focused = true;
							OnPropertyChanged("IsButton1Focused");
						}
						break;
					case (2):
						Button2Visibility = Visibility.Visible;
						taste2Text = item.TastenText;
						if (item.Antwort == defaultAntwort)
						{
							IsButton2Focused = true;
							OnPropertyChanged("IsButton2Focused");
						}
						break;
					case (3):
						Button3Visibility = Visibility.Visible;
						taste3Text = item.TastenText;
						if (item.Antwort == defaultAntwort)
						{
							IsButton3Focused = true;
							OnPropertyChanged("IsButton3Focused");
						}
						break;
					case (4):
						Button4Visibility = Visibility.Visible;
						taste4Text = item.TastenText;
						if (item.Antwort == defaultAntwort)
						{
							IsButton4Focused = true;
							OnPropertyChanged("IsButton4Focused");
						}
						break;
					// A fifth or later pair reaches this case and gets neither visibility nor
					// text.
					default:
						break;
				}

				paarNummer++;
			}

			// Visibility changes are announced once after the loop rather than for each slot.
			OnPropertyChanged("Button1Visibility");
			OnPropertyChanged("Button2Visibility");
			OnPropertyChanged("Button3Visibility");
			OnPropertyChanged("Button4Visibility");
		}

		internal void SetzeTastenAntwort(int tastenValue)
		{
			// tastenValue indexes TastenPaare directly and must be below the number of pairs.
			Dialog.DialogAntwort = Dialog.TastenPaare[tastenValue].Antwort;
		}
	}
}
