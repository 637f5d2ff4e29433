using Microsoft.Win32.SafeHandles;

namespace ServiceProvider.Common.Rpc;

internal sealed partial class SepMmf
{
    /// <summary>
    /// Der Header liegt am Anfang der View.
    /// </summary>
    private static unsafe ref Header UnsafeGetHeaderRef(SafeMemoryMappedViewHandle view)
        => ref *(Header*)view.DangerousGetHandle().ToPointer();
}
