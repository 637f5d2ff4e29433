using System;

namespace Prilaria.Epa.DbModels
{
    /// <summary>A practising doctor of the mandant (el_ibs); sorted by surname, then first name.</summary>
    public class ElIbs : IComparable<ElIbs>
    {
        public string bs__tit { get; set; }
        public string bs_lanr { get; set; }
        public string bs_name { get; set; }
        public string bs_vorn { get; set; }

        public int CompareTo(ElIbs other)
        {
            if (other == null) return 1;
            int name = string.Compare(bs_name, other.bs_name, StringComparison.CurrentCultureIgnoreCase);
            return name != 0 ? name : string.Compare(bs_vorn, other.bs_vorn, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
