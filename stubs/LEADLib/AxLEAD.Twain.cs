// Stand-in for the TWAIN scanner behind the LEADTOOLS control: a device that cannot be had here. No TWAIN source is
// installed, so IsTwainAvailable is false and callers take their own no-scanner path; selecting or acquiring fails.
using System;

namespace AxLEADLib
{
    public partial class AxLEAD
    {
        private const short KeineQuelle = -1;

        // The installed TWAIN sources: none on this machine.
        private static readonly string[] TwainQuellen = new string[0];

        public string TwainSourceName { get; set; } = string.Empty;

        public short TwainSourceCount { get; private set; }

        public bool IsTwainAvailable(int hWnd)
        {
            return TwainQuellen.Length > 0;
        }

        public short TwainEnumSources(int hWnd)
        {
            TwainSourceCount = (short)TwainQuellen.Length;
            return 0;
        }

        public string get_TwainSourceList(short iIndex)
        {
            return TwainQuellen[iIndex];
        }

        /// <summary>
        /// With no source installed there is nothing to pick; TwainSourceName stays.
        /// </summary>
        public short TwainSelect(int hWnd)
        {
            return KeineQuelle;
        }

        public short TwainAcquire(int hWnd)
        {
            throw new InvalidOperationException("Es ist kein TWAIN-Scanner angeschlossen.");
        }
    }
}
