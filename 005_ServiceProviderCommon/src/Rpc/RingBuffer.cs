/*
 * Implements a byte ring over a caller-supplied span, with its state held in two free-running uint
 * counters. The ring holds produceCount minus consumeCount unread bytes. Write advances only
 * produceCount and ReadExactly advances only consumeCount. Each call copies at most one contiguous
 * chunk and advances the caller's offset and count, so a repeated call continues where the last
 * one stopped. The bool result reports whether the ring was empty before a write, or full before a
 * read.
 */
using System;
using System.Threading;
using static System.String;

namespace ServiceProvider.Common.Rpc
{
    internal static class RingBuffer
    {
        public static bool IsFull(Span<byte> ringBuffer, ref uint produceCountRef, ref uint consumeCountRef)
        {
            var produceCount = Volatile.Read(ref produceCountRef);
            var consumeCount = Volatile.Read(ref consumeCountRef);
            var ringLength = ringBuffer.Length;

            // Full means the unread bytes equal the ring length: for example, produceCount 13 and
            // consumeCount 5 on an 8-byte ring.
            if ((long)(produceCount - consumeCount) == ringLength)
            {
                return true;
            }

            return false;
        }

        public static bool Write(
            Span<byte> ringBuffer,
            ref uint produceCountRef,
            ref uint consumeCountRef,
            byte[] writeBuffer,
            ref int offset,
            ref int count)
        {
            var produceCount = Volatile.Read(ref produceCountRef);
            var consumeCount = Volatile.Read(ref consumeCountRef);

            var ringLength = ringBuffer.Length;
            var ringOffset = (int)(produceCount % ringLength);
            // Take ring length 8, produceCount 10 and consumeCount 5. The offset is 2, spaceLeft
            // is -5 + 8 = 3 and contiguousSpace is 6, so a count of 10 writes 3 bytes. A full ring
            // or a count of 0 writes nothing.
            var spaceLeft = (int)(consumeCount - produceCount) + ringLength;
            var contiguousSpace = ringLength - ringOffset;

            // Man kann immer nur min(...) schreiben.
            var writeableRegionLength = Math.Min(Math.Min(spaceLeft, contiguousSpace), count);
            var readFrom = new ArraySegment<byte>(writeBuffer, offset, writeableRegionLength);
            var writeTo = ringBuffer.Slice(ringOffset, writeableRegionLength);

            CompatHelpers.CopyTo(readFrom, writeTo);

            var originalProduceCount = produceCount;
            produceCount += (uint)writeableRegionLength;
            Volatile.Write(ref produceCountRef, produceCount);

            // The full fence keeps the store of produceCount from being reordered after the
            // following read of consumeCount.
            Thread.MemoryBarrier();

            consumeCount = Volatile.Read(ref consumeCountRef);

            offset += writeableRegionLength;
            count -= writeableRegionLength;

            // True when the re-read consumeCount equals the count before this write, that is, when
            // the ring held no unread data as this chunk went in.
            if (originalProduceCount == consumeCount)
            {
                return true;
            }

            return false;
        }

        public static bool IsEmpty(ref uint produceCountRef, ref uint consumeCountRef)
        {
            var produceCount = Volatile.Read(ref produceCountRef);
            var consumeCount = Volatile.Read(ref consumeCountRef);

            return produceCount == consumeCount;
        }

        public static bool ReadExactly(
            Span<byte> ringBuffer,
            ref uint produceCountRef,
            ref uint consumeCountRef,
            byte[] readBuffer,
            ref int offset,
            ref int count)
        {
            var produceCount = Volatile.Read(ref produceCountRef);
            var consumeCount = Volatile.Read(ref consumeCountRef);

            var ringLength = ringBuffer.Length;
            var ringOffset = (int)((long)consumeCount % ringLength);
            // Take ring length 8, consumeCount 5 and produceCount 13. The read starts at offset 5,
            // 8 bytes are unread and 3 lie before the end of the ring, so at most 3 bytes are
            // copied.
            var contiguousData = (int)(produceCount - consumeCount);
            var contiguousSpace = ringLength - ringOffset;

            // Man kann immer nur min(...) schreiben.
            var readableRegionLength = Math.Min(Math.Min(contiguousData, contiguousSpace), count);
            var readFrom = ringBuffer.Slice(ringOffset, readableRegionLength);
            var writeTo = new ArraySegment<byte>(readBuffer, offset, readableRegionLength);

            readFrom.CopyTo(writeTo);

            var originalConsumed = consumeCount;

            consumeCount += (uint)readableRegionLength;
            Volatile.Write(ref consumeCountRef, consumeCount);

            Thread.MemoryBarrier();

            produceCount = Volatile.Read(ref produceCountRef);

            offset += readableRegionLength;
            count -= readableRegionLength;

            // Buffer ist voll.
            if ((long)(produceCount - originalConsumed) == ringLength)
            {
                return true;
            }

            return false;
        }
    }
}
