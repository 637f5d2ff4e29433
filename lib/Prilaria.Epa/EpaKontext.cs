namespace Prilaria.Epa
{
    /// <summary>Where and for whom the ePA is reached: the host's folder, station and mandant.</summary>
    public class EpaKontext
    {
        public string ElPfad { get; set; }
        public string Station { get; set; }
        public string ElMandant { get; set; }
        public bool IstNebenstelle { get; set; }
        public string Profil { get; set; }
        public string Lanr { get; set; }

        /// <summary>Data folder of the mandant: "Data" for mandant A, else "Data" + mandant.</summary>
        internal string DataPfad => System.IO.Path.Combine(ElPfad, "Data" + (ElMandant != "A" ? ElMandant : ""));
    }
}
