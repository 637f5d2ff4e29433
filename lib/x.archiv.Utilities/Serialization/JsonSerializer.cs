/*
 * Wraps Newtonsoft's JsonConvert with default settings. Deserializing runs on the thread pool, and
 * the token can only cancel it before it has started.
 */
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace x.archiv.Utilities.Serialization
{
    /// <summary>
    /// JSON conversion of the archive's data objects (Newtonsoft.Json).
    /// </summary>
    public static class JsonSerializer
    {
        public static string Serialize(object value)
        {
            return JsonConvert.SerializeObject(value);
        }

        public static Task<T> DeserializeAsync<T>(string json, CancellationToken ct = default)
        {
            return Task.Run(() => JsonConvert.DeserializeObject<T>(json), ct);
        }
    }
}
