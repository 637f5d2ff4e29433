using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Bo {
	/// <summary>
	/// Entspricht (impliziert) <see cref="HumanName"/>.
	/// FHIR-Profil(HumanName)
	/// </summary>
	internal class Name {
		public Name() {
			Nachname = "";
			NachnameZusatz = "";
			NachnameVorsatz = "";
			Vorname = "";
			Titel = "";
		}
		/// <summary>
		/// Kompletter Name. (`Titel` `Vorname` `VorsatzName` `ZusatzName` `Nachname`)
		/// </summary>
		public string GesamtName => (((Titel + " " + Vorname + " " + NachnameVorsatz).Trim() + " " + NachnameZusatz).Trim() + " " + Nachname).Trim();

		/// <summary>
		/// Nachname
		/// </summary>
		public string Nachname {
			get; set;
		}

		/// <summary>
		/// Ergänzender Name z. B. Personen, die unter einem abweichenden Familiennamen einheiraten.
		/// </summary>
		public string NachnameZusatz {
			get; set;
		}

		/// <summary>
		/// Vorsatzwörter wie "van der" o.ä. im Deutschen wie auch im Niederländischen oder Englischen.
		/// </summary>
		public string NachnameVorsatz {
			get; set;
		}

		/// <summary>
		/// Vorname.
		/// </summary>
		public string Vorname {
			get; set;
		}

		/// <summary>
		/// Title für Doktor.
		/// </summary>
		public string Titel {
			get; set;
		}

		/// <summary>
		/// Wandelt in Fhir-Daten.
		/// </summary>
		/// <returns></returns>
		public HumanName WandelnInFhir() {
			HumanName result = new HumanName();
			result.Use = HumanName.NameUse.Official;

			// Family holds the full family name with supplement and prefix; it and the own-name
			// extension are only set when a surname exists.
			if(Nachname != "") {
				result.Family = (NachnameZusatz + " " + NachnameVorsatz + " " + Nachname).Trim();
			} else if(NachnameZusatz != "" || NachnameVorsatz != "") {
				result.FamilyElement = new FhirString();
			}
			if(NachnameZusatz != "") {
				// The extensions are added to FamilyElement, which this line relies on existing
				// after the block above.
				result.FamilyElement.Extension.Add(new Extension("http://fhir.de/StructureDefinition/humanname-namenszusatz", new FhirString(NachnameZusatz.Left(20))));
			}
			if(Nachname != "") {
				result.FamilyElement.Extension.Add(new Extension("http://hl7.org/fhir/StructureDefinition/humanname-own-name", new FhirString(Nachname.Left(45))));
			}
			if(NachnameVorsatz != "") {
				result.FamilyElement.Extension.Add(new Extension("http://hl7.org/fhir/StructureDefinition/humanname-own-prefix", new FhirString(NachnameVorsatz.Left(20))));
			}
			// Given is always set, even with an empty first name.
			result.Given = new string[] { Vorname.Left(45) };
			if(Titel != "") {
				FhirString text = new FhirString(Titel.Left(20));
				// The AC qualifier marks the prefix as an academic title.
				text.AddExtension("http://hl7.org/fhir/StructureDefinition/iso21090-EN-qualifier", new Code("AC"));
				result.PrefixElement.Add(text);
			}
			return result;
		}
	}
}
