/*
 * Declares a disposable lookup of client instances by instance id that returns a status and a
 * nullable list.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using x.archiv.Contract.Dtos.xArchiv;

namespace x.archiv.Contract.Interfaces
{
    public interface IEventGateway : IDisposable
    {
        Task<(HttpStatusCode, IEnumerable<ClientInstancesDto>?)> GetSessionContext(string instanceId);
    }
}
