using System;

namespace Prilaria.AccountManager.Bo
{
    // Für die Bitweise Verknüpfung an zwei Stellen benötigt:
    [Flags]
    internal enum VergleichBinaerErgebnis
    {
        /// <summary>
        /// Results combine by bitwise OR, for example 1 | 4 = 5 means connector and TI certificate
        /// differ. IstGleich is zero, so test for it with equality, not HasFlag.
        /// </summary>
        IstGleich                = 0, 
        KonnektorUngleich        = 1,  // 2^0
        ClientmodulUngleich      = 2,  // 2^1
        TiZertifikatUngleich     = 4,  // 2^2
    }
}
