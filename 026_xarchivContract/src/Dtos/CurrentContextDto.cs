/*
 * Groups the current user, practitioner and patient identifiers, all held as strings.
 */
namespace x.archiv.Contract.Dtos
{
    public class CurrentContextDto
    {
        public string UserId { get; set; }
        public string PractitionerId { get; set; }
        public string PatientId { get; set; }
    }
}
