using Hl7.Fhir.Model;
using System;

namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Das Ressourcenprofil, welche den kleinsten abgestecktenen Teil der wo die Persistierung greift bildet.
    /// <para>Value Object! Besitzt keine Identität</para>
    /// </summary>
    abstract internal class Profil
    {
        /// <summary>
        /// Instanziiert die Klasse
        /// </summary>
        public Profil()
        {
            // ProfilVersion starts null, so WandelnInMeta fails until a subclass assigns it; every
            // shown subclass does so in its constructor.
            ProfilVersion = null;
            ProfilUrl = "";
            // Each instance gets a fresh GUID, which is also the id part of LokaleUrl; references
            // between resources only resolve while these ids are kept.
            ObjektId = Guid.NewGuid().ToString();
        }

        /// <summary>
        /// Die Version des Profils
        /// </summary>
        public Version ProfilVersion { get; set; }

        /// <summary>
        /// Url  des Profils
        /// </summary>
        public string ProfilUrl { get; set; }

        /// <summary>
        /// ID des Ressourcenobjektes
        /// </summary>
        public virtual string ObjektId { get; set; }

        /// <summary>
        /// Lokale Url der entsprechenden Ressource im aktuellen Document
        /// </summary>
        public abstract string LokaleUrl { get; }

        /// <summary>
        /// Wandeln In Meta
        /// </summary>
        /// <returns></returns>
        public Meta WandelnInMeta()
        {
            // The profile entry has the form url|version, e.g. a version of 1.1.0 yields
            // ".../KBV_PR_ERP_Composition|1.1.0".
            return new Meta
            {
                Profile = new string[1] { ProfilUrl + "|" + ProfilVersion.ToString() }
            };
        }

        /// <summary>
        /// Die Vertretung für die KBV Resource-Profile wo die Hauptklasse für die Persistierung der Daten ist.
        /// </summary>
        public abstract Resource WandelnInFhir();
    }
}
