/*
 * Builds an XarchivContext from the given user and practitioner ids, adding this machine's name
 * and the current process id and Windows session id, all as strings.
 */
using System.Diagnostics;
using x.archiv.Contract.Dtos;

namespace x.archiv.Body
{
    public static class ContextCreator
    {
        private static int _sessionId;
        public static XarchivContext GetContext(string userId, string practitionerId)
        {
            return new XarchivContext
            {
                MachineName = System.Environment.MachineName,
                PractitionerId = practitionerId,
                ProcessId = Process.GetCurrentProcess().Id.ToString(),
                UserId = userId,
                WindowsSessionId = GetSessionId().ToString()
            };
        }

        private static int GetSessionId()
        {
            // Zero doubles as the "not yet read" marker, so the session id is read from the
            // process once and then reused; a real session id of 0 is read again on every call.
            if (_sessionId == 0)
            {
                _sessionId = Process.GetCurrentProcess().SessionId;
            }

            return _sessionId;
        }
    }
}
