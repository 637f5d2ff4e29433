/*
 * Queries a remote status web API for the availability of TI services in one chosen environment
 * and maps each JSON record into a FachdienstStatus. The constructor builds one HttpClientHandler,
 * which every call of AbfragenTiFachdienstStatus reuses for a new HttpClient. The call blocks on
 * the asynchronous HTTP methods, so it runs synchronously on the caller's thread. Non-success
 * status codes and any other exception both leave the method as a TiAdapterException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Net.Security;
using Newtonsoft.Json;


namespace Prilaria.TiAdapter.Daten
{
    internal class RestDaten
    {
        /// <summary>
        /// Shared by every HttpClient created in AbfragenTiFachdienstStatus, so its settings apply
        /// to all queries.
        /// </summary>
        private HttpClientHandler _clientHandler;
        /// <summary>
        /// The trailing slash matters: relative paths are appended to it instead of replacing the
        /// last segment.
        /// </summary>
        private const string _tiStatusUrl = "https://ti-lage.prod.ccs.gematik.solutions/lageapi/v1/tilage/";

        public RestDaten()
        {


            _clientHandler = new HttpClientHandler();
            _clientHandler.UseDefaultCredentials = false;
            // The callback accepts a server certificate only when the platform reported no policy
            // errors; any chain or name error rejects the connection.
            _clientHandler.ServerCertificateCustomValidationCallback =
                        (httpRequestMessage, cert, cetChain, policyErrors) => {
                            return policyErrors == SslPolicyErrors.None; };
        }
		/// <summary>
		/// Die Status der TI-Fachdienste werden bei Gematik über die entsprechende Web-API erfragt.
		/// </summary>
		public List<FachdienstStatus> AbfragenTiFachdienstStatus(TiUmgebungTyp umgebung)
        {
            var statusList = new List<FachdienstStatus>();
            try
            {
                var client = new HttpClient(_clientHandler);
                client.BaseAddress = new Uri(_tiStatusUrl);
                client.DefaultRequestHeaders.ExpectContinue = false;


                var umgebungUrlExtension = "";

                // Example: TiUmgebungTyp.PU gives "bu/PU", resolved against the base address to
                // .../tilage/bu/PU. An enum value not listed keeps the empty extension, so the
                // request goes to the base address itself.
                switch (umgebung)
                {
                    case TiUmgebungTyp.Intern:
                        umgebungUrlExtension = "bu/INT";
                        break;
                    case TiUmgebungTyp.PU:
                        umgebungUrlExtension = "bu/PU";
                        break;
                    case TiUmgebungTyp.RU:
                        umgebungUrlExtension = "bu/RU";
                        break;
                    case TiUmgebungTyp.TU:
                        umgebungUrlExtension = "bu/TU";
                        break;
                }




                // GetAwaiter().GetResult() blocks until the response arrives and surfaces the
                // original exception rather than an AggregateException.
                var response = client.GetAsync(umgebungUrlExtension).GetAwaiter().GetResult();
                if (response.IsSuccessStatusCode)
                {
                    var s = response.Content.ReadAsStringAsync().GetAwaiter().GetResult(); 
                    var fachdienstStatusTiResult = JsonConvert.DeserializeObject<List<FachdienstStatusIntern>>(s);
                    foreach (var statusIntern in fachdienstStatusTiResult)
                    {
                        // DateTime.Parse uses the current culture; a time string it cannot read
                        // throws and is wrapped by the general catch. An availability of 1 means
                        // available, and any other number counts as unavailable.
                        var status = new FachdienstStatus()
                        {
                            Zeitpunkt = DateTime.Parse(statusIntern.time),
                            FachdienstId = statusIntern.ci,
                            Organisation = statusIntern.organization,
                            Produktname = statusIntern.product,
                            ProduktId = statusIntern.pdt,
                            IstVerfuegbar = statusIntern.availability == 1,
                        };
                        if (statusIntern.comment != null)
                        {
                            status.Kommentar = statusIntern.comment;
                        }
                        // The record's own bu code, not the requested environment, decides
                        // Umgebung; an unknown code leaves the property as the object initializer
                        // left it.
                        switch (statusIntern.bu)
                        {
                            case "PU":
                                status.Umgebung = TiUmgebungTyp.PU;
                                break;
                            case "TU":
                                status.Umgebung = TiUmgebungTyp.TU;
                                break;
                            case "RU":
                                status.Umgebung = TiUmgebungTyp.RU;
                                break;
                            case "INT":
                                status.Umgebung = TiUmgebungTyp.Intern;
                                break;

                        }

                        statusList.Add(status);
                    }
                }
                else
                {
                    var reason = "";
                    // The reason is built here and thrown below, and the first catch lets it pass
                    // unchanged.
                    switch (response.StatusCode)
                    {
                        case HttpStatusCode.NotFound:
                            reason = "Die Adresse https://ti-lage.prod.ccs.gematik.solutions/lageapi/v1/tilage/ ist nicht bekannt.";
                            break;
                        case HttpStatusCode.InternalServerError:
                            reason = "Bei der Verarbeitung der Abfrage ist ein Fehler im Server aufgetreten.";
                            break;
                        default:
                            reason = "Bei der Abarbeitung der Anfrage ist folgender Fehler aufgetreten: " + response.StatusCode.ToString();
                            break;

                    }
                    throw new TiAdapterException(reason);
                }




            }
            catch (TiAdapterException)
            {
                // Rethrowing keeps the messages built for non-success responses from being wrapped
                // again by the general catch below.
                throw;
            }
            catch (Exception ex)
            {
                // Network, certificate, JSON and date parsing failures all end up here, with the
                // original exception kept as the inner exception.
                throw new TiAdapterException("Ausnahme beim Lesen der Statusinformationen der Fachdienste in der TI", ex, false, false);
            }
            // An empty JSON array gives an empty list.
            return statusList;
        }
    }
}
