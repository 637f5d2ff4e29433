/*
 * Declares the calls for pairing, JWT token creation, user, practitioner and patient lookups,
 * document references, examinations and session context. Every call returns an HTTP status
 * together with a nullable payload, a count or a success flag, and the status shows whether the
 * payload can be used.
 */
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.xArchiv;
using x.archiv.Contract.Enums;

namespace x.archiv.Contract.Interfaces
{
    public interface IXArchiveMediDokSchnittstelle
    {
        /// <summary>
        /// Turns a PairingInfoDto into a PairingResultDto holding a client id and secret; it is the
        /// only call here that takes a cancellation token.
        /// </summary>
        Task<(HttpStatusCode status, PairingResultDto? dto)>
            ExchangePairingInfoAsync(PairingInfoDto dto, CancellationToken ct = default);

        /// <summary>
        /// The explicit public modifier changes nothing, since interface members are public by
        /// default.
        /// </summary>
        public Task<(HttpStatusCode status, TokenResultDto? dto)> CreateJwtTokenAsync(TokenParametersDto dto);
        Task<(HttpStatusCode status, IEnumerable<UserDto>? dto)> GetUsersAsync();
        Task<(HttpStatusCode status, UserDto? dto)> GetUserAsync(string id);

        Task<(HttpStatusCode status, IEnumerable<PractitionerDto>? dto)> GetPractitionersAsync();
        Task<(HttpStatusCode status, PractitionerDto? dto)> GetPractitionerAsync(string id);

        /// <summary>
        /// Takes the same paging, sort and context arguments as IPvsAccess.GetPatientsAsync.
        /// </summary>
        Task<(HttpStatusCode status, IEnumerable<PatientDto>? dto)> GetPatientsAsync(string search, int limit, int offset, SortDirection sort, XarchivContext context);
        Task<(HttpStatusCode status, int count)> GetPatientCountAsync(string search, XarchivContext context);
        Task<(HttpStatusCode status, PatientDto? dto)> GetPatientAsync(string patientId, XarchivContext context);

        /// <summary>
        /// Matches the IPvsAccess call but without the examination information argument.
        /// </summary>
        Task<(HttpStatusCode status, bool isGood)> PostDocumentReferenceAsync(string patientId, string referenceId, XarchivContext context, DocumentDto document);
        Task<(HttpStatusCode status, bool isGood)> PutDocumentReferenceAsync(string patientId, string referenceId, XarchivContext context, DocumentDto document);
        Task<(HttpStatusCode status, bool isGood)> DeleteDocumentReferenceAsync(string patientId, string referenceId, XarchivContext context);

        Task<(HttpStatusCode status, bool isGood)> PostExamination(string patientId, XarchivContext context, ExaminationDto examinationDto);

        /// <summary>
        /// Has the same signature as IEventGateway.GetSessionContext, with the payload named
        /// contexte.
        /// </summary>
        Task<(HttpStatusCode status, IEnumerable<ClientInstancesDto>? contexte)> GetSessionContext(string instanceId);
    }
}
