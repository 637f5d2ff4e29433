/*
 * Connects two processes through one shared memory-mapped file. The file holds a versioned header,
 * four shared counters and two ring buffers, one for each direction, and four auto-reset events
 * signal when data or free space appears. CreateNew allocates the map and events, writes the
 * header with the buffer layout and the raw event handle values, and returns handles for the other
 * process to inherit. That process calls Open with the inherited map handle and rebuilds its
 * events from the handle values in the header. The isSep flag decides which buffer and which
 * events count as the write side, so each side writes the buffer the other reads.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;

namespace ServiceProvider.Common.Rpc
{
    /// <summary>
    /// SeP Memory Mapped File
    /// </summary>
    internal sealed partial class SepMmf : IDisposable, IDuplexPipe
    {
        /// <summary>
        /// The counters lie at multiples of this size (16 to 19 times 64, that is 1024, 1088, 1152
        /// and 1216), so each shared counter sits on its own 64-byte line after the header.
        /// </summary>
        private const int _cacheLineSize = 64;
        /// <summary>
        /// Each direction gets half a page, so the two buffers exactly fill the second page of the
        /// two-page map. With 4096-byte pages they are 2048 bytes each, at offsets 4096 and 6144,
        /// ending at 8192.
        /// </summary>
        private static readonly int _bufferSize = Environment.SystemPageSize / 2;

        /// <summary>
        /// Die Daten im MMF, die vom Prozess geschrieben werden.
        /// </summary>
        internal Span<byte> WriteRingBuffer => Memory.Slice(_writeRingBuffer.BufferOffset, _writeRingBuffer.BufferLength);

        /// <summary>
        /// Wird vom Prozess geschrieben.
        /// </summary>
        internal ref uint WriteProduced => ref CompatHelpers.ToUIntRef(Memory.Slice(_writeRingBuffer.ProducedOffset));

        /// <summary>
        /// Wird vom Prozess gelesen.
        /// </summary>
        internal ref uint WriteConsumed => ref CompatHelpers.ToUIntRef(Memory.Slice(_writeRingBuffer.ConsumedOffset));

        /// <summary>
        /// Die Daten im MMF, die vom Gegenstelle-Prozess geschrieben wurden, vom Prozess gelesen werden.
        /// </summary>
        internal Span<byte> ReadRingBuffer => Memory.Slice(_readRingBuffer.BufferOffset, _readRingBuffer.BufferLength);

        /// <summary>
        /// Wird von der Gegenstelle geschrieben.
        /// </summary>
        internal ref uint ReadProduced => ref CompatHelpers.ToUIntRef(Memory.Slice(_readRingBuffer.ProducedOffset));

        /// <summary>
        /// Wird vom Prozess geschrieben.
        /// </summary>
        internal ref uint ReadConsumed =>  ref CompatHelpers.ToUIntRef(Memory.Slice(_readRingBuffer.ConsumedOffset));

        /// <summary>
        /// Sends the whole segment, possibly in several chunks. RingBuffer.Write advances offset
        /// and shrinks count by ref until count reaches 0. Once cancellation is requested, the loop
        /// condition ends the method without an exception, and some of the data may be left
        /// unwritten.
        /// </summary>
        public async Task WriteAsync(ArraySegment<byte> toWrite, CancellationToken cancellationToken)
        {
            var writeBuffer = toWrite.Array!;
            var offset = toWrite.Offset;
            var count = toWrite.Count;

            while (!cancellationToken.IsCancellationRequested && count > 0)
            {
                // While the buffer is full, this waits on the produce event, which the reading
                // side sets after it has freed space.
                if (RingBuffer.IsFull(WriteRingBuffer, ref WriteProduced, ref WriteConsumed))
                {
                    await HandleHelpers.WaitOneAsync(_writeProduceHandle, cancellationToken);
                }

                if (RingBuffer.Write(WriteRingBuffer, ref WriteProduced, ref WriteConsumed, writeBuffer, ref offset, ref count))
                {
                    // Setting the consume event wakes a reader waiting for data. Because the event
                    // is auto-reset, a Set with no waiter stays signalled until the next wait, so
                    // the wake-up is not lost.
                    _writeConsumeHandle.Set();
                }
            }
        }

        /// <summary>
        /// Mirrors WriteAsync: the segment passed as toWrite is the destination, and it is filled
        /// until count reaches 0 or cancellation is requested.
        /// </summary>
        public async Task ReadExactlyAsync(ArraySegment<byte> toWrite, CancellationToken cancellationToken)
        {
            var writeBuffer = toWrite.Array!;
            var offset = toWrite.Offset;
            var count = toWrite.Count;

            while (!cancellationToken.IsCancellationRequested && count > 0)
            {
                // While the buffer is empty, this waits on the consume event, which the writing
                // side sets after it has added data.
                if (RingBuffer.IsEmpty(ref ReadProduced, ref ReadConsumed))
                {
                    await HandleHelpers.WaitOneAsync(_readConsumeHandle, cancellationToken);
                }

                if (RingBuffer.ReadExactly(ReadRingBuffer, ref ReadProduced, ref ReadConsumed, writeBuffer, ref offset, ref count))
                {
                    // Signals that space has been freed, waking a writer blocked because its
                    // buffer was full.
                    _readProduceHandle.Set();
                }
            }
        }

        /// <summary>
        /// A copy of the shared header taken in the constructor, so the offsets and handle values
        /// in use stay fixed afterwards.
        /// </summary>
        private Header _header;
        private readonly EventWaitHandle _writeConsumeHandle;
        private readonly EventWaitHandle _writeProduceHandle;
        private readonly EventWaitHandle _readConsumeHandle;
        private readonly EventWaitHandle _readProduceHandle;
        private readonly RingBufferHeader _writeRingBuffer;
        private readonly RingBufferHeader _readRingBuffer;
        private readonly SafeMemoryMappedFileHandle _mmf;
        private readonly SafeMemoryMappedViewHandle _view;
        private readonly int _viewSize;
        public Version ServiceProviderVersion => new(_header.ServiceProviderVersionMajor, _header.ServiceProviderVersionMinor, _header.ServiceProviderVersionBuild, _header.ServiceProviderVersionRevision);
        /// <summary>
        /// Rebuilt on each access from the view pointer. This is the bounds-checked Rpc.Span, so an
        /// offset outside the view makes Slice throw ArgumentException.
        /// </summary>
        internal unsafe Span<byte> Memory => new(_view.DangerousGetHandle().ToPointer(), _viewSize);

        internal SepMmf(SafeMemoryMappedFileHandle map, SafeMemoryMappedViewHandle view, EventWaitHandle sepPluginConsumeHandle, EventWaitHandle sepPluginProduceHandle, EventWaitHandle pluginSepConsumeHandle, EventWaitHandle pluginSepProduceHandle, bool isSep)
        {
            _mmf = map;
            _view = view;
            // checked throws OverflowException for a view larger than int.MaxValue bytes. The size
            // check comes before the header is read, so a too-short mapping is rejected first.
            _viewSize = checked((int)view.ByteLength);
            EnsureViewIsLargerThanHeader(_viewSize);
            _header = UnsafeGetHeaderRef(_view);
            EnsureHeaderVersionIsCompatible(ref _header);

            // A null handle means the event must come from the header value, as when Open passes
            // four nulls. The wrapper owns that raw value, so disposing it at the end of the block
            // closes the inherited handle and leaves only the non-inheritable duplicate.
            if (sepPluginConsumeHandle == null)
            {
                using var safeWaitHandle = new SafeWaitHandle(new IntPtr(_header.ServerPluginRingBuffer.ConsumeWaitHandle), true);

                sepPluginConsumeHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate(safeWaitHandle, HandleInheritability.None));
            }

            if (sepPluginProduceHandle == null)
            {
                using var safeWaitHandle = new SafeWaitHandle(new IntPtr(_header.ServerPluginRingBuffer.ProduceWaitHandle), true);

                sepPluginProduceHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate(safeWaitHandle, HandleInheritability.None));
            }

            if (pluginSepConsumeHandle == null)
            {
                using var safeWaitHandle = new SafeWaitHandle(new IntPtr(_header.PluginServerRingBuffer.ConsumeWaitHandle), true);

                pluginSepConsumeHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate(safeWaitHandle, HandleInheritability.None));
            }

            if (pluginSepProduceHandle == null)
            {
                using var safeWaitHandle = new SafeWaitHandle(new IntPtr(_header.PluginServerRingBuffer.ProduceWaitHandle), true);

                pluginSepProduceHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate(safeWaitHandle, HandleInheritability.None));
            }

            // The creator writes ServerPluginRingBuffer and reads PluginServerRingBuffer, and the
            // other side does the opposite. Events and buffers are assigned in matching pairs, so
            // one side's write events are the other side's read events.
            if (isSep)
            {
                _writeConsumeHandle = sepPluginConsumeHandle;
                _writeProduceHandle = sepPluginProduceHandle;
                _readConsumeHandle = pluginSepConsumeHandle;
                _readProduceHandle = pluginSepProduceHandle;
                _writeRingBuffer = _header.ServerPluginRingBuffer;
                _readRingBuffer = _header.PluginServerRingBuffer;
            }
            else
            {
                _readConsumeHandle = sepPluginConsumeHandle;
                _readProduceHandle = sepPluginProduceHandle;
                _writeConsumeHandle = pluginSepConsumeHandle;
                _writeProduceHandle = pluginSepProduceHandle;
                _writeRingBuffer = _header.PluginServerRingBuffer;
                _readRingBuffer = _header.ServerPluginRingBuffer;
            }
        }

        private void EnsureHeaderVersionIsCompatible(ref Header header)
        {
            // Only major version 1 is accepted, and the minor version is not checked: 1.5 passes,
            // while 0.x and 2.0 throw.
            if (header.HeaderVersionMajor < 1 || header.HeaderVersionMajor >= 2)
            {
                throw new ArgumentException("Plugin und Serviceprovider sind nicht kompatibel miteinander");
            }
        }

        private static unsafe void EnsureViewIsLargerThanHeader(int viewSize)
        {
            if (sizeof(Header) > viewSize)
            {
                throw new ArgumentException("Memory Mapped File zu kurz.");
            }
        }

        public static InheritableHandles CreateNew(Version sepVersion, out SepMmf sepMmf)
        {
            // The map is two pages: the first holds the header and counters, the second the two
            // ring buffers.
            var map = HandleHelpers.CreateNewMap((uint)(Environment.SystemPageSize * 2));
            var view = HandleHelpers.CreateView(map);

            var sepConsumePluginEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            var sepProducePluginEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            var pluginConsumeSepEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            var pluginProduceSepEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            // The raw handle values of these objects are stored in the header. An inheriting child
            // process receives them with the same values, which lets Open rebuild the events from
            // the header.
            var inheritableHandles = new InheritableHandles(map, sepConsumePluginEventWaitHandle, sepProducePluginEventWaitHandle, pluginConsumeSepEventWaitHandle, pluginProduceSepEventWaitHandle);

            // Initialize
            UnsafeGetHeaderRef(view) = new Header
            {
                HeaderVersionMajor = 1,
                HeaderVersionMinor = 0,

                ServiceProviderVersionMajor = sepVersion.Major,
                ServiceProviderVersionMinor = sepVersion.Minor,
                ServiceProviderVersionBuild = sepVersion.Build,
                ServiceProviderVersionRevision = sepVersion.Revision,

                // vom Prozess geschrieben
                ServerPluginRingBuffer = new()
                {
                    BufferOffset = Environment.SystemPageSize,
                    BufferLength = _bufferSize,
                    ConsumedOffset = _cacheLineSize * 16,
                    ProducedOffset = _cacheLineSize * 17,
                    ConsumeWaitHandle = inheritableHandles.SepPluginConsumeHandle.DangerousGetHandle().ToInt64(),
                    ProduceWaitHandle = inheritableHandles.SepPluginProduceHandle.DangerousGetHandle().ToInt64(),
                },

                // von Gegenstelle geschrieben, von Prozess gelesen
                PluginServerRingBuffer = new()
                {
                    BufferOffset = Environment.SystemPageSize + _bufferSize,
                    BufferLength = _bufferSize,
                    ConsumedOffset = _cacheLineSize * 18,
                    ProducedOffset = _cacheLineSize * 19,
                    ConsumeWaitHandle = inheritableHandles.PluginSepConsumeHandle.DangerousGetHandle().ToInt64(),
                    ProduceWaitHandle = inheritableHandles.PluginSepProduceHandle.DangerousGetHandle().ToInt64()
                }
            };

            // The creating process takes the side where isSep is true.
            sepMmf = new SepMmf(map, view, sepConsumePluginEventWaitHandle, sepProducePluginEventWaitHandle, pluginConsumeSepEventWaitHandle, pluginProduceSepEventWaitHandle, true);

            return inheritableHandles;
        }

        /// <summary>
        /// Builds both ends in one process. Both SepMmf instances are given non-null events, so the
        /// zero handle values in this header are never read.
        /// </summary>
        internal static TwoMmf CreateForTest(Version sepVersion)
        {
            var map = HandleHelpers.CreateNewMap((uint)(Environment.SystemPageSize * 2));
            var view = HandleHelpers.CreateView(map);

            var sepConsumePluginEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            var sepProducePluginEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            var pluginConsumeSepEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            var pluginProduceSepEventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset);

            // Initialize
            UnsafeGetHeaderRef(view) = new Header
            {
                HeaderVersionMajor = 1,
                HeaderVersionMinor = 0,

                ServiceProviderVersionMajor = sepVersion.Major,
                ServiceProviderVersionMinor = sepVersion.Minor,
                ServiceProviderVersionBuild = sepVersion.Build,
                ServiceProviderVersionRevision = sepVersion.Revision,

                // vom Prozess geschrieben
                ServerPluginRingBuffer = new()
                {
                    BufferOffset = Environment.SystemPageSize,
                    BufferLength = _bufferSize,
                    ConsumedOffset = _cacheLineSize * 16,
                    ProducedOffset = _cacheLineSize * 17,
                    ConsumeWaitHandle = 0,
                    ProduceWaitHandle = 0,
                },

                // von Gegenstelle geschrieben, von Prozess gelesen
                PluginServerRingBuffer = new()
                {
                    BufferOffset = Environment.SystemPageSize + _bufferSize,
                    BufferLength = _bufferSize,
                    ConsumedOffset = _cacheLineSize * 18,
                    ProducedOffset = _cacheLineSize * 19,
                    ConsumeWaitHandle = 0,
                    ProduceWaitHandle = 0
                }
            };

            var sepProcess = new SepMmf(map, view, sepConsumePluginEventWaitHandle, sepProducePluginEventWaitHandle, pluginConsumeSepEventWaitHandle, pluginProduceSepEventWaitHandle, true);


            // Duplicating the map and events gives the second instance handles of its own, so
            // disposing TwoMmf closes each handle exactly once.
            var newMap = HandleHelpers.Duplicate(map, HandleInheritability.None);
            var newView = HandleHelpers.CreateView(newMap);
            var newSepConsumePluginEventWaitHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate((WaitHandle)sepConsumePluginEventWaitHandle, HandleInheritability.None));
            var newSepProducePluginEventWaitHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate((WaitHandle)sepProducePluginEventWaitHandle, HandleInheritability.None));
            var newPluginConsumeSepEventWaitHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate((WaitHandle)pluginConsumeSepEventWaitHandle, HandleInheritability.None));
            var newPluginPluginProduceSepEventWaitHandle = HandleHelpers.ToEventWaitHandle(HandleHelpers.Duplicate((WaitHandle)pluginProduceSepEventWaitHandle, HandleInheritability.None));
            var plugin = new SepMmf(newMap, newView, newSepConsumePluginEventWaitHandle, newSepProducePluginEventWaitHandle, newPluginConsumeSepEventWaitHandle, newPluginPluginProduceSepEventWaitHandle, false);

            return new TwoMmf(sepProcess, plugin);
        }

        /// <summary>
        /// The other process's entry point: it passes null for every event, so all four come from
        /// the handle values in the header.
        /// </summary>
        public static SepMmf Open(IntPtr inheritedMap)
        {
            var map = HandleHelpers.DuplicateSafeMemoryMappedFileHandle(inheritedMap, HandleInheritability.None, true);
            var view = HandleHelpers.CreateView(map);
            return new SepMmf(map, view, null, null, null, null, false);
        }

        /// <summary>
        /// The view is released before the map handle it was created from, then all four events are
        /// released.
        /// </summary>
        public void Dispose()
        {
            _view.Dispose();
            _mmf.Dispose();
            _writeConsumeHandle.Dispose();
            _writeProduceHandle.Dispose();
            _readConsumeHandle.Dispose();
            _readProduceHandle.Dispose();
        }

        /// <summary>
        /// This layout is shared byte for byte by both processes, so changing the order or types of
        /// its fields breaks any peer that still checks only for major version 1.
        /// </summary>
        private struct Header
        {
            /// <summary>
            /// Major-Version des Datei-Aufbaus. Bei Kompatibilität bleibt die Zahl gleich.
            /// </summary>
            public int HeaderVersionMajor { get; set; }
            /// <summary>
            /// Minor-Version des Datei-Aufbaus. Darf sich auch bei Kompatibilität ändern, z.B., wenn Proxy bereits in 1.1 eingeführt wird.
            /// </summary>
            public int HeaderVersionMinor { get; set; }

            public int ServiceProviderVersionMajor { get; set; }
            public int ServiceProviderVersionMinor { get; set; }
            public int ServiceProviderVersionBuild { get; set; }
            public int ServiceProviderVersionRevision { get; set; }
            public RingBufferHeader ServerPluginRingBuffer { get; set; }
            public RingBufferHeader PluginServerRingBuffer { get; set; }
        }

        /// <summary>
        /// The offsets are byte positions from the start of the view. The handles are stored as
        /// long so the field has one fixed size whatever the process's pointer size.
        /// </summary>
        private struct RingBufferHeader
        {
            public int BufferOffset { get; set; }
            public int BufferLength { get; set; }
            public int ConsumedOffset { get; set; }
            public int ProducedOffset { get; set; }
            public long ConsumeWaitHandle { get; set; }
            public long ProduceWaitHandle { get; set; }
        }

        /// <summary>
        /// Holds both ends created by CreateForTest so they can be disposed together.
        /// </summary>
        internal sealed class TwoMmf : IDisposable
        {
            public TwoMmf(SepMmf sepMmf, SepMmf pluginMmf)
            {
                SepMmf = sepMmf;
                PluginMmf = pluginMmf;
            }

            public SepMmf SepMmf { get; }
            public SepMmf PluginMmf { get; }

            public void Dispose()
            {
                SepMmf.Dispose();
                PluginMmf.Dispose();
            }
        }
    }
}
