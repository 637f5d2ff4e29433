using System;
using System.Runtime.InteropServices;

namespace x.archiv.Utilities.Helper
{
    /// <summary>
    /// Name of the machine the user sits at: inside a terminal (WTS/RDP) session that is the
    /// client's name, not the server's.
    /// </summary>
    public static class MachineNameHelper
    {
        private const int SM_REMOTESESSION = 0x1000;
        private const int WTS_CURRENT_SESSION = -1;
        private const int WTSClientName = 10;

        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int index);

        [DllImport("wtsapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool WTSQuerySessionInformation(IntPtr server, int sessionId, int infoClass,
            out IntPtr buffer, out int bytesReturned);

        [DllImport("wtsapi32.dll")]
        private static extern void WTSFreeMemory(IntPtr memory);

        /// <summary>
        /// Only Windows has terminal sessions; elsewhere this is false.
        /// </summary>
        public static bool IsCurrentProcessRunningInWtsSession =>
            Environment.OSVersion.Platform == PlatformID.Win32NT && GetSystemMetrics(SM_REMOTESESSION) != 0;

        /// <summary>
        /// The session's client name, or this machine's name where the session has none.
        /// </summary>
        public static string GetCurrentMachineName()
        {
            if (!IsCurrentProcessRunningInWtsSession
                || !WTSQuerySessionInformation(IntPtr.Zero, WTS_CURRENT_SESSION, WTSClientName, out var buffer, out _))
            {
                return Environment.MachineName;
            }

            try
            {
                var clientName = Marshal.PtrToStringUni(buffer);
                return string.IsNullOrEmpty(clientName) ? Environment.MachineName : clientName;
            }
            finally
            {
                WTSFreeMemory(buffer);
            }
        }
    }
}
