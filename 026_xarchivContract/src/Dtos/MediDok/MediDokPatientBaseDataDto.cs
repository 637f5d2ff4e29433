/*
 * Holds the basic patient fields that derived patient types share; = null! only silences nullable
 * warnings, so each field starts as null.
 */
namespace x.archiv.Contract.Dtos.MediDok
{
    public class MediDokPatientBaseDataDto
    {
        public string id { get; set; } = null!;
        public string name { get; set; } = null!;
        public string givenName { get; set; } = null!;
        public string dateOfBirth { get; set; } = null!;
        public string gender { get; set; } = null!;
    }
}
