/*
 * Declares a disposable data-access contract whose query calls return an HTTP status paired with a
 * nullable payload, a count or a success flag. It covers users, practitioners, categories, paged
 * patient search with a separate count, and document references and examinations scoped by an
 * XarchivContext, plus storage of Kartei and other settings.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Dtos.xArchiv;
using x.archiv.Contract.Enums;

namespace x.archiv.Contract.Interfaces.Extern
{
    public interface IPvsAccess : IDisposable
    {
        Task<(HttpStatusCode status, IEnumerable<UserDto>? dto)> GetUsersAsync();
        Task<(HttpStatusCode status, UserDto? dto)> GetUserAsync(string id);
        /// <summary>
        /// Returns only a status code and no payload.
        /// </summary>
        Task<HttpStatusCode> VerifyUser(string username, string password);
        Task<(HttpStatusCode status, IEnumerable<string>? dto)> GetCategoryListAsync();
        Task<(HttpStatusCode status, IEnumerable<PractitionerDto>? dto)> GetPractitionersAsync();
        Task<(HttpStatusCode status, PractitionerDto? dto)> GetPractitionerAsync(string id);

        /// <summary>
        /// Pages by limit and offset and sorts by a SortDirection field; GetPatientCountAsync takes
        /// the same search and context, e.g. a count of 45 at limit 20 spans offsets 0, 20 and 40.
        /// </summary>
        Task<(HttpStatusCode status, IEnumerable<PatientDto>? dto)> GetPatientsAsync(string search, int limit, int offset, SortDirection sort, XarchivContext context);
        Task<(HttpStatusCode status, int count)> GetPatientCountAsync(string search, XarchivContext context);
        Task<(HttpStatusCode status, PatientDto? dto)> GetPatientAsync(string patientId, XarchivContext context);        

        /// <summary>
        /// Unlike the IXArchiveMediDokSchnittstelle calls of the same name, these also take a
        /// MediDokExaminationInformationDto along with the DocumentDto.
        /// </summary>
        Task<(HttpStatusCode status, bool isGood)> PostDocumentReferenceAsync(string patientId, string referenceId, XarchivContext context, DocumentDto document, MediDokExaminationInformationDto examination);
        Task<(HttpStatusCode status, bool isGood)> PutDocumentReferenceAsync(string patientId, string referenceId, XarchivContext context, DocumentDto document, MediDokExaminationInformationDto examination);
        Task<(HttpStatusCode status, bool isGood)> DeleteDocumentReferenceAsync(string patientId, string referenceId, XarchivContext context);

        Task<(HttpStatusCode status, bool isGood)> PostExamination(string patientId, XarchivContext context, ExaminationDto examinationDto);

        /// <summary>
        /// The settings calls carry no status: saves return a plain Task and loads return the DTOs
        /// directly.
        /// </summary>
        Task SaveKarteiSettingsAsync(KarteikarteDto settings);
        
        Task SaveOthersSettingsAsync(OthersDto settings);
        
        Task<KarteikarteDto> LoadKarteiSettingsAsync();

        Task<OthersDto> LoadOthersSettingsAsync();

        Task<string?> GetPvsNameForApiKeyHeader();
    }
}
