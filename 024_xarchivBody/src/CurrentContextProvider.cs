/*
 * Turns the context returned by a caller-supplied delegate into client-instance records for this
 * process. The first record is keyed by the environment machine name; a second, keyed by
 * MachineNameHelper's current machine name, is added only when the process runs in a WTS session.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using x.archiv.Contract.Dtos;
using x.archiv.Contract.Dtos.xArchiv;
using x.archiv.Utilities.Helper;
using ClientInstancesDto = x.archiv.Contract.Dtos.xArchiv.ClientInstancesDto;

namespace x.archiv.Body
{
    internal class CurrentContextProvider
    {
        private readonly Func<CurrentContextDto> _getCurrentContext;

        public CurrentContextProvider(Func<CurrentContextDto> getCurrentContext)
        {
            _getCurrentContext = getCurrentContext;
        }

        public IEnumerable<ClientInstancesDto> GetCurrentClientInstanceContexts()
        {
            // Being an iterator, this body runs only when enumeration starts, so the delegate is
            // called afresh on every enumeration and reflects the context at that moment.
            var context = _getCurrentContext();
            var curProc = Process.GetCurrentProcess();

            yield return GetClientInstanceContext(System.Environment.MachineName, context, curProc);

            if (MachineNameHelper.IsCurrentProcessRunningInWtsSession)
            {
                yield return GetClientInstanceContext(MachineNameHelper.GetCurrentMachineName(), context,
                    curProc);
            }
        }

        private static ClientInstancesDto GetClientInstanceContext(string clientName, CurrentContextDto context,
            Process curProc)
        {
            // Both records share patient, practitioner and user from the same context; only the
            // client instance id differs by client name.
            return new ClientInstancesDto
            {
                clientInstanceId = GetCliendInstanceId(clientName, curProc),
                patientId = context.PatientId,
                practitionerId = context.PractitionerId,
                userId = context.UserId
            };
        }

        private static string GetCliendInstanceId(string clientName, Process curProc)
        {
            // Joins client name, session id and process id with colons, e.g. host "WS01", session
            // 2, process 4120 gives "WS01:2:4120".
            return $"{clientName}:{curProc.SessionId}:{curProc.Id}";
        }
    }
}
