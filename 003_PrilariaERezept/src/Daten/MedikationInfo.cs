using Prilaria.ERezept.Ausnahmen;
using Prilaria.ERezept.Bo;
using System;

namespace Prilaria.ERezept.Daten
{
    /// <summary>
    /// Zum speichern eines Medikament Datensatzes
    /// </summary>
    class MedikationInfo
    {
        /// <summary>
        /// Every string starts empty rather than null, so Status can test them without null checks.
        /// Aussteller and Patient start as empty objects, so Aussteller.Lanr can be read at once.
        /// </summary>
        public MedikationInfo()
        {
            this.Id = "";
            this.Beschreibung = "";
            this.IstMehrfachVerordnung = false;
            this.AktuelleMehrfachverordnung = 0;
            this.MaximaleMehrfachverordnung = 0;
            // Null means no start date for the repeat prescription.
            this.StartMehrfachverordnung = new Nullable<DateTime>();
            this.FehlerMehrfachverordnung = "";
            this.Aussteller = new Arzt();
            this.Patient = new Patient();
            this.Darreichung = "";
            this.RezeptTyp = VersichertenArtTyp.NichtGesetzt;
        }

        // Id des Rezepts
        public string Id { get; set; }

        // Beschreibug der Medikation
        public string Beschreibung { get; set; }

        /// <summary>
        /// Gibt an, ob es sich um eine Mehrfachverordnung handelt
        /// </summary>
        public bool IstMehrfachVerordnung { get; set; }

        /// <summary>
        /// Wird eine Mehrfachverordnung angegeben, wird zusätzlich die aktuelle Mehrfachverordnung hier angegeben.
        /// Es handelt sich um die Dateiversion der Verordnung.
        /// </summary>
        public decimal AktuelleMehrfachverordnung { get; set; }

        /// <summary>
        /// Gibt die maximale Mehrfachverordnung an
        /// </summary>
        public decimal MaximaleMehrfachverordnung { get; set; }

        /// <summary>
        /// Startdatum der Mehrfachverordnung, sofern gesetzt.
        /// </summary>
        public DateTime? StartMehrfachverordnung { get; set; }

        /// <summary>
        /// Fehler beim setzen einer Mehrfachverordnung
        /// </summary>
        public string FehlerMehrfachverordnung { get; set; }

        /// <summary>
        /// Aussteller des Rezepts
        /// </summary>
        public Arzt Aussteller { get; set; }
        /// <summary>
        /// Patient 
        /// </summary>
        public Patient Patient { get; set; }

        /// <summary>
        /// Darreichungsform der Verordnung
        /// </summary>
        public string Darreichung { get; set; }

        /// <summary>
        /// Der Typ der Verordnung
        /// </summary>
        public VersichertenArtTyp RezeptTyp { get; set; }



        /// <summary>
        /// The checks run in a fixed order and the first one that fails decides the result. A
        /// record with neither Id nor Beschreibung reports KeineId. Ok is returned only when all
        /// four checks pass.
        /// </summary>
        public MedikationInfoStatusTyp Status
        {
            get
            {
                if (String.IsNullOrEmpty(this.Id))
                {
                    return MedikationInfoStatusTyp.KeineId;
                }
                if (String.IsNullOrEmpty(this.Beschreibung))
                {
                    return MedikationInfoStatusTyp.KeineBeschreibung;
                }
                if (String.IsNullOrEmpty(this.Aussteller.Lanr))
                {
                    return MedikationInfoStatusTyp.KeineLanr;
                }
                // Only an empty string counts as no error. A null value is not equal to "", so it
                // also yields FehlerMvo.
                if (this.FehlerMehrfachverordnung != "")
                {
                    return MedikationInfoStatusTyp.FehlerMvo;
                }
                return MedikationInfoStatusTyp.Ok;
            }
        }
    }
}
