/*
 * Declares the contract the practice-management side uses to reach the archive: connectivity
 * checks, an API key check, MediDok patient features and document opening, examination queries,
 * settings storage and plugin activation. Calls that return data pair it with an HttpStatusCode.
 * The interface is disposable.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.MediDok;
using x.archiv.Contract.Dtos.Settings;
using x.archiv.Contract.Enums;

namespace x.archiv.Contract.Interfaces.Extern
{
	public interface IXArchivePvsSchnittstelle : IDisposable
	{
		Task<HttpStatusCode> PingAsync();
		/// <summary>
		/// Unlike the parameterless overload, this one names a target address and port and accepts
		/// a cancellation token.
		/// </summary>
		Task<HttpStatusCode> PingAsync(string ipAddress, int port, global::System.Threading.CancellationToken cancelToken);
		Task<(HttpStatusCode status, string echoString)> EchoAsync(string echoString);

		Task<bool> HasApiKeyAsync();

		
		/// <summary>
		/// Here the feature is the MediDokFeature enum, while the patients API takes a plain string
		/// for its action.
		/// </summary>
		Task PerformMediDokFeatureAsync(XarchivContext ctx, string patientId, MediDokFeature feature);
		Task OpenDocument(XarchivContext ctx, string patientId, string documentReference);
		Task<(HttpStatusCode status, IList<MediDokExaminationInformationDto> result)> 
			GetExaminationInformationAsync(string patientId, MediDokExaminationQueryDto dto);
        /// <summary>
        /// Settings come in two separate groups, Kartei and Others, each with its own save and load
        /// pair.
        /// </summary>
        Task SaveKarteiSettingsAsync(KarteikarteDto settings);
        Task SaveOthersSettingsAsync(OthersDto settings);
        Task<KarteikarteDto> LoadKarteiSettingsAsync();
        Task<OthersDto> LoadOthersSettingsAsync();
        Task<(HttpStatusCode status, IEnumerable<string> categoryList)> GetCategoryListAsync();
		Task ActivatePluginAsync();
    }
}
