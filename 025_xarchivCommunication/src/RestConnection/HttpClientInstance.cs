/*
 * Holds one process-wide HttpClient whose base address is built from the configuration read from
 * the shared data path. Init must run before anything reads HttpClient, and calling Init again
 * replaces the client.
 */
using System;
using System.Net.Http;
using ServiceProvider.Management.Connectivity;

namespace x.archiv.Communication.RestConnection
{
    internal static class HttpClientInstance
    {
        internal static HttpClient HttpClient { get; private set; }


        internal static void Init(string sharedDataPath)
        {
            var ci = ConfigurationReader.Read(sharedDataPath);

            HttpClient = new HttpClient
            {
                BaseAddress = new Uri($"http://{ci.HostName}:{ci.TCPPort}/{ci.InstanzName}/xarchiv/rest/"),
                Timeout = TimeSpan.FromMinutes(1),
            };
        }
    }
}
