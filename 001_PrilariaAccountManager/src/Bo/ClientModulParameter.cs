/*
 * Holds the file locations used to run a client module: the program path and name, the YAML and
 * binary configuration files, the process id file and the admin YAML. All of them start as empty
 * strings.
 */
namespace Prilaria.AccountManager.Bo
{
    class ClientModulParameter
    {
        public ClientModulParameter()
        {
            ProgrammPfad = "";
            ProgrammName = "";
            KonfigurationYaml = "";
            KonfigurationBin = "";
            ProzessIdDatei = "";
            AdminYaml = "";
        }

        #region Public-Properties
        public string ProgrammPfad { get; set; }
        public string ProgrammName { get; set; }
        public string KonfigurationYaml { get; set; }
        public string KonfigurationBin { get; set; }
        public string ProzessIdDatei { get; set; }
        public string AdminYaml { get; set; }
        #endregion
    }
}
