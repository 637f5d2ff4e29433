using System;

namespace Prilaria.Common
{
    /// <summary>
    /// Kalenderquartal (1–4) eines Datums.
    /// </summary>
    public class SlQuartal
    {
        /// <summary>
        /// Quartal des heutigen Tages.
        /// </summary>
        public SlQuartal() : this(DateTime.Today)
        {
        }

        public SlQuartal(DateTime datum)
        {
            Jahr = datum.Year;
            Quartal = (datum.Month + 2) / 3;
        }

        public int Jahr { get; }

        public int Quartal { get; }
    }
}
