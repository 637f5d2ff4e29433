/*
 * Assembles one prescription into a FHIR document Bundle. SetzenRezeptDaten first copies the
 * caller's RezeptDaten into the Rezept held in RezeptDaten and links the patient, doctor,
 * medication and insurance objects to each other. WandelnInFhir then gathers all referenced
 * profiles through GibEntryEintraege and keeps one profile per ObjektId. It turns each into a
 * bundle entry whose FullUrl is PvsUrl plus "/fhir/" plus the profile's LokaleUrl.
 * ErstellenFhirXml serializes that bundle as indented XML.
 */
using System;
using Hl7.Fhir.Model;
using Hl7.Fhir.Serialization;
using System.Collections.Generic;
using System.Linq;

namespace Prilaria.ERezept.Bo {
	/// <summary>
	/// Entspricht (impliziert) <see cref="Bundle"/>.
	/// FHIR-Profil(Bundle)
	/// </summary>
	internal class RezeptBundle : Profil {
		public RezeptBundle() {
			ProfilUrl = "https://fhir.kbv.de/StructureDefinition/KBV_PR_ERP_Bundle";
			ProfilVersion = Umgebung.Instanz.KbvErpVersion;
			ErezeptId = "";
			RezeptDaten = new Rezept();
			ErezeptId = "";
		}

		/// <summary>
		/// Lokale URL des Profils (Grupperungs-Information)
		/// </summary>
		public override string LokaleUrl {
			get {
				return "Bundle/" + ObjektId;
			}
		}

		/// <summary>
		/// PVS URL.
		/// </summary>
		public string PvsUrl {
			// Fixed base of every entry FullUrl; an Organization with ObjektId "abc" yields this
			// base followed by "/fhir/Organization/abc".
			get {
				return "http://prilaria.el.idp";
			}
		}
		
		/// <summary>
		/// e-Rezept Anforderungssnummer(2.5.3 Anforderungsnummern E-Rezept).
		/// </summary>
		public string ErezeptId {
			get; set;
		}

		/// <summary>
		/// Gibt die Rezeptdaten.
		/// </summary>
		public Rezept RezeptDaten {
			get; private set;
		}

		/// <summary>
		/// Setzt die einzelne Profile des Erzeptdatens in den Rezepten des Bundles zu.
		/// </summary>
		/// <param name="daten"></param>
		/// <param name="medikation"></param>
		/// <param name="rezeptId"></param>
		public void SetzenRezeptDaten(RezeptDaten daten, Medikation medikation, string rezeptId) {
			// The objects from daten are assigned, not duplicated, so the property sets below
			// change the caller's Verordnung, AllgemeineAngaben and Asv objects.
			ErezeptId = rezeptId;
			
			if(daten.PatientenInfo != null) {
				daten.PatientenInfo.BeguenstigtePerson = daten.Versicherter;//Für ein Rezept immer gleich setzen
			}

			RezeptDaten.StatusKennzeichen = daten.StatsusKennzeichen;
			// ErstellungsDatum here, and Meta.LastUpdated and Timestamp in WandelnInFhir, all take
			// Umgebung.Instanz.AktuelleZeit.
			RezeptDaten.ErstellungsDatum = Umgebung.Instanz.AktuelleZeit;
			RezeptDaten.IstSprechstundenBedarf = daten.IstSprechstundenBedarf;
			RezeptDaten.PatientDaten = daten.Versicherter;
			RezeptDaten.Praxis = daten.Praxis;
			RezeptDaten.Aussteller = daten.Aussteller;
			RezeptDaten.Verantwortlicher = daten.Verantwortlicher;
			// For Sprechstundenbedarf, a new SprechstundenBedarf takes the ObjektId of the
			// Rezept's existing VerordnungDaten and carries the medication and the issuer.
			// daten.VerordnungDaten is not used in this branch.
			if(RezeptDaten.IstSprechstundenBedarf) {
				RezeptDaten.PraxisBedarf = new SprechstundenBedarf();
				RezeptDaten.PraxisBedarf.ObjektId = RezeptDaten.VerordnungDaten.ObjektId;
				RezeptDaten.PraxisBedarf.MedikationDaten = medikation;
				RezeptDaten.PraxisBedarf.Aussteller = daten.Aussteller;
			} else {
				RezeptDaten.VerordnungDaten = daten.VerordnungDaten;
				RezeptDaten.VerordnungDaten.MedikationDaten = medikation;
				RezeptDaten.VerordnungDaten.PatientDaten = daten.Versicherter;
				RezeptDaten.VerordnungDaten.Aussteller = daten.Aussteller;
				RezeptDaten.VerordnungDaten.Versicherung = daten.PatientenInfo;
			}
			if(daten.PatientenInfo != null) {
				RezeptDaten.VersicherungVerhaeltnis = daten.PatientenInfo;
				RezeptDaten.VersicherungVerhaeltnis.BeguenstigtePerson = daten.Versicherter;
			}
			// ASV data is taken over only when AsvNummer is non-empty. Its doctor reference
			// prefers the Verantwortlicher and falls back to the Aussteller.
			if(daten.AsvDaten != null && !string.IsNullOrEmpty(daten.AsvDaten.AsvNummer)) {
				RezeptDaten.AsvDaten = daten.AsvDaten;
				if(daten.Verantwortlicher != null) {
					RezeptDaten.AsvDaten.ArztReferenz = daten.Verantwortlicher;
				} else {
					RezeptDaten.AsvDaten.ArztReferenz = daten.Aussteller;
				}
			}
		}

		/// <summary>
		/// Erstellt Fhir-Xml Daten
		/// </summary>
		/// <returns></returns>
		public string ErstellenFhirXml() {
			string fhirXmlRohdaten;
			try {
				FhirXmlSerializer serializer = new FhirXmlSerializer(new SerializerSettings { Pretty = true });
				Resource fhirRohdaten = WandelnInFhir();
				fhirXmlRohdaten = serializer.SerializeToString(fhirRohdaten);
			} catch(Exception ex) {
				throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-XML-Daten", ex);
			}
			return fhirXmlRohdaten;
		}

		/// <summary>
		/// Wandelt das Objekt in eine Fhir-Daten.
		/// </summary>
		/// <returns></returns>
		public override Resource WandelnInFhir() {
			Bundle bundle = new Bundle();
			try {
				bundle.Id = ObjektId;

				bundle.Meta = WandelnInMeta();
				bundle.Meta.LastUpdated = Umgebung.Instanz.AktuelleZeit;
				bundle.Identifier = new Identifier();
				
				// Before ProfilWechselZeit the older PrescriptionID naming system is used, and
				// from then on the GEM_ERP one. The value is the ErezeptId passed to
				// SetzenRezeptDaten.
				if(Umgebung.Instanz.AktuelleZeit< Umgebung.Instanz.ProfilWechselZeit) {
					bundle.Identifier.System = "https://gematik.de/fhir/NamingSystem/PrescriptionID";
				} else {
					bundle.Identifier.System = "https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId";
				}
				bundle.Identifier.Value = ErezeptId;
				bundle.Type = Bundle.BundleType.Document;
				bundle.Timestamp = Umgebung.Instanz.AktuelleZeit;

				foreach(Profil profil in GibEntryEintraege()) {
					Bundle.EntryComponent entry = new Bundle.EntryComponent();
					entry.FullUrl = PvsUrl + "/fhir/" + profil.LokaleUrl;
					entry.Resource = profil.WandelnInFhir();
					bundle.Entry.Add(entry);
				}

			} catch(ErezeptException ex1) {
				// An ErezeptException thrown by a contained profile passes through unwrapped, so
				// its own message is kept; any other exception is wrapped below.
				throw ex1;
			} catch(Exception ex) {
				throw new ErezeptException("Ausnahme bei der Erstellung der FHIR-Rezeptbundle-Daten", ex);
			}
			return bundle;
		}

		/// <summary>
		/// Holt die Profile im Bundle.
		/// </summary>
		/// <returns></returns>
		private List<Profil> GibEntryEintraege() {
			// Keyed by ObjektId so that a profile reached several times is entered once. For
			// example, SetzenRezeptDaten places the patient as PatientDaten, as
			// VerordnungDaten.PatientDaten and as BeguenstigtePerson.
			Dictionary<string, Profil> eintraege = new Dictionary<string, Profil>();
			this.EintragenProfil(RezeptDaten, eintraege);
			if(RezeptDaten.PatientDaten != null) {
				this.EintragenProfil(RezeptDaten.PatientDaten,eintraege);
			}
			this.EintragenProfil(RezeptDaten.Aussteller, eintraege);
			if(RezeptDaten.Verantwortlicher != null) {
				this.EintragenProfil(RezeptDaten.Verantwortlicher, eintraege);
			}
			this.EintragenProfil(RezeptDaten.Praxis, eintraege);
			// Each branch dereferences PraxisBedarf or VerordnungDaten directly, so
			// SetzenRezeptDaten must have filled the matching one.
			if(RezeptDaten.IstSprechstundenBedarf) {
				this.EintragenProfil(RezeptDaten.PraxisBedarf, eintraege);
				this.EintragenProfil(RezeptDaten.PraxisBedarf.MedikationDaten, eintraege);
				this.EintragenProfil(RezeptDaten.PraxisBedarf.Aussteller, eintraege);
			} else {
				this.EintragenProfil(RezeptDaten.VerordnungDaten, eintraege);
				this.EintragenProfil(RezeptDaten.VerordnungDaten.MedikationDaten, eintraege);
				this.EintragenProfil(RezeptDaten.VerordnungDaten.PatientDaten, eintraege);
				this.EintragenProfil(RezeptDaten.VerordnungDaten.Aussteller, eintraege);
				this.EintragenProfil(RezeptDaten.VerordnungDaten.Versicherung, eintraege);
			}
			if(RezeptDaten.VersicherungVerhaeltnis != null) {
				this.EintragenProfil(RezeptDaten.VersicherungVerhaeltnis, eintraege);
				this.EintragenProfil(RezeptDaten.VersicherungVerhaeltnis.BeguenstigtePerson, eintraege);
			}
			// AsvDaten itself is dereferenced here, so RezeptDaten.AsvDaten must not be null, even
			// when no ASV data was given.
			if(!string.IsNullOrEmpty(RezeptDaten.AsvDaten.AsvNummer)) {
				this.EintragenProfil(RezeptDaten.AsvDaten, eintraege);
				this.EintragenProfil(RezeptDaten.AsvDaten.ArztReferenz, eintraege);
			}
			return eintraege.Values.ToList();
		}

		private void EintragenProfil(Profil profil, Dictionary<string, Profil> eintraege) {
			// Null profiles are skipped, and when two profiles share an ObjektId the first one
			// entered wins.
			if(profil != null && !eintraege.ContainsKey(profil.ObjektId)) {
				eintraege.Add(profil.ObjektId, profil);
			}
		}
	}
}
