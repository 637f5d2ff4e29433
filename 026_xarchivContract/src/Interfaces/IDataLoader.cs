/*
 * Declares loading of the current XarchivContext, user, practitioner and patient, and of patient
 * action parameters for an examination; only GetContext is synchronous.
 */
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.xArchiv;

namespace x.archiv.Contract.Interfaces
{
    public interface IDataLoader
    {
        XarchivContext GetContext();
        Task<UserDto> GetUserAsync();
        Task<PractitionerDto> GetPractitionerAsync();
        Task<MediDokPatientDto> GetPatientAsync(string patientId);
        Task<MediDokPatientActionParametersDto> GetPatientActionParameters(string patientId, string examinationId);
    }
}
