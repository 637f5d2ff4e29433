/*
 * Implements IXArchivePvsSchnittstelle with members that finish at once and do no work. Status
 * queries report ServiceUnavailable with a null payload, HasApiKeyAsync reports false, the
 * settings loads yield null, and the action methods return an already completed Task<bool> of
 * false as a plain Task. Callers therefore never wait and never see an exception from this class.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Enums;
using x.archiv.Contract.Interfaces.Extern;

namespace x.archiv.Body
{
    public class InactiveSchnittstelle : IXArchivePvsSchnittstelle, IDisposable
    {
        public Task<HttpStatusCode> PingAsync()
        {
            return Task.FromResult(HttpStatusCode.ServiceUnavailable);
        }

        /// <summary>
        /// Address, port and token are ignored; the answer matches the parameterless overload.
        /// </summary>
        public Task<HttpStatusCode> PingAsync(string ipAddress, int port, CancellationToken cancelToken)
        {
            return PingAsync();
        }

        public Task<bool> HasApiKeyAsync()
        {
            return Task.FromResult(false);
        }

        public Task<(HttpStatusCode status, string echoString)> EchoAsync(string echoString)
        {
            // The explicit type argument lets the tuple literal holding null convert to the named
            // tuple result type.
            return Task.FromResult<(HttpStatusCode status, string echoString)>((HttpStatusCode.ServiceUnavailable,
                null));
        }

        public Task PerformMediDokFeatureAsync(XarchivContext ctx, string patientId, MediDokFeature feature)
        {
            // A finished Task<bool> satisfies the plain Task return type; the false value is not
            // visible to callers awaiting it.
            return Task.FromResult(false);
        }

        public Task OpenDocument(XarchivContext ctx, string patientId, string documentReference)
        {
            return Task.FromResult(false);
        }

        /// <summary>
        /// Nothing is held, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
            // do nothing
        }

        public Task<(HttpStatusCode status, IList<MediDokExaminationInformationDto> result)>
            GetExaminationInformationAsync(string patientId, MediDokExaminationQueryDto dto)
        {
            return Task.FromResult<(HttpStatusCode status, IList<MediDokExaminationInformationDto> result)>((
                HttpStatusCode.ServiceUnavailable, null));
        }

        public Task SaveKarteiSettingsAsync(KarteikarteDto settings)
        {
            return Task.FromResult(false);
        }

        public Task SaveOthersSettingsAsync(OthersDto settings)
        {
            return Task.FromResult(false);
        }

        public Task<KarteikarteDto> LoadKarteiSettingsAsync()
        {
            // The cast gives the null a type so Task.FromResult yields Task<KarteikarteDto>.
            return Task.FromResult((KarteikarteDto)null);
        }

        public Task<OthersDto> LoadOthersSettingsAsync()
        {
            return Task.FromResult((OthersDto)null);
        }

        /// <summary>
        /// Callers must handle a null category list alongside the ServiceUnavailable status.
        /// </summary>
        public Task<(HttpStatusCode status, IEnumerable<string> categoryList)> GetCategoryListAsync()
        {
            return Task.FromResult<(HttpStatusCode status, IEnumerable<string> categoryList)>((
                HttpStatusCode.ServiceUnavailable, null));
        }

        public Task ActivatePluginAsync()
        {
            return Task.FromResult(false);
        }
    }
}
