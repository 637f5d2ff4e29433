/*
 * Bundles an examination id with base patient data for a patient action.
 */
namespace x.archiv.Contract.Dtos.MediDok
{
    public class MediDokPatientActionParametersDto
    {
        public string examinationId { get; set; } = null!;
        public MediDokPatientBaseDataDto PatientDto { get; set; } = null!;
    }
}
