/*
 * Reads and writes string values in one INI file through the Win32 private-profile functions of
 * kernel32. The file path is fixed in the constructor, and every read and write uses it.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Prilaria.Dokumentscan.WinForms
{
    public class IniHelfer
    {
        public string _path;

        [DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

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
            // The buffer holds 255 characters and the default is an empty string, so a missing
            // section or key reads as empty, and a longer value comes back cut to the buffer size.
            StringBuilder temp = new StringBuilder(255);
            GetPrivateProfileString(Sektion, Key, "", temp, 255, _path);
            return temp.ToString();
        }
    }
}
