using System;

namespace Prilaria.ERezept.Bo {
	/// <summary>
	/// Stellt eine einfache Möglichkeit zur Verfügung, alle Rezeptbezogene Daten zu belegen
	/// </summary>
	internal class RezeptDaten {
		/// <summary>
		/// Aussteller des Rezepts
		/// </summary>
		public Arzt Aussteller {
			get; set;
		}

		/// <summary>
		/// Verantwortlicher des Rezepts
		/// </summary>
		public Arzt Verantwortlicher {
			get; set;
		}

		/// <summary>
		/// Praxis, zu der der Arzt gehört.
		/// </summary>
		public Organisation Praxis {
			get; set;
		}

		/// <summary>
		/// Der Patient/Versicherte
		/// </summary>
		public Patient Versicherter {
			get; set;
		}

		/// <summary>
		/// Dier Patienten Info
		/// </summary>
		public AllgemeineAngaben PatientenInfo {
			// When set, this coverage also gets Versicherter as its beneficiary during
			// SetzenRezeptDaten.
			get; set;
		}

		/// <summary>
		/// Verordnung
		/// </summary>
		public Verordnung VerordnungDaten {
			get; set;
		}

		/// <summary>
		/// Sprechstundenbedarf.
		/// </summary>
		public SprechstundenBedarf PraxisBedarf {
			// Only used when IstSprechstundenBedarf is true; otherwise VerordnungDaten is used.
			get; set;
		}

		/// <summary>
		/// Daten für Versicherter mit spezieller ambulanter ärztlicher Versorgung(§116b SGB V).
		/// </summary>
		public Asv AsvDaten {
			// Only taken over into the bundle when an ASV number is present.
			get; set;
		}

		/// <summary>
		/// StatusKennzeichen
		/// </summary>
		public StatsusKennzeichenTyp StatsusKennzeichen {
			get; set;
		}

		/// <summary>
		/// Sprechstundenbedarf?
		/// </summary>
		public Boolean IstSprechstundenBedarf {
			get; set;
		}

		/// <summary>
		/// Ist ein Impfstoffrezept?
		/// </summary>
		public Boolean IstImpfstoff {
			get; set;
		}

		/// <summary>
		/// Ist ein Freitextrezept?
		/// </summary>
		public Boolean IstTextRezept {
			get; set;
		}
	}
}
