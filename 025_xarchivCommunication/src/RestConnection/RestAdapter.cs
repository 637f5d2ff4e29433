/*
 * Client for the archive's REST endpoints, each called through the shared HttpClient with a URL
 * relative to its base address. The static Init stores the shared data path and builds that
 * client, so it must run before any instance method. ActivatePluginAsync later reads the
 * configuration again from the stored path. Several calls trace a failure and rethrow it, while
 * HasApiKeyAsync turns any failure into false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Enums;
using x.archiv.Utilities.Extensions;
using x.archiv.Utilities.Http;
using ServiceProvider.Management.Connectivity;

namespace x.archiv.Communication.RestConnection
{
    public class RestAdapter
    {
        public static void Init(string sharedDataPath)
        {
            _sharedDataPath = sharedDataPath;
            HttpClientInstance.Init(sharedDataPath);
        }
        public Task<HttpStatusCode> PingAsync()
        {
            // An empty address with port 0 is what makes ResponseForPing choose the pingmedidok
            // route instead of the address-specific one.
            return this.ResponseForPing(string.Empty, 0, CancellationToken.None);
        }

        public Task<HttpStatusCode> PingAsync(string ipAddress, int port, CancellationToken cancellationToken)
        {
            return this.ResponseForPing(ipAddress, port, cancellationToken);
        }

        public async Task<bool> HasApiKeyAsync()
        {
            try
            {
                using (var response = await HttpClientInstance.HttpClient.GetAsync("apikey"))
                {
                    var str = await response.EnsureSuccess().Content.ReadAsStringAsync();
                    // The body must be a boolean's text, matched without regard to case. Any other
                    // text makes bool.Parse throw, and the catch below turns that into false, as
                    // it does for a non-success status.
                    return bool.Parse(str);
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                return false;
            }
        }

        public async Task<(HttpStatusCode StatusCode, string Echo)> EchoAsync(string text)
        {
            Trace.WriteLine("EchoAsync");
            try
            {
                using (var response = await HttpClientInstance.HttpClient.GetAsync("echo/" + text))
                {
                    return await response.EnsureSuccess().ToValueTupleAsync<string>();
                }
            }
            catch (HttpRequestException e)
            {
                Trace.WriteLine(e);
                throw;
            }
        }

        private async Task<HttpStatusCode> ResponseForPing(string ipAddress, int port, CancellationToken cancellationToken)
        {
            Trace.WriteLine($"RestAdapter ResponseForPing IpAdresse: {ipAddress} Port: {port}");

            try
            {
                // Both conditions must hold for pingmedidok. For example, ipAddress "a" with port
                // 5 gives "ping/a&5", and so does an empty address with port 5, which gives
                // "ping/&5".
                var url = string.IsNullOrEmpty(ipAddress) && port==0 ? "pingmedidok" : $"ping/{ipAddress}&{port}";

                using (var response = await HttpClientInstance.HttpClient.GetAsync(url, cancellationToken))
                {
                   // Any status code, error codes included, is returned as a value. Only a failed
                   // send or a cancellation ends up in the catch.
                   return response.StatusCode;
                }
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                throw;
            }
        }
        
        public async Task PerformMediDokFeatureAsync(XarchivContext ctx, string patientId, MediDokFeature feature)
        {
            try
            {
                // The feature is sent as its integer value in the path. The body is empty text
                // passed through AddXarchivContext together with the context.
                using (var response = await HttpClientInstance.HttpClient.PostAsync($"PerformMediDokFeature/{patientId}/{(int)feature}/", new StringContent(string.Empty).AddXarchivContext(ctx)))
                    response.EnsureSuccess();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                throw;
            }
        }
        public async Task OpenDocument(XarchivContext ctx, string patientId, string referenceId)
        {
            try
            {
                using (var response = await HttpClientInstance.HttpClient.PostAsync(requestUri: ("OpenDocument/" + patientId + "/" + referenceId + "/"), content: new StringContent(string.Empty).AddXarchivContext(ctx)))
                    response.EnsureSuccess();
            }
            catch (Exception e)
            {
                Trace.WriteLine(e);
                throw;
            }
        }

        public async Task<(HttpStatusCode StatusCode, IList<MediDokExaminationInformationDto> Value)> GetExaminationInformationAsync(string patientId, MediDokExaminationQueryDto dto)
        {
            // The query dto travels as the query string after the patient id.
            var message = new HttpMessage($"GetExaminationInformation/{patientId}?offset={dto.offset}&limit={dto.limit}&sortField={WebUtility.UrlEncode(dto.sortField)}&sortOrder={dto.sortOrder}", HttpClientInstance.HttpClient);

            // Unlike the settings loaders, this hands the status code back to the caller alongside
            // the list without checking it.
            return await message.Get<IList<MediDokExaminationInformationDto>>();
        }

        public async Task ActivatePluginAsync()
        {
            ConfigurationReader.TryRead(_sharedDataPath, out var ci);
            // Activation goes through its own ConnectionAdapter, set up from the configuration at
            // the path stored by Init, rather than through the shared HttpClient.
            var connectionAdapter = new ConnectionAdapter();
            connectionAdapter.InitHttpConnection(ci);
            await connectionAdapter.ActivatePluginAsync("XArchiv");
        }

        public async Task SaveKarteiSettingsAsync(KarteikarteDto settings)
        {
            var message = new HttpMessage("KarteiSettings", HttpClientInstance.HttpClient);

            var result = await message.SendAsync(HttpMethod.Put, settings);

            // A non-success status ends the save with an exception instead of returning normally.
            result.EnsureSuccessStatusCode();
        }

        public async Task SaveOthersSettingsAsync(OthersDto settings)
        {
            var message = new HttpMessage("OthersSettings", HttpClientInstance.HttpClient);

            var result = await message.SendAsync(HttpMethod.Put, settings);

            result.EnsureSuccessStatusCode();
        }

        public async Task<KarteikarteDto> LoadKarteiSettingsAsync()
        {
            var message = new HttpMessage("KarteiSettings", HttpClientInstance.HttpClient);

            var (statusCode, value) = await message.Get<KarteikarteDto>();

            // The status code goes through EnsureSuccess before the value is returned, so callers
            // receive only the settings object.
            statusCode.EnsureSuccess(default(string));

            return value;
        }

        public async Task<OthersDto> LoadOthersSettingsAsync()
        {
            var message = new HttpMessage("OthersSettings", HttpClientInstance.HttpClient);

            var (statusCode, value) = await message.Get<OthersDto>();

            statusCode.EnsureSuccess(default(string));

            return value;
        }

        public async Task<(HttpStatusCode StatusCode, IEnumerable<string> Value)> GetCategoryListAsync()
        {
            var message = new HttpMessage("GetCategoryList", HttpClientInstance.HttpClient);

            return await message.Get<IEnumerable<string>>();
        }

        /// <summary>
        /// Set by Init and read by ActivatePluginAsync; being static, it is shared by all
        /// instances.
        /// </summary>
        private static string _sharedDataPath;
    }
}
