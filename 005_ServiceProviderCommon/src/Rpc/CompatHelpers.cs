/*
 * Byte helpers for the RPC code: one copies an ArraySegment into a span's memory, and one treats
 * the span's first four bytes as a uint reference.
 */
using System.Runtime.InteropServices;

namespace ServiceProvider.Common.Rpc
{
    internal static class CompatHelpers
    {
        public static void CopyTo(this ArraySegment<byte> source, Span<byte> destination)
        {
            Marshal.Copy(
                source.Array, source.Offset,
                destination.PointerAsIntPtr, source.Count);
        }

        public static unsafe ref uint ToUIntRef(Span<byte> span) => ref *(uint*)span.Pointer;
    }
}
