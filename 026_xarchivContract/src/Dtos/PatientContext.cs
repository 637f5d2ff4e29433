/*
 * Holds a patient's name, first name, gender, birth date and external id as plain strings.
 */
namespace x.archiv.Contract.Dtos
{
    public class PatientContext
    {
        public string Name { get; set; }
        public string Vorname { get; set; }
        public string Geschlecht { get; set; }
        public string Geburtsdatum { get; set; }
        public string ExterneId { get; set; }
    }
}
