using Hl7.Fhir.Model;
using System;


namespace Prilaria.Eau.Models
{
    public enum DiagnoseSicherheit
    {
        U, //Unbekannt
        G, // Gesichert
        Z, //	Zuweisung
        V  //Verdacht bzw. Verdachtsdiagnose

    }

    /// <summary>
    /// Shared base holding the profile URL, its version and the resource id.
    /// </summary>
    public abstract class ProfilBase
    {
        public string Profil { get; set; }
        public Version Version { get; set; }

        public string ProfilString
        {
            get
            {
                // Joins profile and version with "|", e.g. "...KBV_PR_FOR_Patient|1.1.0"; a null
                // Version leaves nothing after the bar.
                string result = string.Format("{0}|{1}", Profil, Version);
                return result;
            }
        }


        public Guid Id { get; set; }

        /// <summary>
        /// Baut die FHIR-Ressource des Profils; Klassen ohne eigene Überschreibung liefern null.
        /// </summary>
        public virtual Resource ToFhir() => null;

    }
}
