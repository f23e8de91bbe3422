/*
 * Wraps an AudioStream that may still be downloading as a media source that readers can block on,
 * decode from and seek in. Setting InUse to true claims the stream: it turns on KeepAlive and
 * subscribes to download progress, whose handler signals an AutoResetEvent. The WaitForData loops
 * block on that event until enough bytes have arrived, raising begin, progress and end events for
 * observers. The first overload also drives an IBufferAlgorithm that can change the byte target
 * while waiting. The read methods decode big-endian integers and byte strings and keep BytesRead
 * in step, and Seek maps milliseconds to a proportional byte offset.
 */
using System;
using System.IO;
using System.Threading;

using Hyena;

using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Player {
    public class AudioStreamMediaSource : IMediaSource
    {
        private const string TAG = "AudioStreamMediaSource";

        public event Action<AudioStream> WaitForStreamProgressBegin;
        public event Action<AudioStream> WaitForStreamProgressUpdate;
        public event Action<AudioStream, WaitStatus> WaitForStreamProgressEnd;

        public event Action<AudioStream> StreamSeekingOnline;

        public bool WaitForStreamLoad {get; set;}
        /// <summary>
        /// True only while a load is awaited and nothing has downloaded yet; any change of InUse
        /// state clears WaitForStreamLoad.
        /// </summary>
        public bool IsWaitingForStreamToLoad {
            get { return (WaitForStreamLoad && IsValid && this.audio_stream.Length == 0); }
        }

        public bool IsValid {
            get { return audio_stream != null && !audio_stream.IsDisposed; }
        }

        /// <summary>
        /// Bytes downloaded so far, or 0 when the stream is null or disposed.
        /// </summary>
        public long CurrDataSize {
            get { return (IsValid ? this.audio_stream.Length : 0); }
        }

        private bool in_use = false;
        /// <summary>
        /// Without a stream or track, track_duration_msec stays 0, so the buffer algorithm is later
        /// told the remaining time is minus the current position. Convert.ToInt64 rounds the
        /// duration, e.g. 183000.6 ms becomes 183001.
        /// </summary>
        public AudioStreamMediaSource(AudioStream stream, IBufferAlgorithm bufferAlgorithm)
        {
            this.Stream = stream;
            this.stream_progress = new AutoResetEvent(false);
            this.buffer_size_calc = bufferAlgorithm;

            if (this.Stream != null && this.Stream.Track != null) {
                this.track_duration_msec = Convert.ToInt64(this.Duration);
            } else {
                Hyena.Log.Error(TAG, "Unable to retrieve Audio Stream duration needed to configure IBufferAlgorithm for stream {0}", Stream);
            }

            this.BytesRead = 0;

        }

        /// <summary>
        /// Set to 1 by CancelWait and swapped back to 0 by a wait loop that sees it, so one cancel
        /// ends one wait. A cancel arriving when no wait is pending stays set until a later wait
        /// checks it.
        /// </summary>
        private int cancelled = 0;
        private long track_duration_msec = 0;
        #region Security Critical
        private AudioStream audio_stream = null;
        public AudioStream Stream {
            get { return this.audio_stream; }
            // Replacing the stream also marks it unclaimed.
            private set {
                this.audio_stream = value;
                this.in_use = false;
            }
        }
        #endregion Security Critical

        public ulong BytesRead { get; private set; }

        public double Duration {
            get { return (this.audio_stream != null && this.audio_stream.Track != null ? this.audio_stream.Track.Duration.TotalMilliseconds : 0); }
        }

        #region Thread Critical Section
        private readonly object monitor = new object();

        private AutoResetEvent stream_progress = null;
        private IBufferAlgorithm buffer_size_calc = null;

        /// <summary>
        /// Claiming requires the stream to be neither claimed here nor already kept alive, or
        /// AlreadyInUseException is thrown; releasing an unclaimed source does nothing. Either
        /// value throws InvalidStreamException when the stream is null or disposed. Only an actual
        /// change of state updates in_use and clears WaitForStreamLoad.
        /// </summary>
        public bool InUse {
            get {
                lock(this.monitor) {
                    return this.in_use;
                }
            }
            set {
                bool notifyUpdatedMediaType = false;

                lock(this.monitor) {
                    if (IsValid) {
                        if (value) {
                            if (!this.in_use && !this.audio_stream.KeepAlive) {
                                this.audio_stream.KeepAlive = true;
                                this.audio_stream.DownloadProgress += OnStreamDownloadProgress;
                                notifyUpdatedMediaType = true;
                            } else {
                                throw new AlreadyInUseException("AudioStreamMediaSource is already in use");
                            }
                        } else {
                            if (this.in_use) {
                                this.audio_stream.DownloadProgress -= OnStreamDownloadProgress;
                                this.audio_stream.KeepAlive = false;
                                notifyUpdatedMediaType = true;
                            }
                        }

                        if (notifyUpdatedMediaType) {
                            // update end state
                            this.in_use = value;


                            this.WaitForStreamLoad = false;
                        }
                    } else {
                        throw new InvalidStreamException("AudioStreamMediaSource's AudioStream is either null or is diposed");
                    }
                }
            }
        }
        #endregion Thread Critical Section

        public bool IsFullyConsumed {
            get {
                return IsValid && this.audio_stream.IsFullyConsumed;
            }
        }

        /// <summary>
        /// Drops the keep-alive if the source is collected while still claimed.
        /// </summary>
        ~AudioStreamMediaSource()
        {
            if (this.in_use && IsValid)
                this.audio_stream.KeepAlive = false;
        }

        /// <summary>
        /// A plain write, picked up by the atomic compare-and-swap in either WaitForData loop.
        /// </summary>
        public void CancelWait()
        {
            this.cancelled = 1;
        }

        /// <summary>
        /// Loops while the stream is valid, not fully loaded, shorter than the current byte target
        /// and not cancelled. The first pass configures the buffer algorithm with the requested
        /// bytes, the bit rate and the remaining track time. Each pass waits up to waitLimitMsec
        /// for one download signal; a missed signal stops the algorithm, ends any shown wait as
        /// TimedOut and returns TimedOut. A stream that becomes invalid or fully loaded ends the
        /// loop with Success, even below the target.
        /// </summary>
        public WaitStatus WaitForData(long currPosMsec, long bytes, int bitRate, int waitLimitMsec, int safeReadWaitMsec)
        {
            bool first_wait = false;
            long min_bytes = bytes;
            bool was_cancelled = false;
            ICancelable schedule = null;

            // The cancel flag is consumed only when every earlier term still calls for waiting,
            // since && stops at the first false term.
            while (IsValid && !this.audio_stream.IsFullyLoaded && this.audio_stream.Length < min_bytes && !(was_cancelled = (Interlocked.CompareExchange(ref cancelled, 0, 1) == 1))) {
                if (!first_wait) {
                    first_wait = true;

                    buffer_size_calc.Configure(bytes, bitRate);
                    buffer_size_calc.WaitStart(track_duration_msec - currPosMsec, this.audio_stream.Length);

                    // IR happens too frequently to trigger computing buffer, 500 msec is relatively too close, so we treat that as a continuous scrub-wait situation
                    if (!waiting_for_stream_progress) {
                        // Under 500 the begin is raised at once; otherwise it is scheduled, e.g.
                        // with 1000 it is raised only if the wait is still running after one
                        // second.
                        if (safeReadWaitMsec < MIN_SAFE_READ_WAIT) {
                            NotifyWaitBegin(this.audio_stream);
                        } else {
                            schedule = Future.ScheduleOnce(TimeSpan.FromMilliseconds(safeReadWaitMsec), () => NotifyWaitBegin(this.audio_stream), null);
                        }
                    }
                } else {
                    if (waiting_for_stream_progress) {
                        NotifyWaitProgress(this.audio_stream);
                    }
                }

                if (!stream_progress.WaitOne(waitLimitMsec)) {
                    buffer_size_calc.WaitStop(this.audio_stream.Length);

                    if (waiting_for_stream_progress) {
                        NotifyWaitEnd(this.audio_stream, WaitStatus.TimedOut);
                    }

                    if (schedule != null) {
                        schedule.Cancel();
                    }

                    return WaitStatus.TimedOut;
                }

                // The algorithm may move the target away from the requested bytes after each
                // download signal.
                min_bytes = buffer_size_calc.WaitProgress(this.audio_stream.Length);
            }

            WaitStatus status = (was_cancelled ? WaitStatus.Cancelled : WaitStatus.Success);

            if (first_wait) {
                buffer_size_calc.WaitStop(this.audio_stream.Length);
            }

            // The end is raised only when safeReadWaitMsec exceeds 2000. Otherwise the waiting
            // flag stays set, so the next call skips the begin and sends progress instead, and
            // successive reads appear as one wait. For example, calls with 0 raise one begin and
            // no end until a call with 3000 returns or a wait times out.
            if (waiting_for_stream_progress && safeReadWaitMsec > MIN_SAFE_READ_WAIT_RESUME) {
                NotifyWaitEnd(this.audio_stream, status);
            }

            // Cancels a begin still pending so it cannot fire after the data has arrived.
            if (schedule != null) {
                schedule.Cancel();
            }

            return status;
        }

        /// <summary>
        /// Simpler wait with no buffer algorithm or scheduling: a begin is requested on the first
        /// pass, progress on later passes, and the end whenever it waited at all. Conditions are
        /// checked at the top of each pass, and an invalid stream ends the loop with Success.
        /// </summary>
        public WaitStatus WaitForData(long bytes, int waitLimitMsec)
        {
            bool first_wait = false;
            bool was_cancelled = false;

            for (; IsValid; ) {
                if (this.audio_stream.IsFullyLoaded || this.audio_stream.Length >= bytes || (was_cancelled = (Interlocked.CompareExchange(ref cancelled, 0, 1) == 1))) {
                    break;
                }

                if (!first_wait) {
                    first_wait = true;

                    NotifyWaitBegin(this.audio_stream);
                } else {
                    NotifyWaitProgress(this.audio_stream);
                }

                if (!stream_progress.WaitOne(waitLimitMsec)) {
                    NotifyWaitEnd(this.audio_stream, WaitStatus.TimedOut);
                    return WaitStatus.TimedOut;
                }
            }

            WaitStatus status = (was_cancelled ? WaitStatus.Cancelled : WaitStatus.Success);
            if (first_wait) {
                NotifyWaitEnd(this.audio_stream, status);
            }

            return status;
        }

        #region IDataFormatReader
        /// <summary>
        /// Returns -1 at end of stream and counts only bytes actually read.
        /// </summary>
        public int ReadByteAsInt()
        {
            int val = this.audio_stream.ReadByte();
            if (val != -1)
                this.BytesRead++;

            return val;
        }

        public int ReadBytes(byte[] buffer, int offset, int count)
        {
            int read = this.audio_stream.Read(buffer, offset, count);
            this.BytesRead += Convert.ToUInt64(read);
            return read;
        }

        private byte[] byte_buffer = null;
        /// <summary>
        /// Decodes size bytes (1 to 4) as a big-endian unsigned value, e.g. bytes 0x01 0x02 with
        /// size 2 give 0x0102, which is 258. byte_buffer is reused and only grows. A short read of
        /// at least one byte throws InsufficientBytesException without adding to BytesRead, and a
        /// read of zero bytes returns 0. A full read of any other size throws
        /// UnsupportedSizeException.
        /// </summary>
        private uint ReadPrimative(int size)
        {
            // Grow the byte_buffer if it is too small for the requested size.
            if (this.byte_buffer == null || this.byte_buffer.Length < size) {
                this.byte_buffer = new byte[size];
            }

            // Get the integral representation of the bytes read.

            uint ret = 0;
            int read = 0;
            if ((read = this.audio_stream.Read(this.byte_buffer, 0, size)) == size) {
                switch (size) {
                    case 1:
                        ret = ((uint)this.byte_buffer[0]) << 0;
                        break;
                    case 2:
                        ret = ((uint)this.byte_buffer[0]) << 8 |
                              ((uint)this.byte_buffer[1]) << 0;
                        break;
                    case 3:
                        ret = ((uint)this.byte_buffer[0]) << 16 |
                              ((uint)this.byte_buffer[1]) << 8  |
                              ((uint)this.byte_buffer[2]) << 0;
                        break;
                    case 4:
                        ret = ((uint)this.byte_buffer[0]) << 24 |
                              ((uint)this.byte_buffer[1]) << 16 |
                              ((uint)this.byte_buffer[2]) << 8  |
                              ((uint)this.byte_buffer[3]) << 0;
                        break;
                    default:
                        throw new UnsupportedSizeException(string.Format("Requested size is {0}, size must be <= 4", size));
                }
            } else if (read > 0) {
                throw new InsufficientBytesException(string.Format("Expected to read {0} bytes but only read {1} bytes", size, read));
            }

            this.BytesRead += Convert.ToUInt64(read);
            return ret;
        }

        /// <summary>
        /// A one-byte value always fits, so the conversion cannot overflow; end of stream yields 0,
        /// the same as a zero byte.
        /// </summary>
        public byte ReadByte()
        {
            byte data = 0;
            try {
                data = Convert.ToByte(ReadPrimative(1));
            } catch (OverflowException ex) {
                Hyena.Log.Error(TAG, "OverflowException caught: {0}", ex);
            }

            return data;
        }

        /// <summary>
        /// Reads two big-endian bytes; end of stream yields 0.
        /// </summary>
        public ushort ReadUShort()
        {
            ushort data = 0;
            try {
                data = Convert.ToUInt16(ReadPrimative(2));
            } catch (OverflowException ex) {
                Hyena.Log.Error(TAG, "OverflowException caught: {0}", ex);
            }

            return data;
        }

        /// <summary>
        /// size picks the width, 1 to 4 bytes, e.g. 3 for a 24-bit field; exceptions from
        /// ReadPrimative propagate.
        /// </summary>
        public uint ReadUInt(int size = 4)
        {
            return ReadPrimative(size);
        }

        /// <summary>
        /// Handles eight bytes with its own buffer check, since ReadPrimative stops at four; a read
        /// of zero bytes returns 0.
        /// </summary>
        public ulong ReadULong()
        {
            ulong data = 0;

            if (this.byte_buffer == null || this.byte_buffer.Length < 8) {
                this.byte_buffer = new byte[8];
            }

            try {
                int read = 0;
                // Big-endian 64-bit value; a short read throws instead of decoding partial bytes.
                if ((read = this.audio_stream.Read(this.byte_buffer, 0, 8)) == 8) {
                    data = ((ulong)this.byte_buffer[0]) << 56 | // high bits
                           ((ulong)this.byte_buffer[1]) << 48 |
                           ((ulong)this.byte_buffer[2]) << 40 |
                           ((ulong)this.byte_buffer[3]) << 32 |
                           ((ulong)this.byte_buffer[4]) << 24 |
                           ((ulong)this.byte_buffer[5]) << 16 |
                           ((ulong)this.byte_buffer[6]) << 8  |
                           ((ulong)this.byte_buffer[7]) << 0; //  low bits
                } else if (read > 0) {
                    throw new InsufficientBytesException(string.Format("Expected to read {0} bytes but only read {1} bytes", 8, read));
                }

                this.BytesRead += Convert.ToUInt64(read);
            } catch (OverflowException ex) {
                Hyena.Log.Error(TAG, "OverflowException caught: {0}", ex);
            }

            return data;
        }

        /// <summary>
        /// Maps each byte to the char with the same code. Once at least one byte is read, the
        /// string always has size characters, and unread positions keep zero bytes and become '\0'.
        /// Any exception, such as a size too large for Convert.ToInt32, is logged and an empty
        /// string is returned.
        /// </summary>
        public string ReadString(uint size)
        {
            string data = string.Empty;

            try {
                byte[] bytes = new byte[size];
                char[] chars = new char[size];

                int read = 0;
                if ((read = this.audio_stream.Read(bytes, 0, Convert.ToInt32(size))) > 0) {
                    for (ulong i = 0; i < size; i++) {
                        chars[i] = Convert.ToChar(bytes[i]);
                    }

                    data = new string(chars);
                }

                this.BytesRead += Convert.ToUInt64(read);
            } catch (Exception ex) {
                Hyena.Log.Error(TAG, "Exception caught: {0}", ex);
            }

            return data;
        }

        /// <summary>
        /// SeekingOnline is subscribed only for the length of this seek, so StreamSeekingOnline is
        /// relayed just for seeks made here. BytesRead grows by offset itself, whatever the origin,
        /// and the stream's new position is returned.
        /// </summary>
        public ulong SeekBytes(ulong offset, SeekOrigin origin)
        {
            if (IsValid) {
                this.Stream.SeekingOnline += OnStreamSeekingOnline;
                ulong ret = Convert.ToUInt64(this.Stream.Seek(Convert.ToInt64(offset), origin));
                this.Stream.SeekingOnline -= OnStreamSeekingOnline;
                this.BytesRead += offset;

                return ret;
            }

            throw new InvalidStreamException("AudioStreamMediaSource's AudioStream is either null or is diposed");
        }

        /// <summary>
        /// Maps time to bytes by the fraction of the duration, e.g. 50000 ms into a 200000 ms track
        /// of 4000000 bytes seeks to offset 1000000 from origin. Returns msec on success, or -1
        /// after logging when the duration is not positive.
        /// </summary>
        public int Seek(int msec, SeekOrigin origin)
        {
            if (IsValid) {
                int ret = -1;
                double duration_msec = this.Duration;
                if (duration_msec > 0) {
                    long offset = Convert.ToInt64(this.audio_stream.TotalLength * (msec / duration_msec));
                    this.Stream.SeekingOnline += OnStreamSeekingOnline;
                    this.Stream.Seek(offset, origin);
                    this.Stream.SeekingOnline -= OnStreamSeekingOnline;
                    ret = msec;
                } else {
                    Hyena.Log.Error(TAG, "Fail to Seek({0} msec), stream track duration is <= 0, duration is {1}",
                                    msec, duration_msec);
                }

                return ret;
            }

            throw new InvalidStreamException("AudioStreamMediaSource's AudioStream is either null or is diposed");
        }
        #endregion IDataFormatReader

        /// <summary>
        /// The AutoResetEvent releases one waiter per signal, and a signal set while nobody waits
        /// stays set for the next WaitOne.
        /// </summary>
        private void OnStreamDownloadProgress(AudioStream stream)
        {
            this.stream_progress.Set();
        }

        /// <summary>
        /// Writes straight to the stream, so a stream must be set.
        /// </summary>
        public void UpdateMediaInfo(MediaType type, int bitrate)
        {
            this.Stream.ActualType = type;
            this.Stream.ActualBitrate = bitrate;
        }

        /// <summary>
        /// Raises the begin only once per wait; later calls do nothing until NotifyWaitEnd clears
        /// the flag.
        /// </summary>
        private void NotifyWaitBegin(AudioStream stream)
        {
            if (!this.waiting_for_stream_progress) {
                this.waiting_for_stream_progress = true;

                if (this.WaitForStreamProgressBegin != null) {
                    this.WaitForStreamProgressBegin(stream);
                }
            }
        }

        /// <summary>
        /// Kept across WaitForData calls, so a wait announced by one call can be continued or ended
        /// by another.
        /// </summary>
        private bool waiting_for_stream_progress = false;
        private void NotifyWaitProgress(AudioStream stream)
        {
            if (this.waiting_for_stream_progress) {
                if (this.WaitForStreamProgressUpdate != null) {
                    this.WaitForStreamProgressUpdate(stream);
                }
            }
        }

        /// <summary>
        /// Millisecond thresholds for safeReadWaitMsec: the begin delay and the end cut-off used in
        /// WaitForData.
        /// </summary>
        private const int MIN_SAFE_READ_WAIT = 500;
        private const int MIN_SAFE_READ_WAIT_RESUME = 2000;
        private void NotifyWaitEnd(AudioStream stream, WaitStatus status)
        {
            if (this.waiting_for_stream_progress) {
                this.waiting_for_stream_progress = false;

                if (this.WaitForStreamProgressEnd != null) {
                    this.WaitForStreamProgressEnd(stream, status);
                }
            }
        }

        /// <summary>
        /// Relays the stream's seek-online notice to this source's subscribers.
        /// </summary>
        private void OnStreamSeekingOnline(AudioStream stream)
        {
            if (this.StreamSeekingOnline != null) {
                this.StreamSeekingOnline(stream);
            }
        }
    }
}
