/*
 * Reads and writes single key values in one INI file through the Windows kernel32 profile-string
 * functions. The path passed to the constructor is used for every call.
 */
using Prilaria.Dokumentverwaltung.Logic.Contract;
using System.Runtime.InteropServices;
using System.Text;

namespace Prilaria.Dokumentverwaltung.Logic
{
    public class IniHelfer : IIniHelfer
    {

        public string _path;

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section,
            string key, string val,
            string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section,
                 string key, string def, StringBuilder retVal,
            int size, string filePath);

        public IniHelfer(string iniPath)
        {
            _path = iniPath;
        }

        public void WriteValue(string Sektion, string Key, string Value)
        {
            WritePrivateProfileString(Sektion, Key, Value, _path);
        }

        public string ReadValue(string Sektion, string Key)
        {
            // The 255-character buffer caps the returned value, so longer entries come back
            // truncated. A missing section or key yields the empty default, not null.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Sektion, Key, "", temp,
            255, _path);
            return temp.ToString();

        }
    }
}
