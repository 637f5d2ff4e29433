/*
 * Builds a FHIR Organization resource from practice data. It picks identifier and naming-system
 * URLs by whether the current time has reached ProfilWechselZeit. The IK and BSNR setters keep
 * only digits and store a value only when it passes TestIkNummer. ObjektId is derived from Bsnr on
 * first read and then cached, so Bsnr should be set before ObjektId, LokaleUrl or WandelnInFhir is
 * used. WandelnInFhir fills id, meta, identifiers, name, telecom and address, and wraps any
 * failure in ErezeptException.
 */
using Hl7.Fhir.Model;
using Prilaria.ERezept.Helfer;
using System;

namespace Prilaria.ERezept.Bo {
	/// <summary>
	/// Entspricht (impliziert) <see cref="Organization"/>.
	/// Fhir-Profil(Organization) Körperschaft(Organisation)
	/// </summary>
	internal class Organisation : Profil {
		private string _ikNummer;
		private string _objektId;
		private string _bsnr;

		/// <summary>
		/// Initialisert das Objekt.
		/// </summary>
		public Organisation() {
			ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_FOR_Organization";
			ProfilVersion = Umgebung.Instanz.KbvForVersion;
			_ikNummer = "";
			AbrechnungsNummer = "";
			Name = "";
			Telefon = "";
			Fax = "";
			Email = "";
			Anschrift = new Adresse();
			Anschrift.Typ = AdresseTyp.Beides;
			_objektId = "";
			_bsnr = "";
			TelematikId = "" ;
		}

		/// <summary>
		/// Lokale URL des Profils (Grupperungs-Information)
		/// </summary>
		public override string LokaleUrl {
			get {
				return "Organization/" + ObjektId;
			}
		}

		/// <summary>
		/// Objekt Id. 
		/// </summary>
		public override string ObjektId {
			get {
				// The id is derived from Bsnr only while no id is stored. Once it is set, later
				// changes to Bsnr no longer change ObjektId or LokaleUrl.
				if(_objektId == "") {
					_objektId = Hilfsfunktion.Instanz.ErstellenGuid(Bsnr, false);
				}
				return _objektId;
			}
			set {
				_objektId = value;
			}
		}
		
		/// <summary>
		/// IK-Nummer 9-Stellig.
		/// </summary>
		public string IkNummer {
			get {
				return _ikNummer;
			}
			set {
				// Input such as "12-345 678 9" is first reduced to its digits. If the result fails
				// TestIkNummer, the earlier value stays unchanged and no error is raised.
				value = Hilfsfunktion.Instanz.GibNurZahlen(value);
				if(Hilfsfunktion.Instanz.TestIkNummer(value)) {
					_ikNummer = value;
				}
			}
		}

		/// <summary>
		/// BSNR-Nummer 9-Stellig.
		/// </summary>
		public string Bsnr {
			get {
				return _bsnr;
			}
			set {
				value = Hilfsfunktion.Instanz.GibNurZahlen(value);
				// Bsnr is checked with the same TestIkNummer test as the IK number, and a rejected
				// value likewise leaves the old one in place.
				if(Hilfsfunktion.Instanz.TestIkNummer(value)) {
					_bsnr = value;
				}
			}
		}

		/// <summary>
		/// Telematik-Id der Apotheken Infrastruktur
		/// </summary>
		public string TelematikId {
			get; set;
		}

		/// <summary>
		/// AbrechnungsNummer - 9-Stellig: Ein-Buchstabe (Abrechnungsbereiche nach Anlage 5 zum BMV-Z) und eine achtstellige, fortlaufende Ziffernfolge.
		/// </summary>
		public string AbrechnungsNummer {
			get; set;
		}

		/// <summary>
		/// Firmenname
		/// </summary>
		public string Name {
			get; set;
		}

		/// <summary>
		/// Telefon
		/// </summary>
		public string Telefon {
			get; set;
		}

		/// <summary>
		/// Fax
		/// </summary>
		public string Fax {
			get; set;
		}

		/// <summary>
		/// E-Mail
		/// </summary>
		public string Email {
			get; set;
		}


		/// <summary>
		/// Anschrift
		/// </summary>
		public Adresse Anschrift { get; private set; }

		/// <summary>
		/// Wandelt das Objekt in eine Fhir-Daten.
		/// </summary>
		/// <returns></returns>
		public override Resource WandelnInFhir() {
			// True from ProfilWechselZeit on; it selects the newer "sid" system URLs for the IK
			// and KZV numbers instead of the NamingSystem ones.
			bool fehlerPrüfung = Umgebung.Instanz.AktuelleZeit >= Umgebung.Instanz.ProfilWechselZeit;
			Organization organization = new Organization();
			try {
				organization.Id = ObjektId;

				organization.Meta = WandelnInMeta();
				if(IkNummer != "" || 
					!string.IsNullOrEmpty(Bsnr) || 
					!string.IsNullOrEmpty(AbrechnungsNummer) || 
					!string.IsNullOrEmpty(TelematikId)
					) {
					// The counter limits how many identifiers follow: each later branch runs only
					// while ausgabenZaehler <= ausgabenMax, and the Telematik-ID branch does not
					// count. After the switch (max 1) with all four values set, IK raises the
					// count to 1 and BSNR passes at 1 and raises it to 2, so the KZV number and
					// Telematik-ID are dropped. Before the switch (max 2), IK, BSNR and the KZV
					// number are written.
					int ausgabenZaehler = 0;
					int ausgabenMax = 1;
					if(Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit) {
						ausgabenMax = 2;
					}
					if(IkNummer != "") {
						Identifier kennung = new Identifier();
						kennung.Type = new CodeableConcept();
						var system = new Coding();
						system.System = "http://terminology.hl7.org/CodeSystem/v2-0203";
						system.Code = "XX";
						kennung.Type.Coding.Add(system);

						if(fehlerPrüfung) {
							kennung.System = "http://fhir.de/sid/arge-ik/iknr";
						} else {
							kennung.System = "http://fhir.de/NamingSystem/arge-ik/iknr";
						}
						// The setter only stores values that passed TestIkNummer, and Left caps
						// the written value at nine characters.
						kennung.Value = _ikNummer.Left(9);
						organization.Identifier.Add(kennung);
						ausgabenZaehler++;
					}
					if(!string.IsNullOrEmpty(Bsnr) && ausgabenZaehler <= ausgabenMax) {
						Identifier kennung = new Identifier();
						kennung.Type = new CodeableConcept();
						var system = new Coding();
						system.System = "http://terminology.hl7.org/CodeSystem/v2-0203";
						system.Code = "BSNR";
						kennung.Type.Coding.Add(system);
						kennung.System = "https://fhir.kbv.de/NamingSystem/KBV_NS_Base_BSNR";
						kennung.Value = Bsnr;
						organization.Identifier.Add(kennung);
						ausgabenZaehler++;
					}
					if(!string.IsNullOrEmpty(AbrechnungsNummer) && ausgabenZaehler <= ausgabenMax) {
						Identifier kennung = new Identifier();
						kennung.Type = new CodeableConcept();
						var system = new Coding();
						system.System = "http://fhir.de/CodeSystem/identifier-type-de-basis";
						system.Code = "KZVA";
						kennung.Type.Coding.Add(system);
						if(fehlerPrüfung) {
							kennung.System = "http://fhir.de/sid/kzbv/kzvabrechnungsnummer";
						} else {
							kennung.System = "http://fhir.de/NamingSystem/kzbv/kzvabrechnungsnummer";
						}
						kennung.Value = AbrechnungsNummer;
						organization.Identifier.Add(kennung);
						ausgabenZaehler++;
					}
					if(!string.IsNullOrEmpty(TelematikId) && ausgabenZaehler <= ausgabenMax) {
						Identifier kennung = new Identifier();
						kennung.Type = new CodeableConcept();
						var system = new Coding();
						system.System = "http://terminology.hl7.org/CodeSystem/v2-0203";
						system.Code = "PRN";
						kennung.Type.Coding.Add(system);
						kennung.System = "https://gematik.de/fhir/sid/telematik-id";
						kennung.Value = TelematikId;
						organization.Identifier.Add(kennung);
					}
				}
				organization.Name = Name.Left(45);
				// A phone entry is always added, even when Telefon is empty, while fax and e-mail
				// appear only when they are set.
				organization.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Phone, null, Telefon.Left(30)));
				if(!string.IsNullOrEmpty(Fax)) {
					organization.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Fax, null, Fax.Left(30)));
				}
				if(!string.IsNullOrEmpty(Email)) {
					organization.Telecom.Add(new ContactPoint(ContactPoint.ContactPointSystem.Email, null, Email.Left(60)));
				}
				// Before the switch an address is written only when Anschrift.HatDaten is true;
				// from the switch on it is always written.
				if(Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit) {
					if(Anschrift.HatDaten) {
						organization.Address.Add(Anschrift.WandelnInFhir());
					}
				} else {
					organization.Address.Add(Anschrift.WandelnInFhir());
				}
			} catch(Exception ex) {
				// Any failure during conversion, including one from Adresse.WandelnInFhir, is
				// wrapped with this message and passed on as the inner exception.
				throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Organisationsdaten", ex);
			}
			return organization;
		}
	}
}
