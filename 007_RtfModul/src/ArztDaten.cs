/*
 * Collects practice and doctor details for the error report. Lanr and Bsnr keep only the digits of
 * whatever is assigned, and KvBereich pads a single character with a leading zero, so values read
 * from the database arrive already normalized.
 */
using Prilaria.Common.Database;


namespace RtfModul
{
    class ArztDaten
    {
        private string _lanr;
        private string _bsnr;
        private string _kv;

        public ArztDaten()
        {
            Lanr         = "";
            Bsnr         = "";
            GesamtName   = "";
            Praxisname   = "";
            Ort          = "";
            Telefon      = "";
            Fax          = "";
            Email        = "";
            _kv          = "";
        }

        

        public string Lanr
        {
            get { return _lanr; }
            // Runs through GibZiffern, so "12 345-6" is stored as "123456" and null becomes an
            // empty string.
            set { _lanr = GibZiffern(value); }
        }

        

        public string Bsnr
        {
            get { return _bsnr; }
            set { _bsnr = GibZiffern(value); }
        }

        public string GesamtName { get; set; }

        public string Praxisname { get; set; }

        public string Ort { get; set; }

        public string Strasse { get; set; }

        public string Telefon { get; set; }

        public string Fax { get; set; }

        public string Email { get; set; }

        public string KvBereich
        {
            get { return _kv; }
            set
            {
                // A one-character value such as "7" is stored as "07"; longer values are kept
                // unchanged.
                _kv = value;
                if (_kv.Length == 1)
                    _kv = "0" + _kv;
            }
        }

        /// <summary>
        /// Builds a new string from the digits of original in their order; null, empty or
        /// digit-free input yields an empty string.
        /// </summary>
        private string GibZiffern(string original)
        {
            string result = "";

            if(!string.IsNullOrEmpty(original))
            {
                foreach (char z in original)
                {
                    if (char.IsDigit(z))
                        result += z.ToString();
                }
            }
            return result;
        }
    }
}
