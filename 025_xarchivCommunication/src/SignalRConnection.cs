/*
 * Opens a SignalR connection to the archive service, with its URL built from the configuration
 * read from the shared data path. The static constructor registers Newtonsoft.Json with the
 * assembly resolver before any instance is created. The instance constructor reads the
 * configuration, sets up a ConnectionAdapter's HTTP connection, creates the session hub proxy so
 * that its handler exists, and only then starts the connection. Dispose disposes the connection.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.AspNet.SignalR.Client;
using x.archiv.Communication.HubProxies;
using x.archiv.Contract.Dtos.xArchiv;
using x.archiv.Contract.Interfaces.Hubs;
using x.AssemblyResolver;
using ServiceProvider.Management.BusinessObjects;
using ServiceProvider.Management.Connectivity;

namespace x.archiv.Communication
{
    public sealed class SignalRConnection : IDisposable
    {
        static SignalRConnection()
        {
            AssemblyResolver.AssemblyResolver.Instance.Register("Newtonsoft.Json");
        }

        public SignalRConnection(string sharedDataPath, Func<IEnumerable<ClientInstancesDto>> getCurrentSessionContexts)
        {
            var url = this.GetAdress(out var configuration, sharedDataPath);
            _connection = new HubConnection(url);

            var connectionAdapter = new ConnectionAdapter();
            connectionAdapter.InitHttpConnection(configuration);

            // With this SignalR client, hub proxies have to be created before Start, so this step
            // must stay ahead of the call below.
            this._sessionHub = new SessionHubProxy(this._connection, getCurrentSessionContexts);

            this._connection.Start();
        }

        public void Dispose()
        {
            this._connection?.Dispose();
        }

        private string GetAdress(out ConnectionInformation configuration, string sharedDataPath)
        {
            // A missing or unreadable configuration stops construction with an IOException before
            // any connection exists.
            if (!ConfigurationReader.TryRead(sharedDataPath, out configuration))
            {
                throw new IOException("Die ServiceProvider Konfiguration konnte nicht ermittelt werden.");
            }

            return $"http://{configuration.HostName}:{configuration.TCPPort}/{configuration.InstanzName}/xArchiv/signalr";

        }

        private readonly HubConnection _connection;
        private readonly ISessionHub     _sessionHub;
    }
}
