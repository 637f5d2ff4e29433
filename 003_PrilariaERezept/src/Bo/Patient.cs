using System;
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;

namespace Prilaria.ERezept.Bo {
	/// <summary>
	/// Entspricht (impliziert) <see cref="Hl7.Fhir.Model.Patient"/>.
	/// Fhir-Profil(Patient) Versicherter(Patient)
	/// </summary>
	internal class Patient : Profil {
		private string _objektId;

		/// <summary>
		/// Initialisert das Objekt.
		/// </summary>
		public Patient() {
			ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Patient";
			ProfilVersion = Umgebung.Instanz.KbvForVersion;
			GkvNummer = "";
			KvkNummer = "";
			PkvNummer = "";
			Geburtstag = "";
			Namen = new Name();
			AmtlicheAdresse = new Adresse();
			ElNummer = "";
			_objektId = "";
		}

		/// <summary>
		/// Lokale URL des Profils (Grupperungs-Information)
		/// </summary>
		public override string LokaleUrl {
			get {
				return "Patient/" + ObjektId;
			}
		}

		/// <summary>
		/// Objekt Id. 
		/// </summary>
		public override string ObjektId {
			get {
				// The id is created lazily from ElNummer on first read and is kept for all later
				// reads.
				if(_objektId == "") {
					_objektId = Hilfsfunktion.Instanz.ErstellenGuid(ElNummer, false);
				}
				return _objektId;
			}
			set {
				_objektId = value;
			}
		}
		
		/// <summary>
		/// Gesetzliche Krankenkassen Nummer GKV.
		/// </summary>
		public string GkvNummer {
			get; set;
		}

		/// <summary>
		/// Krankenversichertennummer 10-Stelligs KVK.
		/// </summary>
		public string KvkNummer {
			get; set;
		}

		/// <summary>
		/// Privatversicherte -> PKV.
		/// </summary>
		public string PkvNummer {
			get; set;
		}

		/// <summary>
		/// Patienten Elektronische Nummer.
		/// </summary>
		public string ElNummer {
			get; set;
		}

		/// <summary>
		/// Namen.
		/// </summary>
		public Name Namen {
			get; private set;
		}

		/// <summary>
		/// Amtliche Anschrift.
		/// </summary>
		public Adresse AmtlicheAdresse {
			get; private set;
		}

		/// <summary>
		/// Geburtsdatum als dd.MM.yyyy als string (00 als Platzhalter für unbekannten Tag oder Monat).
		/// </summary>
		public string Geburtstag {
			get; set;
		}

		/// <summary>
		/// Wandelt das Objekt in eine Fhir-Daten.
		/// </summary>
		/// <returns></returns>
		public override Resource WandelnInFhir() {
			bool  fehlerPrüfung = Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit;
			Hl7.Fhir.Model.Patient patient = new Hl7.Fhir.Model.Patient();
			try {
				patient.Id = ObjektId;

				patient.Meta = WandelnInMeta();

				// Exactly one identifier is always added, chosen in the order PKV, GKV, KVK; when
				// all three are empty it still holds only an empty type coding.
				Identifier kennung = new Identifier();
				kennung.Type = new CodeableConcept();
				var system = new Coding();
				kennung.Type.Coding.Add(system);
				if(PkvNummer != "") {
					system.Code = "PKV";
					system.System = "http://fhir.de/CodeSystem/identifier-type-de-basis";
					if(fehlerPrüfung) {
						kennung.System = "http://fhir.de/sid/pkv/kvid-10";
					} else {
						// Before the switch time private insurance numbers use this placeholder
						// system URL.
						kennung.System = "http://www.acme.com/identifiers/patient";
					}
					kennung.Value = PkvNummer;
				} else if(GkvNummer != "") {
					system.Code = "GKV";
					system.System = "http://fhir.de/CodeSystem/identifier-type-de-basis";
					if(fehlerPrüfung) {
						kennung.System = "http://fhir.de/sid/gkv/kvid-10";
					} else {
						kennung.System = "http://fhir.de/NamingSystem/gkv/kvid-10";
					}
					kennung.Value = GkvNummer;
				} else if(KvkNummer != "") {
					system.Code = "kvk";
					system.System = "https://fhir.kbv.de/CodeSystem/KBV_CS_Base_identifier_type";
					if(fehlerPrüfung) {
						kennung.System = "http://fhir.de/sid/gkv/kvk-versichertennummer";
					} else {
						kennung.System = "http://fhir.de/NamingSystem/gkv/kvk-versichertennummer";
					}
					kennung.Value = KvkNummer;
				}
				patient.Identifier.Add(kennung);
				patient.Name.Add(Namen.WandelnInFhir());
				if(!string.IsNullOrEmpty(Geburtstag)) {
					// Datum als dd.MM.yyyy, 00 steht als Platzhalter für unbekannten Tag oder Monat.
					string[] varDatum = Geburtstag.Split('.');
					// A date like 00.00.1970 gives only the year, 00.03.1970 gives year and month,
					// and a full date gives all three parts.
					if(varDatum.Length == 3) {
						// int.Parse throws on non-numeric parts; that error is wrapped into an
						// ErezeptException by the general catch below.
						int tag = int.Parse(varDatum[0]);
						int monat = int.Parse(varDatum[1]);
						int jahr = int.Parse(varDatum[2]);
						if(tag == 0 && monat == 0) {
							patient.BirthDateElement = new Date(jahr);
						} else if(tag == 0) {
							patient.BirthDateElement = new Date(jahr, monat);
						} else {
							patient.BirthDateElement = new Date(jahr, monat, tag);
						} 
					} else {
						throw new ErezeptException("Der Patient hat keinen gültigen Geburtstag.");
					}
				} else {
					throw new ErezeptException("Der Patient hat keinen gültigen Geburtstag.");
				}

				patient.Address.Add(AmtlicheAdresse.WandelnInFhir());
			} catch(ErezeptException){
				throw;
			} catch(Exception ex) {
				throw new ErezeptException("Fehler bei der Erstellung der FHIR-Patientendaten", ex);
			}
			return patient;
		}
	}
}
