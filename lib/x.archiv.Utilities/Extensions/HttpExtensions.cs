using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos;
using x.archiv.Utilities.Serialization;

namespace x.archiv.Utilities.Extensions
{
    /// <summary>
    /// Status checks and JSON reading for the archive's HTTP answers.
    /// </summary>
    public static class HttpExtensions
    {
        /// <summary>
        /// Name of the header that carries XarchivContext.ToString() to the archive.
        /// </summary>
        public const string XarchivContextHeader = "XarchivContext";

        public static HttpResponseMessage EnsureSuccess(this HttpResponseMessage response)
        {
            response.StatusCode.EnsureSuccess($"{response.RequestMessage?.RequestUri}: {response.ReasonPhrase}");
            return response;
        }

        /// <summary>
        /// Throws HttpRequestException for any status outside 200-299.
        /// </summary>
        public static void EnsureSuccess(this HttpStatusCode statusCode, string message)
        {
            if ((int)statusCode < 200 || (int)statusCode > 299)
            {
                throw new HttpRequestException($"{(int)statusCode} ({statusCode}) {message}".TrimEnd());
            }
        }

        /// <summary>
        /// The status with the JSON body read as T; on a non-success status the value is default.
        /// </summary>
        public static async Task<(HttpStatusCode, T)> ToValueTupleAsync<T>(this HttpResponseMessage response)
        {
            if (!response.IsSuccessStatusCode || response.Content == null)
            {
                return (response.StatusCode, default);
            }

            var json = await response.Content.ReadAsStringAsync();
            return (response.StatusCode, await JsonSerializer.DeserializeAsync<T>(json));
        }

        public static HttpContent AddXarchivContext(this HttpContent content, XarchivContext ctx)
        {
            content.Headers.Add(XarchivContextHeader, ctx.ToString());
            return content;
        }
    }
}
