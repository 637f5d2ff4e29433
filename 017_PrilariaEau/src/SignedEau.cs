/*
 * Holds one eAU as it moves through signing and sending: its ids, patient, XML, the resulting CMS
 * bytes or error text, the receiving insurer, a cancellation flag, validation state and HzV
 * details. Only Patient and Id raise change notifications through SetProperty. The other
 * properties are plain.
 */
using Prilaria.Common;
using Prilaria.Connect;
using Prilaria.Eau.Data;
using Prilaria.Eau.Dto;
using Prilaria.Eau.Helper;
using Prilaria.HzV.Haevg.Hpm;
using Prilaria.Logger;
using Prilaria.TiAdapter;

namespace Prilaria.Eau
{
    public class SignedEau : BindableBase
    {
        string _patient;
        public string Patient { get => _patient; set => SetProperty(ref _patient, value); }
        string _id;

        public string Id { get => _id; set => SetProperty(ref _id, value); }
        public string PatNr { get; set; }
        public string AuId { get; set; }
        /// <summary>
        /// SignClient signs this text as UTF-8 and stores the outcome in P7s or, on failure, in
        /// Fehler.
        /// </summary>
        public string Xml { get; set; }
        public byte[] P7s { get; set; }
        public string Fehler { get; set; }
        public string Ik { get; set; }
        public string Empfaenger { get; set; }
        public string Krankenkasse { get; set; }
        public bool Storno { get; set; }
        public string Back { get; set; }
        public bool Valide { get; set; }
        public string Validierungsfehler { get; set; }

        public bool HzV { get; set; }
        public string Lanr { get; set; }
    }
}
