using System;
using System.Linq;
using Hl7.Fhir.Model;

namespace Prilaria.ERezept.Bo
{
    /// <summary>
    /// Tasks (im FHIR-Kontext) sind zustandgebundene Aufträge und ermöglichen die Abgabe auf Folgeservern zu verwalten.
    /// </summary>
    internal class TaskDaten
    {
        /// <summary>
        /// Erstellet die Instanz mit initialen extra Werte
        /// </summary>
        public TaskDaten()
        {
            TaskId = "";
            AccessCode = "";
            MedikationId = "";
            // Erstellt is set at construction, not when task data arrive.
            Erstellt = Umgebung.Instanz.AktuelleZeit;
        }

        /// <summary>
        /// Task id, wenn Task Id vorhanden ist danach darf die Creation requests nicht verwendet werden
        /// </summary>
        public string TaskId { get; set; }

        /// <summary>
        /// Accesscode
        /// </summary>
        public string AccessCode { get; set; }

        /// <summary>
        /// Zeigt auf die ID der Medikationsressource mit den verordneten Anwendungen
        /// </summary>
        public string MedikationId { get; set; }

        /// <summary>
        /// Die Standardzeit und Datum (Zu Standardzeit (UTC)
        /// wann die Task erstellt wurde, bzw. bei mehreren Creation Request erstellt werden kann.
        /// </summary>
        public DateTime? Erstellt { get; set; }

        /// <summary>
        /// Daten auf Basis der Task-Daten setzen
        /// </summary>
        /// <param name="taskXml"></param>
        /// <param name="medikationId"></param>
        /// <returns></returns>
        public string SetzenTaskDaten(string taskXml, string medikationId)
        {
            string codeSystemRezeptId;
            string codeSystemZugriffcode;

            // The identifier systems to look for depend on whether the current time is before the
            // profile change time; identifiers in the other system are not found.
            if (Umgebung.Instanz.AktuelleZeit < Umgebung.Instanz.ProfilWechselZeit)
            {
                codeSystemRezeptId = "https://gematik.de/fhir/NamingSystem/PrescriptionID";
                codeSystemZugriffcode = "https://gematik.de/fhir/NamingSystem/AccessCode";
            }
            else
            {
                codeSystemRezeptId = "https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_PrescriptionId";
                codeSystemZugriffcode = "https://gematik.de/fhir/erp/NamingSystem/GEM_ERP_NS_AccessCode";
            }

            string rezeptId = "";
            // Invalid XML makes the parser throw; this method does not catch it.
            Task fObjekt = (Task)new Hl7.Fhir.Serialization.FhirXmlParser().Parse<Task>(taskXml);
            // A task without id leaves TaskId empty, which enables the fallback to the
            // prescription id below.
            TaskId = fObjekt.Id ?? "";

            // Only the first identifier per system is used; if none matches, the prescription id
            // stays empty and the access code keeps its previous value.
            var rezeptnummerIdentifizierer = fObjekt.Identifier.FirstOrDefault(i => i.System == codeSystemRezeptId);
            if (rezeptnummerIdentifizierer != null)
            {
                rezeptId = rezeptnummerIdentifizierer.Value;
            }

            var zugriffcodeIdentifizierer = fObjekt.Identifier.FirstOrDefault(i => i.System == codeSystemZugriffcode);
            if (zugriffcodeIdentifizierer != null)
            {
                AccessCode = zugriffcodeIdentifizierer.Value;
            }
            
            MedikationId = medikationId;

            // Without its own id, the task is identified by the prescription id when one was
            // found.
            if (TaskId == "" && rezeptId != "")
            {
                TaskId = rezeptId;
            }

            // Returns an empty string when the task has no matching prescription id.
            return rezeptId;
        }
    }
}
