/*
 * Holds inheritable duplicates of one memory-mapped file handle and four event handles, all made
 * in the constructor through the Duplicate helpers. The caller keeps and still owns the originals,
 * and Dispose closes only the duplicates.
 */
using System;
using System.IO;
using System.Threading;
using Microsoft.Win32.SafeHandles;

namespace ServiceProvider.Common.Rpc;

internal sealed class InheritableHandles : IDisposable
{
    public InheritableHandles(
        SafeMemoryMappedFileHandle mmfHandle,
        EventWaitHandle sepPluginConsumeHandle,
        EventWaitHandle sepPluginProduceHandle,
        EventWaitHandle pluginSepConsumeHandle,
        EventWaitHandle pluginSepProduceHandle)
    {
        // Each call creates a new inheritable handle and leaves the passed object unchanged. The
        // event arguments use the WaitHandle overload of Duplicate.
        MmfHandle = mmfHandle.Duplicate(HandleInheritability.Inheritable);
        SepPluginConsumeHandle = sepPluginConsumeHandle.Duplicate(HandleInheritability.Inheritable);
        SepPluginProduceHandle = sepPluginProduceHandle.Duplicate(HandleInheritability.Inheritable);
        PluginSepConsumeHandle = pluginSepConsumeHandle.Duplicate(HandleInheritability.Inheritable);
        PluginSepProduceHandle = pluginSepProduceHandle.Duplicate(HandleInheritability.Inheritable);
    }

    public SafeMemoryMappedFileHandle MmfHandle { get; }

    public SafeWaitHandle SepPluginConsumeHandle { get; }

    public SafeWaitHandle SepPluginProduceHandle { get; }

    public SafeWaitHandle PluginSepConsumeHandle { get; }

    public SafeWaitHandle PluginSepProduceHandle { get; }

    public void Dispose()
    {
        MmfHandle.Dispose();
        SepPluginConsumeHandle.Dispose();
        SepPluginProduceHandle.Dispose();
        PluginSepConsumeHandle.Dispose();
        PluginSepProduceHandle.Dispose();
    }
}
