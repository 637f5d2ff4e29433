/*
 * Wraps the SignalR hub proxy named SessionHub so the client can send session contexts to the
 * server, and send them all again whenever the server asks. The constructor subscribes to the
 * server's UpdateSessionContext call. Each such call pulls the current contexts from the supplied
 * callback and passes them one at a time through AddSessionContext. Dispose releases the
 * subscription.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNet.SignalR.Client;
using x.archiv.Contract.Dtos.xArchiv;
using x.archiv.Contract.Interfaces.Hubs;

namespace x.archiv.Communication.HubProxies
{
    internal class SessionHubProxy : ISessionHub, IDisposable
    {
        public SessionHubProxy(HubConnection connection, Func<IEnumerable<ClientInstancesDto>> getCurrentSessionContexts)
        {
            this._proxy = connection.CreateHubProxy("SessionHub");

            this._disposables.Add
                (
                    this._proxy.On("UpdateSessionContext", async () =>
                                                           {
                                                               var sessions = getCurrentSessionContexts();

                                                               // Contexts are sent in sequence, and each invoke is
                                                               // awaited before the next one starts. An empty
                                                               // sequence sends nothing.
                                                               foreach (var session in sessions)
                                                               {
                                                                   await this.AddSessionContext(session);
                                                               }

                                                           }
                                  )
                );
        }


        public Task AddSessionContext(ClientInstancesDto ctx)
        {
            // The hub method name comes from this method's own name, so renaming the method
            // changes which server method gets invoked.
            return this._proxy.Invoke(nameof(this.AddSessionContext), ctx);
        }

        public void Dispose()
        {
            foreach (var disposable in this._disposables)
            {
                disposable?.Dispose();
            }
        }

        private IHubProxy         _proxy;

        private IList<IDisposable> _disposables = new List<IDisposable>();

    }
}
