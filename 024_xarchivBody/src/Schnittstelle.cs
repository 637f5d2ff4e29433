/*
 * Implements the archive interface by forwarding each call to a RestAdapter while a
 * SignalRConnection lives alongside it for the object's lifetime. The constructor initializes
 * RestAdapter statically with the shared data path before creating the instance, and gives the
 * SignalR connection a callback that builds client-instance records from the caller's context
 * delegate on demand. Patient ids, document references, query objects and settings are checked
 * here before forwarding; the remaining members pass straight through. Dispose releases only the
 * SignalR connection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using x.archiv.Communication;
using x.archiv.Communication.RestConnection;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Enums;
using x.archiv.Contract.Interfaces.Extern;
using ClientInstancesDto = x.archiv.Contract.Dtos.xArchiv.ClientInstancesDto;

namespace x.archiv.Body
{
    public class Schnittstelle : IXArchivePvsSchnittstelle, IDisposable
    {
        private readonly RestAdapter _restAdapter;
        private readonly SignalRConnection _signalRConnection;
        /// <summary>
        /// Set only in the constructor and handed out unchanged by GetSharedDataPath.
        /// </summary>
        private string _sharedDataPath;

        public Schnittstelle(string sharedDataPath, Func<CurrentContextDto> getCurrentContext)
        {
            _sharedDataPath = sharedDataPath;
            // The static Init with the shared path runs before the adapter instance is created;
            // the constructor keeps that order.
            RestAdapter.Init(sharedDataPath);
            _restAdapter = new RestAdapter();

            var provider = new CurrentContextProvider(getCurrentContext);
            // The lambda defers the call, so each time the connection asks it gets records built
            // from the context at that moment rather than at construction.
            _signalRConnection = new SignalRConnection(sharedDataPath,
                () => provider.GetCurrentClientInstanceContexts());
        }

        public string GetSharedDataPath()
        {
            return _sharedDataPath;
        }

        public async Task ActivatePluginAsync()
        {
            await _restAdapter.ActivatePluginAsync();
        }

        public Task<HttpStatusCode> PingAsync()
        {
            return _restAdapter.PingAsync();
        }

        public Task<HttpStatusCode> PingAsync(string ipAdresse, int port, CancellationToken cancellationToken)
        {
            return _restAdapter.PingAsync(ipAdresse, port, cancellationToken);
        }

        public Task<(HttpStatusCode status, string echoString)> EchoAsync(string echoString)
        {
            return _restAdapter.EchoAsync(echoString);
        }

        public Task PerformMediDokFeatureAsync(XarchivContext ctx, string patientId, MediDokFeature feature)
        {
            // An empty id is rejected with ArgumentNullException as well, not ArgumentException;
            // because this method is not async, the exception is thrown at the call rather than
            // inside the returned task.
            if (string.IsNullOrEmpty(patientId)) throw new ArgumentNullException(nameof(patientId));


            return _restAdapter.PerformMediDokFeatureAsync(ctx, patientId, feature);
        }

        public Task OpenDocument(XarchivContext ctx, string patientId, string documentReference)
        {
            if (string.IsNullOrEmpty(patientId)) throw new ArgumentNullException(nameof(patientId));
            // Both the patient id and the document reference must be non-empty before the adapter
            // is called.
            if (string.IsNullOrEmpty(documentReference)) throw new ArgumentNullException(nameof(documentReference));

            return _restAdapter.OpenDocument(ctx, patientId, documentReference);
        }


        public Task<(HttpStatusCode status, IList<MediDokExaminationInformationDto> result)>
            GetExaminationInformationAsync(string patientId, MediDokExaminationQueryDto dto)
        {
            if (string.IsNullOrEmpty(patientId)) throw new ArgumentNullException(nameof(patientId));
            // A null query object is rejected here, and an empty patient id is checked first.
            if (dto == null) throw new ArgumentNullException(nameof(dto));

            return _restAdapter.GetExaminationInformationAsync(patientId, dto);
        }

        /// <summary>
        /// Because the method is async, a null settings object surfaces as a faulted task when
        /// awaited, not as an exception at the call, unlike the non-async checks above.
        /// </summary>
        public async Task SaveKarteiSettingsAsync(KarteikarteDto settings)
        {
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            await _restAdapter.SaveKarteiSettingsAsync(settings);
        }

        public async Task SaveOthersSettingsAsync(OthersDto settings)
        {
            // Same rule as the Kartei save: the null check faults the returned task rather than
            // throwing at the call.
            if (settings == null) throw new ArgumentNullException(nameof(settings));
            await _restAdapter.SaveOthersSettingsAsync(settings);
        }

        public Task<KarteikarteDto> LoadKarteiSettingsAsync()
        {
            return _restAdapter.LoadKarteiSettingsAsync();
        }

        public Task<OthersDto> LoadOthersSettingsAsync()
        {
            return _restAdapter.LoadOthersSettingsAsync();
        }

        public Task<(HttpStatusCode status, IEnumerable<string> categoryList)> GetCategoryListAsync()
        {
            return _restAdapter.GetCategoryListAsync();
        }

        public Task<bool> HasApiKeyAsync()
        {
            return _restAdapter.HasApiKeyAsync();
        }

        public void Dispose()
        {
            Trace.WriteLine("Disposing Schnittstelle");
            // Only the SignalR connection is disposed here; the RestAdapter is left as it is.
            _signalRConnection?.Dispose();
        }
    }
}
