using System.Globalization;

namespace x.common.Net.Tools
{
    public static class CultureHelper
    {
        /// <summary>
        /// This is only a lazy cache. If two threads race, both store the same read-only culture
        /// instance that GetCultureInfo returns.
        /// </summary>
        private static CultureInfo _germanCulture;

        /// <summary>
        /// Kultur für Deutschland. Es gibt kein invariant deutsche Kultur wie für Englisch.
        /// </summary>
        public static CultureInfo GermanCulture
        {
            get
            {
                if (_germanCulture == null)
                {
                    _germanCulture = CultureInfo.GetCultureInfo("de-DE");
                }

                return _germanCulture;
            }
        }
    }
}
