/*
 * A minimal pointer-and-length view over unmanaged memory, used for the shared mapping. It can
 * only be built from a non-null pointer, and it counts offsets and lengths in bytes whatever T is.
 * Every slice and copy is bounds-checked and throws ArgumentException on failure.
 */
using System;
using System.Runtime.InteropServices;

namespace ServiceProvider.Common.Rpc;

internal readonly ref struct Span<T>
{
    public unsafe void* Pointer { get; }
    public int Length { get; }

    public unsafe IntPtr PointerAsIntPtr => new IntPtr(Pointer);

    public unsafe Span(void* pointer, int length)
    {
        if ((nint)pointer == 0)
        {
            throw new ArgumentException($"Span Constructor null {length}");
        }
        Pointer = pointer;
        Length = length;
    }

    /// <summary>
    /// Copies Length bytes to the start of the destination segment; a longer destination is
    /// allowed, and its extra bytes are left untouched.
    /// </summary>
    public unsafe void CopyTo(ArraySegment<byte> destination)
    {
        if (destination.Count < Length)
        {
            throw new ArgumentException("Ziel zu kurz.");
        }

        Marshal.Copy((IntPtr)Pointer, destination.Array!, destination.Offset, Length);
    }

    public unsafe Span<T> Slice(int start)
    {
        if (start < 0 || start > Length)
        {
            throw new ArgumentException("Start ist kleiner 0, oder größer Länge.");
        }
        return new Span<T>((byte*)Pointer + start, Length - start);
    }
    public unsafe Span<T> Slice(int start, int length)
    {
        if (start < 0 || start > Length)
        {
            throw new ArgumentException("Start ist kleiner 0, oder größer Länge.");
        }
        // The sum check also rejects a negative length. With Length 100, Slice(90, 20) gives 110
        // and throws, while Slice(90, 10) returns the last 10 bytes.
        if (start + length < 0 || start + length > Length)
        {
            throw new ArgumentException("Start + length ist kleiner 0, oder größer Länge.");
        }
        return new Span<T>((byte*)Pointer + start, length);
    }
}
