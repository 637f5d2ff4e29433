/*
 * Declares the kernel32 functions and Win32 structures used to create a file mapping, map a view
 * of it, query the view's memory region and duplicate handles between processes. Mapping and view
 * handles come back as SafeHandle subclasses, so the runtime closes them when they are disposed or
 * finalized. The three DuplicateHandle overloads call the same function and differ only in which
 * handle types are marshalled in and out. Every import except GetCurrentProcess sets SetLastError,
 * so after a failed call the error code can be read with Marshal.GetLastWin32Error.
 */
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace ServiceProvider.Common.Rpc;

/// <summary>
/// kernel32-Aufrufe für das Memory Mapped File und das Duplizieren von Handles (nur Windows).
/// </summary>
internal static class NativeMethods
{
    [StructLayout(LayoutKind.Sequential)]
    public struct SECURITY_ATTRIBUTES
    {
        /// <summary>
        /// Must hold the struct's own size in bytes (Marshal.SizeOf) before the struct is passed,
        /// as Win32 requires.
        /// </summary>
        public int Length;
        public IntPtr SecurityDescriptor;
        /// <summary>
        /// A Win32 BOOL rather than a C# bool, so the field stays four bytes wide; a non-zero value
        /// lets child processes inherit the handle.
        /// </summary>
        public int InheritHandle;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct MEMORY_BASIC_INFORMATION
    {
        public IntPtr BaseAddress;
        public IntPtr AllocationBase;
        public uint AllocationProtect;
        /// <summary>
        /// Pointer-sized, so the struct matches the native layout in both 32-bit and 64-bit
        /// processes.
        /// </summary>
        public UIntPtr RegionSize;
        public uint State;
        public uint Protect;
        public uint Type;
    }

    public enum FileProtection : uint
    {
        PAGE_READWRITE = 0x04
    }

    [Flags]
    public enum DuplicateOptions : uint
    {
        DUPLICATE_CLOSE_SOURCE = 0x1,
        DUPLICATE_SAME_ACCESS = 0x2
    }

    /// <summary>
    /// Returns a pseudo-handle for the calling process rather than a real handle, so it is never
    /// closed.
    /// </summary>
    [DllImport("kernel32.dll")]
    public static extern IntPtr GetCurrentProcess();

    [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
    public static extern SafeMemoryMappedFileHandle CreateFileMapping(IntPtr hFile, ref SECURITY_ATTRIBUTES lpAttributes, int flProtect, uint dwMaximumSizeHigh, uint dwMaximumSizeLow, string? lpName);

    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern SafeMemoryMappedViewHandle MapViewOfFile(SafeMemoryMappedFileHandle hFileMappingObject, uint dwDesiredAccess, uint dwFileOffsetHigh, uint dwFileOffsetLow, UIntPtr dwNumberOfBytesToMap);

    /// <summary>
    /// Returns the number of bytes written to lpBuffer, and zero on failure; dwLength must be the
    /// size of MEMORY_BASIC_INFORMATION.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    public static extern UIntPtr VirtualQuery(SafeMemoryMappedViewHandle lpAddress, ref MEMORY_BASIC_INFORMATION lpBuffer, int dwLength);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DuplicateHandle(IntPtr hSourceProcessHandle, SafeWaitHandle hSourceHandle, IntPtr hTargetProcessHandle, out SafeWaitHandle lpTargetHandle, uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, uint dwOptions);

    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DuplicateHandle(IntPtr hSourceProcessHandle, SafeMemoryMappedFileHandle hSourceHandle, IntPtr hTargetProcessHandle, out SafeMemoryMappedFileHandle lpTargetHandle, uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, uint dwOptions);

    /// <summary>
    /// Takes the source as a raw IntPtr, for handles that are not wrapped in a SafeHandle, and
    /// returns the duplicate as a SafeMemoryMappedFileHandle.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError = true)]
    [return: MarshalAs(UnmanagedType.Bool)]
    public static extern bool DuplicateHandle(IntPtr hSourceProcessHandle, IntPtr hSourceHandle, IntPtr hTargetProcessHandle, out SafeMemoryMappedFileHandle lpTargetHandle, uint dwDesiredAccess, [MarshalAs(UnmanagedType.Bool)] bool bInheritHandle, uint dwOptions);
}
