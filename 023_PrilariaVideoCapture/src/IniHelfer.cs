/*
 * Reads and writes keys of one INI file through the Windows kernel32 profile-string functions;
 * each instance keeps a single path, and every call goes straight to the file without caching.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Prilaria.VideoCapture;

public class IniHelfer
{
    public string _path;
    [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
    private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

    [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
    private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal,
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
        StringBuilder temp = new StringBuilder(255);
        // A missing section or key yields the empty default; longer values are cut to 254
        // characters, since the buffer of 255 includes the terminating null.
        GetPrivateProfileString(Sektion, Key, "", temp, 255, _path);
        return temp.ToString();
    }
}
