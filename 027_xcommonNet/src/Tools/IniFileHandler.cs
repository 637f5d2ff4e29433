using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace x.common.Net.Tools
{
    public static class IniFileHandler
    {
        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern long WritePrivateProfileString(string section, string key, string value, string filePath);

        [DllImport("kernel32", CharSet = CharSet.Unicode)]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder retVal, int size, string filePath);

        // declare the function used for reading an entry

        // <param name="key">the entry that we want to read from the value store</param>
        // <param name="section">the section in which we want to read from</param>
        // <param name="iniPath">the full path to the INI file</param>
        // <returns>the data that was returned from the value store</returns>
        public static string Read(string key,
                                  string section,
                                  string iniPath)
        {
            // Values longer than 254 characters are truncated to fit the buffer. A missing key or
            // section yields an empty string.
            StringBuilder resultString = new StringBuilder(255);
            // The path is resolved to an absolute path. The Windows profile API looks for bare
            // file names in the Windows directory, not in the working directory.
            GetPrivateProfileString(section, key, "", resultString, 255, new FileInfo(iniPath).FullName);

            return resultString.ToString();
        }

        // declare the function used to write an entry
        public static void Write(string key,      // the entry that we want to read from the value store
                                         string section,  // the section in which we want to read from
                                         string value,    // the data that was returned from the value store
                                         string iniPath)  // the full path to the INI file
        {
            // Writing to a missing file or section creates it.
            WritePrivateProfileString(section, key, value, new FileInfo(iniPath).FullName);
        }
    }
}
