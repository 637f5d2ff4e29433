/*
 * Binds one relative URI to a shared HttpClient. Get returns the status with the JSON body read
 * through ToValueTupleAsync and disposes the response. SendAsync sends any method with the body as
 * UTF-8 JSON and leaves the response for the caller to check and dispose.
 */
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using x.archiv.Utilities.Extensions;
using x.archiv.Utilities.Serialization;

namespace x.archiv.Utilities.Http
{
    /// <summary>
    /// One request to a path relative to the client's base address, with JSON in and out.
    /// </summary>
    public class HttpMessage
    {
        private readonly string _uri;
        private readonly HttpClient _client;

        public HttpMessage(string uri, HttpClient client)
        {
            _uri = uri;
            _client = client;
        }

        public async Task<(HttpStatusCode, T)> Get<T>()
        {
            using (var response = await _client.GetAsync(_uri))
            {
                return await response.ToValueTupleAsync<T>();
            }
        }

        public Task<HttpResponseMessage> SendAsync(HttpMethod method, object body)
        {
            // A null body is serialized as the JSON text null, so the content is never empty.
            var request = new HttpRequestMessage(method, _uri)
            {
                Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json")
            };

            return _client.SendAsync(request);
        }
    }
}
