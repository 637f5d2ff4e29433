/*
 * Wraps the Win32 calls behind a shared-memory channel. CreateNewMap makes an unnamed read/write
 * mapping backed by the paging file, and CreateView maps all of it and sizes the returned view
 * from the queried region. The Duplicate methods copy handles within this process with a chosen
 * inheritability. ToEventWaitHandle turns a raw wait handle into an EventWaitHandle, and
 * WaitOneAsync makes a WaitHandle awaitable with cancellation. Failed creation, mapping and
 * duplication calls throw a Win32Exception built from the last Win32 error.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;

namespace ServiceProvider.Common.Rpc;

internal static class HandleHelpers
{
    /// <summary>
    /// Read once and passed as both the source and the target process to DuplicateHandle, so every
    /// duplicate is a new handle in this same process.
    /// </summary>
    private static readonly IntPtr _thisProcess = NativeMethods.GetCurrentProcess();

    /// <summary>
    ///     Erzeugt ein neues Memory Mapped File Handle.
    /// </summary>
    /// <param name="mapSize"></param>
    /// <exception cref="Win32Exception"></exception>
    public static SafeMemoryMappedFileHandle CreateNewMap(uint mapSize)
    {
        // InheritHandle 0 makes the mapping handle non-inheritable; inheritable copies are made
        // later through Duplicate.
        var sa = new NativeMethods.SECURITY_ATTRIBUTES
        {
            Length = 12, SecurityDescriptor = IntPtr.Zero, InheritHandle = 0
        };

        // The high size DWORD is fixed at 0, so mapSize keeps the mapping below 4 GiB. The null
        // name leaves the mapping unnamed, so another process can only reach it through a handle
        // passed to it.
        var mmFileHandle = NativeMethods.CreateFileMapping(
            new IntPtr(-1), // Process-local (virtual) memory
            ref sa,
            (int)NativeMethods.FileProtection.PAGE_READWRITE,
            0,
            mapSize,
            null);

        if (mmFileHandle.IsInvalid)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return mmFileHandle;
    }

    /// <summary>
    ///     Erzeugt eine neue View auf dem Memory Mapped File Handle.
    /// </summary>
    /// <param name="handle"></param>
    /// <returns></returns>
    /// <exception cref="Win32Exception"></exception>
    public static SafeMemoryMappedViewHandle CreateView(this SafeMemoryMappedFileHandle handle)
    {
        var safeViewHandle = NativeMethods.MapViewOfFile(
            handle,
            6, // FILE_MAP_READ | FILE_MAP_WRITE
            0,
            0,
            UIntPtr.Zero
        );

        if (safeViewHandle.IsInvalid)
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        // VirtualQuery reports the size of the region the view occupies, which is page-rounded: a
        // 5000-byte mapping with 4 KiB pages gives a RegionSize of 8192.
        var memInfo = new NativeMethods.MEMORY_BASIC_INFORMATION();
        NativeMethods.VirtualQuery(
            safeViewHandle,
            ref memInfo,
            Marshal.SizeOf(typeof(NativeMethods.MEMORY_BASIC_INFORMATION))
        );

        // Initialize sets the SafeBuffer's byte length, so accessors over this view check bounds
        // against RegionSize rather than against the mapSize given to CreateNewMap.
        safeViewHandle.Initialize((ulong)memInfo.RegionSize);

        return safeViewHandle;
    }

    // Ruft WaitHandle.WaitOne asynchron auf.
    public static async Task WaitOneAsync(this WaitHandle handle, CancellationToken cancellationToken)
    {
        RegisteredWaitHandle registeredHandle = null;
        var tokenRegistration = new CancellationTokenRegistration();
        // A token that is already cancelled throws here, before any thread-pool wait is
        // registered.
        cancellationToken.ThrowIfCancellationRequested();

        try
        {
            var tcs = new TaskCompletionSource<bool>();
            // With executeOnlyOnce true and an infinite timeout, the callback runs once, when the
            // handle is signalled, and timedOut is then false.
            registeredHandle = ThreadPool.RegisterWaitForSingleObject(
                handle,
                (state, timedOut) => ((TaskCompletionSource<bool>)state).TrySetResult(!timedOut),
                tcs,
                Timeout.Infinite,
                true
            );

            // The signal and the cancellation race through TrySetResult and TrySetCanceled:
            // whichever comes first settles the task, and the later call is ignored. If
            // cancellation wins, the await throws a TaskCanceledException.
            tokenRegistration = cancellationToken.Register(
                state => ((TaskCompletionSource<bool>)state).TrySetCanceled(),
                tcs
            );
            await tcs.Task;
        }
        finally
        {
            // Both clean-up calls run whichever way the await ended. Disposing a default
            // CancellationTokenRegistration does nothing, so this is also correct if Register was
            // never reached.
            registeredHandle?.Unregister(null);
            tokenRegistration.Dispose();
        }
    }

    /// <summary>
    ///     Erzeugt ein neues (duplizierte) Handle für das gleiche WaitObject.
    /// </summary>
    /// <param name="waitHandle"></param>
    /// <param name="inheritable"></param>
    /// <returns></returns>
    /// <exception cref="Win32Exception"></exception>
    public static SafeWaitHandle Duplicate(this WaitHandle waitHandle, HandleInheritability inheritable)
    {
        // The result is a separate handle to the same kernel object with the same access; the
        // access mask 0 is ignored under DUPLICATE_SAME_ACCESS. The caller owns the new handle,
        // and the original stays open.
        if (!NativeMethods.DuplicateHandle(
            _thisProcess,
            waitHandle.SafeWaitHandle,
            _thisProcess,
            out var duplicatedHandle,
            0,
            inheritable == HandleInheritability.Inheritable,
            (uint)NativeMethods.DuplicateOptions.DUPLICATE_SAME_ACCESS)
           )
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return duplicatedHandle;
    }

    /// <summary>
    ///     Erzeugt ein neues (duplizierte) Handle für das gleiche WaitObject.
    /// </summary>
    /// <param name="waitHandle"></param>
    /// <param name="inheritable"></param>
    /// <returns></returns>
    /// <exception cref="Win32Exception"></exception>
    public static SafeWaitHandle Duplicate(this SafeWaitHandle waitHandle, HandleInheritability inheritable)
    {
        if (!NativeMethods.DuplicateHandle(
            _thisProcess,
            waitHandle,
            _thisProcess,
            out var duplicatedHandle,
            0,
            inheritable == HandleInheritability.Inheritable,
            (uint)NativeMethods.DuplicateOptions.DUPLICATE_SAME_ACCESS)
           )
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return duplicatedHandle;
    }

    /// <summary>
    ///     Erzeugt ein neues (duplizierte) Handle für das gleiche WaitObject.
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="inheritable"></param>
    /// <returns></returns>
    /// <exception cref="Win32Exception"></exception>
    public static SafeMemoryMappedFileHandle Duplicate(
        this SafeMemoryMappedFileHandle handle,
        HandleInheritability inheritable)
    {
        if (!NativeMethods.DuplicateHandle(
            _thisProcess,
            handle,
            _thisProcess,
            out var duplicatedHandle,
            0,
            inheritable == HandleInheritability.Inheritable,
            (uint)NativeMethods.DuplicateOptions.DUPLICATE_SAME_ACCESS)
           )
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return duplicatedHandle;
    }

    /// <summary>
    ///     Erzeugt ein neues (duplizierte) Handle für das gleiche WaitObject.
    /// </summary>
    /// <param name="handle"></param>
    /// <param name="inheritable"></param>
    /// <param name="destroyOriginal"></param>
    /// <returns></returns>
    /// <exception cref="Win32Exception"></exception>
    public static SafeMemoryMappedFileHandle DuplicateSafeMemoryMappedFileHandle(
        this IntPtr handle,
        HandleInheritability inheritable,
        bool destroyOriginal)
    {
        // Works on a raw IntPtr. With destroyOriginal set, DUPLICATE_CLOSE_SOURCE makes the call
        // close the source handle, so the caller must not close or reuse it afterwards.
        if (!NativeMethods.DuplicateHandle(
            _thisProcess,
            handle,
            _thisProcess,
            out SafeMemoryMappedFileHandle duplicatedHandle,
            0,
            inheritable == HandleInheritability.Inheritable,
            (uint)(NativeMethods.DuplicateOptions.DUPLICATE_SAME_ACCESS
                   | (destroyOriginal ?
                       NativeMethods.DuplicateOptions.DUPLICATE_CLOSE_SOURCE :
                       0)))
           )
        {
            throw new Win32Exception(Marshal.GetLastWin32Error());
        }

        return duplicatedHandle;
    }

    public static EventWaitHandle ToEventWaitHandle(this SafeWaitHandle safeWaitHandle)
    {
        // The event created here is only a placeholder whose handle is swapped out below. Its
        // initial state and AutoReset mode therefore have no effect on the object behind
        // safeWaitHandle.
        var eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
        // The placeholder's handle is kept so it can be closed explicitly once it is replaced,
        // instead of waiting for finalization.
        var oldSafeHandle = eventWaitHandle.SafeWaitHandle;

        // From here the returned EventWaitHandle owns safeWaitHandle, and disposing it closes that
        // handle.
        eventWaitHandle.SafeWaitHandle = safeWaitHandle;
        oldSafeHandle.Dispose();

        return eventWaitHandle;
    }
}
