using System;

namespace Prilaria.Epa
{
    /// <summary>A patient of el_pv: number, insurance number (KVNR) and name.</summary>
    public class ElPv
    {
        public string pvPat { get; set; }
        public string pvVnr { get; set; }
        public string pvName { get; set; }
        public string pvVorn { get; set; }
    }

    /// <summary>The practice's ePA authorisation for a patient; AutAblauf is its end.</summary>
    public class Auth
    {
        public DateTime AutAblauf { get; set; }
    }
}
