/*
 * Collects display messages, error messages, an abort flag and a status entry per medication, and
 * turns them into a three-element string array of result, message and status list. Loeschen resets
 * everything so one instance can be reused between calls. SetzenMeldung, SetzenFehlerMeldung and
 * SetzenAbbruch add to the state, and Rueckgabe then reads it. In that result, errors win over an
 * abort, and an abort wins over OK.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Prilaria.ERezept
{
	internal class ProzessErgebnis
	{
		private List<string> _medikationsIds;
		private bool _istAbbruch;

		public ProzessErgebnis()
		{
			_istAbbruch = false;
			FehlerMeldung = "";
			Meldung = "";
			_medikationsIds = new List<string>();
			Status = new Dictionary<string, MedikationStatus>();
		}

		public Dictionary<string, MedikationStatus> Status { get; private set; }
		public string FehlerMeldung { get; private set; }
		public string Meldung { get; private set; }

		public void Loeschen()
		{
			_istAbbruch = false;
			FehlerMeldung = "";
			Meldung = "";
			_medikationsIds.Clear();
			Status.Clear();
		}
		public void SetzenMeldung(string meldung, string medikationsId = "")
		{
			// Appends on a new line, prefixing a non-empty id; for example, id "7" and "gelöscht"
			// give "[7] gelöscht".
			if (Meldung != "") Meldung += Environment.NewLine;
			if (!string.IsNullOrEmpty(medikationsId)) Meldung +=  "[" + medikationsId + "] ";
			Meldung += meldung;
		}
		public void SetzenFehlerMeldung(string meldung, string medikationsId = "")
		{
			if (FehlerMeldung != "") FehlerMeldung += Environment.NewLine;
			if (!string.IsNullOrEmpty(medikationsId)) FehlerMeldung += "[" + medikationsId + "] ";
			FehlerMeldung += meldung;
		}
		public void SetzenAbbruch(string meldung)
		{
			// Appended with no line break or id prefix.
			Meldung += meldung;
			_istAbbruch = true;
		}
		public string[] Rueckgabe
		{
			get
			{
				var meldung = new string[3] { "", "", "" };
				meldung[0] = GibRueckgabeStatus();
				meldung[1] = GibRuckgabeMeldung();
				meldung[2] = GibMedikationStatus();
				return meldung;
			}
		}

		private string GibRueckgabeStatus()
		{
			var rueckgabe = "";
			// Any per-medication error also counts, so an abort that also has an error reports
			// Fehler.
			if (FehlerMeldung != "" || (Status.Count > 0 && Status.Values.Any(s => s.FehlerMeldung != "")))
			{
				rueckgabe = "Fehler";
			}
			else if (_istAbbruch)
			{
				rueckgabe = "Abbruch";
			}
			else
			{
				rueckgabe = "OK";
			}
			return rueckgabe;
		}
		private string GibMedikationStatus()
		{
			var rueckgabe = "";
			foreach (var zeile in Status.Values)
			{
				// Each entry becomes "[id]," plus the numeric AktionTyp value and ";", in
				// dictionary enumeration order.
				rueckgabe += $"[{zeile.MedikationId}],{(int)zeile.Status};";
			}
			return rueckgabe;
		}
		private string GibStatusMeldung()
		{
			var rueckgabe = "";
			foreach (var zeile in Status.Values)
			{
				if (zeile.FehlerMeldung != "")
				{
					rueckgabe += $"[{zeile.MedikationId}]{zeile.FehlerMeldung}#";
				}
			}
			return rueckgabe;
		}
		public string GibRuckgabeMeldung()
		{
			var rueckgabe = "";
			// Per-medication errors, joined by '#', replace FehlerMeldung and Meldung entirely.
			if (Status.Count > 0 && Status.Values.Any(s => s.FehlerMeldung != ""))
			{
				rueckgabe = GibStatusMeldung();
			}
			else if (FehlerMeldung != "")
			{
				rueckgabe = FehlerMeldung;
			}
			else if (Meldung != "")
			{
				rueckgabe = Meldung;
			}
			else
			{
				rueckgabe = "Die Medikationen wurden erfolgreich beim Fachdienst eingestellt und aktiviert.";
			}
			return rueckgabe;
		}
	}
}
