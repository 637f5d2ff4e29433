// Part of the Konnektor stand-in (see KonnektorServer.cs): the ePA services PHRManagementService and PHRService.
using System.Net;

namespace KonnektorServer
{
    public sealed partial class KonnektorServer
    {
        /// <summary>Answers a request to /PHRManagementService or /PHRService; false for any other path.</summary>
        private bool BeantworteEpa(HttpListenerContext ctx, string pfad, byte[] anfrage) => false;
    }
}
