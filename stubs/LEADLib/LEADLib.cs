// Stand-in for the LEADTOOLS ActiveX type library (LEADLib), which no registry serves: the constants that
// 012's WfScanControl passes to AxLEAD.Save, with the values its callers use.
namespace LEADLib
{
    /// <summary>
    /// File formats that AxLEAD.Save writes.
    /// </summary>
    public enum FileConstants : short
    {
        FILE_JPEG = 21,
        FILE_TIF = 22,
        FILE_TIF_1BIT = 29
    }

    /// <summary>
    /// Whether AxLEAD.Save replaces the file or adds the page at its end (TIF only).
    /// </summary>
    public enum SaveModifyConstants : short
    {
        SAVE_OVERWRITE = 0,
        SAVE_APPEND = 1
    }
}
