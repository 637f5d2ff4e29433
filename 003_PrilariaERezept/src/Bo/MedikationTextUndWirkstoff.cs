using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Bo {
	/// <summary>
	/// Fhir-Profil(Medication) Gestaltungshinweis für Freitextverordnung nach § 6(1) ApBetrVO
	/// </summary>
	internal class MedikationText : Medikation {
		public MedikationText() {
			ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Medication_FreeText";
		}

		/// <summary>
		/// Wandelt das Objekt in eine Fhir-Daten.
		/// </summary>
		/// <returns></returns>
		public override Resource WandelnInFhir() {
			Medication daten;
			try {
				// Starts from the common Medication built by the base class, which this method
				// then specialises with the free-text type code and text.
				daten = (Medication)base.WandelnInFhir();
				daten.Code = new CodeableConcept();
				{
					var system = new Coding();
					system.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_ERP_Medication_Type";
					system.Code = "freitext";
					daten.Code.Coding.Add(system);
				}
				// The whole prescription is carried as text in Code.Text, cut to 500 characters.
				daten.Code.Text = Name.Left(500);

				// Form is left out entirely when no dosage form is given, so an empty Form element
				// is never written.
				if(!string.IsNullOrEmpty(Darreichung)) {
					daten.Form = new CodeableConcept();
					daten.Form.Text = Darreichung.Left(30);
				}
			} catch(System.Exception ex) {
				throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Medikation(Freitext)-Daten", ex);
			}
			return daten;
		}
	}

	/// <summary>
	/// Fhir-Profil(Medication) Gestaltungshinweis für Wirkstoffverordnung nach § 9(1) ApBetrVO
	/// </summary>
	internal class MedikationWirkstoff : Medikation {
		public MedikationWirkstoff() {
			ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Medication_Ingredient";
			Normgroesse = NormgroesseTyp.NichtGesetzt;
			Packungsgroesse = 0M;
			Einheit = "";
			WirkstoffNummer = "";
			Wirkstaerke = 0M;
			WirkstaerkeEinheit = "";
		}

		/// <summary>
		/// Normgröße
		/// </summary>
		public NormgroesseTyp Normgroesse {
			get; set;
		}

		/// <summary>
		/// Packungsgröße
		/// </summary>
		public decimal Packungsgroesse {
			get; set;
		}

		/// <summary>
		/// Einheit
		/// </summary>
		public string Einheit {
			get; set;
		}

		/// <summary>
		/// Wirkstoff-Nummer:
		///(1) Rezepturarzneimittel nach § 11 ApoG ist der Wirkstoff unter Verwendung einer Nummer nach § 6 Absatz 8 ApBetrO oder der Abkürzung der Apothekenbetriebsordnung „A“ für Arzneimittel aus dem Arzneimittelallgemeinteil, „B“ für Arzneimittel aus dem Standardzulassungsteil oder „R` für Rezepturarzneimittel anzugeben. Es darf jedoch keine Zubereitung angegeben werden.
		///(2) Importarzneimittel nach § 73 Absatz 3 AMG ist die Bezeichnung des Wirkstoffs und als Zurückverfolgungsnummer (§ 73 Absatz 3 Satz 1 Nummer 5) AMG die Pharmazentralnummer (PZN) anzugeben.
		///(3) Ausnahmsweise darf nach vorherigem Hinweis auf den Austausch der vollständige Name des Wirkstoffs des abgegebenen Arzneimittels des pharmazeutischen Unternehmers angegeben werden, auch wenn durch Anwendung der Satzes 1 oder Satz 2 die Verpflichtungen des Satzes 1 erfüllt worden sind.
		/// </summary>
		public string WirkstoffNummer {
			get; set;
		}

		/// <summary>
		/// Wirkstärken-Menge
		/// </summary>
		public decimal Wirkstaerke {
			get; set;
		}

		/// <summary>
		/// Wirkstärken-Einheit z.B. mg/ml
		/// </summary>
		public string WirkstaerkeEinheit {
			get; set;
		}

		/// <summary>
		/// Wandelt das Objekt in eine Fhir-Daten.
		/// </summary>
		/// <returns></returns>
		public override Resource WandelnInFhir() {
			// Both ratios are expressed per one unit, so the denominator is always 1; for example
			// a 100 package and strength 5 mg give 100/1 and 5 mg/1.
			int verhaeltnisZaehler = 1;
			Medication daten;
			try {
				daten = (Medication)base.WandelnInFhir();
				// The norm size extension is written only when a size was chosen; NichtGesetzt
				// adds nothing.
				if(Normgroesse != NormgroesseTyp.NichtGesetzt) {
					daten.AddExtension("http://fhir.de/StructureDefinition/normgroesse", new FhirString(Hilfsfunktion.Instanz.GibNormgroesse(Normgroesse)));
				}
				daten.Code = new CodeableConcept();
				{
					var system = new Coding();
					system.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_ERP_Medication_Type";
					system.Code = "wirkstoff";
					daten.Code.Coding.Add(system);
				}
				daten.Form = new CodeableConcept();
				daten.Form.Text = Darreichung;

				daten.Amount = new Ratio();
				daten.Amount.Numerator = new Quantity();
				// Before the profile switch time the package size is the numerator value; from
				// then on the value stays empty and the size goes into a packaging-size extension
				// as text.
				if(Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit) {
					daten.Amount.Numerator.Value = Packungsgroesse;
				} else {
					daten.Amount.Numerator.Value = null;
					// Packungsgroesse.ToString() uses the current culture, so the decimal
					// separator depends on the machine settings.
					daten.Amount.Numerator.AddExtension("https://fhir.kbv.de/StructureDefinition/KBV_EX_ERP_Medication_PackagingSize", new FhirString(Packungsgroesse.ToString()));
				}
				daten.Amount.Numerator.Unit = Einheit;
				daten.Amount.Denominator = new Quantity();
				daten.Amount.Denominator.Value = verhaeltnisZaehler;

				var wirkstoff = new Medication.IngredientComponent();
				{
					var nummer = new CodeableConcept();
					var system = new Coding();
					system.System = "http://fhir.de/CodeSystem/ask";
					// The active ingredient number becomes the code and the Name field becomes the
					// display text of the same concept.
					system.Code = WirkstoffNummer;
					nummer.Text = Name;
					nummer.Coding.Add(system);
					wirkstoff.Item = nummer;
					wirkstoff.Strength = new Ratio();
					wirkstoff.Strength.Numerator = new Quantity();
					wirkstoff.Strength.Numerator.Value = Wirkstaerke;
					// The strength unit is cut to 15 characters; the amount itself is passed on
					// unchanged.
					wirkstoff.Strength.Numerator.Unit = WirkstaerkeEinheit.Left(15);
					wirkstoff.Strength.Denominator = new Quantity();
					wirkstoff.Strength.Denominator.Value = verhaeltnisZaehler;
				}
				daten.Ingredient.Add(wirkstoff);
			} catch(System.Exception ex) {
				throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Medikation(Wirkstoff)-Daten", ex);
			}

			return daten;
		}
	}
}
