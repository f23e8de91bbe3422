/*
 * Feeds a track's audio bytes into a ring buffer that readers consume as a seekable stream, taking
 * them from an offline store when it can serve the key and from an HTTP download otherwise. Start
 * calls Load once. On the offline path a thread-pool loop copies the store's stream into the
 * buffer and then waits on offline_wait for a replacement stream. On the online path playback info
 * is fetched with retries, then an AudioStreamClient is opened whose body chunks go through
 * CommitToRingBuffer, and disconnects resume from BytesBuffered with a Range header, up to five
 * reconnects. Seeks inside the buffered window move the read position, and other seeks swap in a
 * new offline stream or restart the download at the target byte, with most shared state changed
 * under monitor and progress, length, readiness and failures reported through events.
 */
using System;
using System.IO;
using System.Net;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Security.Cryptography;
using Hyena;
using Hyena.Data;
using Hyena.Net.Http;
using Hyena.Collections;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Reading is left to the base RingBufferStream over Buffer; this class writes into Buffer,
    /// moves its read position during seeks and clears it when the source changes.
    /// </summary>
    public class AudioStream : RingBufferStream
    {
        private const string TAG = "AudioStream";

        /// <summary>
        /// May be null, in which case Load always streams online.
        /// </summary>
        private IOfflineAudio offline_audio;
        /// <summary>
        /// The client for the current online attempt; each new attempt or online seek unhooks the
        /// previous one so its late callbacks are ignored.
        /// </summary>
        private AudioStreamClient http_client;
        private TrackPlaybackInfo playback_info;
        /// <summary>
        /// Non-null while playing from the offline store. The worker reads whatever is stored here,
        /// Seek checks it to choose the offline path, and a failed offline seek sets it to null to
        /// switch to online streaming.
        /// </summary>
        private Stream offline_stream;
        /// <summary>
        /// Counts KeepAlive requests rather than holding a flag, so nested holders each have to
        /// release.
        /// </summary>
        private int keep_alive_count;

        /// <summary>
        /// The offline worker blocks on this after finishing a stream; SeekOffline, a failed
        /// offline seek and Dispose set it to wake the worker, and it becomes null once the worker
        /// exits or the stream is disposed.
        /// </summary>
        private AutoResetEvent offline_wait = new AutoResetEvent(false);
        /// <summary>
        /// Guards http_client, offline_stream, offline_wait and the byte counters shared between
        /// the caller's thread, HTTP callbacks and the offline worker.
        /// </summary>
        private object monitor = new object();

        /// <summary>
        /// rangeRequest is an HTTP Range value such as "bytes=N-"; when given, the response is
        /// treated as partial content and seeking is refused.
        /// </summary>
        public AudioStream(IOfflineAudio store, PlaybackKey key, BlockingRingBuffer buffer, string rangeRequest = null) : base(buffer)
        {
            offline_audio = store;
            PlaybackKey = key;
            RangeRequest = rangeRequest;

            // Placeholders until a playback info response or an offline load fills in the real
            // values.
            ResponseType = MediaType.MP3;
            ResponseQuality = StreamQuality.Unknown;
            ActualType = MediaType.Unknown;
            ActualBitrate = 0;
            // Stays at this value on the online path until the first attempt's response arrives.
            StatusCode = HttpStatusCode.InternalServerError;
        }

        #region Public Events

        public event Action<AudioStream> Ready;
        public event Action<AudioStream> FullyLoaded;
        public event Action<AudioStream> LengthChanged;
        public event Action<AudioStream> DownloadProgress;
        public event Action<AudioStream> Closing;
        public event Action<AudioStream> SeekingOnline;
        public event Action<AudioStream, TrackPlaybackInfoError, Exception> Error;
        public event Action<TrackPlaybackInfo> PlaybackInfoReady;

        #endregion

        #region Public Properties

        public PlaybackKey PlaybackKey { get; private set; }
        public Uri StreamUri { get; private set; }
        public int StreamAttempt { get; private set; }
        public string RangeRequest { get; private set; }
        public bool Started { get; private set; }
        public bool IsReady { get; private set; }

        /// <summary>
        /// Example: setting true twice then false once leaves the count at 1, so KeepAlive is still
        /// true; setting false at zero has no effect.
        /// </summary>
        public bool KeepAlive {
            get { return keep_alive_count > 0; }
            set {
                if (value) {
                    keep_alive_count++;
                } else if (keep_alive_count > 0) {
                    keep_alive_count--;
                }
            }
        }

        public string ContentRange { get; private set; }
        public HttpStatusCode StatusCode { get; private set; }
        public long BytesBuffered { get; private set; }
        public long TotalLength { get; private set; }
        public virtual string RequestType { get; private set; }
        public MediaType ResponseType { get; private set; }
        public StreamQuality ResponseQuality { get; private set; }
        public MediaType ActualType { get; set; }
        public int ActualBitrate { get; set; }
        public StreamQuality RequestedQuality { get; private set; }

        public bool IsManualPlay {
            get { return playback_info != null && playback_info.IsManualPlay; }
        }

        public bool IsOfflineStreamable {
            get { return playback_info != null && playback_info.IsOfflineStreamable; }
        }

        public Track Track {
            get { return playback_info == null ? null : playback_info.Track; }
        }

        /// <summary>
        /// Example: 2500 buffered of 10000 total gives 0.25; an unknown length of 0 gives 0.0
        /// rather than dividing by zero.
        /// </summary>
        public double PercentDownloaded {
            get { return TotalLength > 0 ? (double)BytesBuffered / (double)TotalLength : 0.0; }
        }

        /// <summary>
        /// Requires a known, nonzero length, so an empty or not yet sized stream never counts as
        /// loaded.
        /// </summary>
        public bool IsFullyLoaded {
            get { return TotalLength == BytesBuffered && TotalLength > 0; }
        }

        /// <summary>
        /// Compares the base class read Position against TotalLength, also requiring a nonzero
        /// length.
        /// </summary>
        public override bool IsFullyConsumed {
            get { return TotalLength == Position && TotalLength > 0; }
        }

        #endregion

        /// <summary>
        /// Calls after the first are ignored, so loading happens once; Seek refuses to run until
        /// Started is set here.
        /// </summary>
        public void Start(StreamQuality quality, bool manualPlay)
        {
            if (Started) {
                return;
            }

            Started = true;
            Load(quality, manualPlay);
        }

        /// <summary>
        /// Only the first explicit dispose does work; finalizer calls return at once.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (IsDisposed || !disposing) {
                return;
            }

            AudioStreamClient client;
            Stream stream;

            // The shared fields are taken and nulled together under the lock so the worker and
            // callbacks see either the old values or null. Unhooking the client makes its later
            // callbacks return, and setting the wait handle releases a worker blocked after its
            // last read.
            lock (monitor) {
                client = http_client;
                var reset = offline_wait;
                stream = offline_stream;

                http_client = null;
                offline_wait = null;
                offline_stream = null;

                if (client != null) {
                    client.Unhook();
                }

                if (reset != null) {
                    reset.Set();
                }
            }

            // Closing the client and disposing the offline stream happen outside the lock so their
            // own callbacks cannot deadlock against monitor.
            if (client != null) {
                client.Close();
            }

            if (stream != null) {
                stream.Dispose();
            }

            base.Dispose(disposing);
        }

        public void NotifyClose()
        {
            OnStreamClosing();
        }

        public override string ToString()
        {
            // The hash code tells apart several streams opened for the same key in the log lines
            // that include this text.
            return String.Format("Stream:{0}@{1}", PlaybackKey, GetHashCode());
        }

        #region Private Events

        /// <summary>
        /// Each raiser copies the event to a local first so an unsubscribe between the null check
        /// and the call cannot leave it null.
        /// </summary>
        private void OnPlaybackInfoReady()
        {
            var handler = PlaybackInfoReady;
            if (handler != null) {
                handler(playback_info);
            }
        }

        private void OnStreamLengthChanged()
        {
            var handler = LengthChanged;
            if (handler != null) {
                handler(this);
            }
        }

        private void OnStreamReady()
        {
            var handler = Ready;
            if (handler != null) {
                handler(this);
            }
        }

        private void OnStreamFullyLoaded()
        {
            var handler = FullyLoaded;
            if (handler != null) {
                handler(this);
            }
        }

        private void OnStreamError(TrackPlaybackInfoError error, Exception exception = null)
        {
            var handler = Error;
            if (handler != null) {
                handler(this, error, exception);
            }
        }

        private void OnStreamDownloadProgress()
        {
            var handler = DownloadProgress;
            if (handler != null) {
                handler(this);
            }
        }

        private void OnStreamClosing()
        {
            var handler = Closing;
            if (handler != null) {
                handler(this);
            }
        }

        private void OnSeekingOnline()
        {
            var handler = SeekingOnline;
            if (handler != null) {
                handler(this);
            }
        }

        #endregion

        #region Public Stream Methods

        public override bool CanSeek { get { return true; } }

        /// <summary>
        /// Example: with TotalLength 10000, End with offset -500 targets 9500, and Current with
        /// offset 200 at position 1000 targets 1200.
        /// </summary>
        public override long Seek(long offset, SeekOrigin origin)
        {
            long seek_to;

            switch (origin) {
                case SeekOrigin.Begin: seek_to = offset; break;
                case SeekOrigin.Current: seek_to = offset + Position; break;
                // SeekOrigin.End adds the offset to TotalLength, so a negative offset moves
                // backward from the end.
                case SeekOrigin.End: seek_to = TotalLength + offset; break;
                default: throw new InvalidOperationException(String.Format("Unknown Seek Origin {0}", origin));
            }

            // The private Seek throws for invalid targets; other failures are reported through
            // Error, and the computed target is still returned.
            Seek(seek_to);
            return seek_to;
        }

        #endregion

        #region Load/Seek methods

        /// <summary>
        /// The offline store is tried first; any reason it cannot serve the key sends the load to
        /// StreamOnline instead.
        /// </summary>
        private void Load(StreamQuality quality, bool manualPlay)
        {
            Log.Info(TAG, "Load: Key={0}, Quality={1}, Manual={2}", PlaybackKey, quality.ToString(), manualPlay);
            RequestedQuality = quality;

            if (offline_audio != null) {
                // The store's state is refreshed before IsReady and CanStreamTrack are checked so
                // those checks reflect its current contents.
                offline_audio.ManuallyRefreshState();
            }

            if (offline_audio == null || !offline_audio.IsReady || !offline_audio.CanStreamTrack(PlaybackKey)) {
                Log.Info(TAG, "Load: {0} is not available offline for {1}", PlaybackKey, this);
                StreamOnline(quality, manualPlay);
                return;
            }

            Log.Info(TAG, "Load: Attempting to stream {0} offline for {1}", PlaybackKey, this);
            // The result arrives in a callback, so both the offline and the online fallback
            // continue from inside it.
            Session.ObjectModels.GetFromOffline(PlaybackKey, model => {
                var track = model as Track;
                int length = 0;
                int offset = 0;
                string type = null;
                var mQuality = StreamQuality.Unknown;
                Stream stream = null;

                if (track != null) {
                    if (RangeRequest != null) {
                        // Only the open-ended form "bytes=N-" is recognised; any other range
                        // leaves the offset at 0, so the file is read from its start.
                        var m = Regex.Match(RangeRequest, @"bytes=(\d+)-$");
                        if (m.Success) {
                            offset = Convert.ToInt32(m.Groups[1].Value);
                        }
                    }

                    stream = offline_audio.GetStreamForTrack(PlaybackKey, out length, out type, out mQuality, offset);
                }

                // A model that is not a Track, a missing stream or a length of zero or less all
                // fall back to downloading.
                if (stream == null || length <= 0) {
                    Log.Warning(TAG, "Load: Could not load offline stream, Track={0}, Stream={1}, Length={2} for {3}",
                        track, stream, length, this);
                    StreamOnline(quality, manualPlay);
                } else {
                    Log.Info(TAG, "Load: loading offline stream for {0}", this);
                    StreamOffline(track, stream, length, manualPlay, type, mQuality, offset);
                }
            });
        }

        #region Streaming from the online API

        /// <summary>
        /// Asks the web service for playback info and retries failed requests with a growing delay;
        /// success continues in the TrackPlaybackInfo overload.
        /// </summary>
        private void StreamOnline(StreamQuality quality, bool manualPlay)
        {
            RequestType = quality.ToStreamType();
            Action get_playback_info_attempt = null;
            int attempts = 0;

            // Cleared so Ready fires again once the new attempt buffers its first bytes.
            IsReady = false;
            get_playback_info_attempt = () => {
                Log.Info(TAG, "Starting GetPlaybackInfo attempt {0} for {1}", attempts, this);
                SelbevioServices.WebService.GetPlaybackInfo(
                    PlaybackKey, PlaybackKey.ParentSourceKey, RequestType, manualPlay, false,
                    response => {
                        // A response arriving after disposal is dropped so no new download starts.
                        if (IsDisposed) {
                            return;
                        } else if (response.Success) {
                            Log.Info(TAG, "Success! GetPlaybackInfo attempt {0} for {1}", attempts, this);
                            StreamOnline(response.Result);
                        } else {
                            Log.Error(TAG, response.Exception, "GetPlaybackInfo Failure: {0}", response.Exception.Message);
                            // Retries are sent as non-manual plays, and the captured variable
                            // keeps that for every later attempt.
                            manualPlay = false;

                            // A high ad debt response ends the attempts at once with no retry.
                            if (response.ServerResponseCode == ResponseCode.HighAdDebt) {
                                Log.Info(TAG, "Aborting GetPlaybackInfo request");
                                OnStreamError(TrackPlaybackInfoError.HighAdDebt, response.Exception);
                                return;
                            }

                            attempts++;
                            // The delay is attempts / 5 seconds: attempts 1 to 4 retry at once, 5
                            // to 9 after 1 second, and so on; at attempt 80 the value reaches 16
                            // and the error is raised instead.
                            int timeout = Math.Min(attempts / 5, 16);

                            if (timeout > 15) {
                                OnStreamError(response.Result.Error, response.Exception);
                            } else {
                                Log.Info(TAG, "Scheduling GetPlaybackInfo attempt {0} in {1} seconds, for {2}",
                                    attempts, timeout, this);
                                Future.ScheduleOnce(TimeSpan.FromSeconds(timeout), get_playback_info_attempt, null);
                            }
                        }
                    }
                );
            };

            get_playback_info_attempt();
        }

        /// <summary>
        /// Records the playback info, announces it, and opens an HTTP client on the track URI,
        /// resuming after BytesBuffered when bytes already arrived.
        /// </summary>
        private void StreamOnline(TrackPlaybackInfo playbackInfo)
        {
            if (playbackInfo == null) {
                throw new NullReferenceException("playbackInfo");
            }

            playback_info = playbackInfo;

            ResponseType = playbackInfo.StreamType.FromServerString();
            ResponseQuality = playbackInfo.StreamQuality;
            StreamUri = playbackInfo.TrackUri;

            OnPlaybackInfoReady();

            // A stream already partly buffered cannot also honour a caller's range, so this is
            // treated as a forced failure, which raises a Network error unless the stream is fully
            // loaded or disposed.
            if (BytesBuffered > 0 && !String.IsNullOrEmpty(RangeRequest)) {
                OnHttpClientDisconnected(http_client, true);
                return;
            }

            AudioStreamClient client;
            long stream_offset, total_length;

            // The old client is unhooked and replaced, and the offset and length are read, in one
            // locked step so a concurrent seek cannot interleave.
            lock (monitor) {
                if (http_client != null) {
                    http_client.Unhook();
                }

                client = http_client = new AudioStreamClient(this, playbackInfo.TrackUri);
                stream_offset = BytesBuffered;
                total_length = TotalLength;
            }

            string tl = total_length > 0 ? total_length.ToString() : "unknown";

            Log.Info(TAG, "StreamOnline: streaming {0} bytes starting at {1} for {2}", tl, stream_offset, this);
            // The caller's range is sent on a fresh stream; when bytes are already buffered, the
            // resume range below replaces it.
            if (!String.IsNullOrEmpty(RangeRequest)) {
                Log.Info(TAG, "StreamOnline: Range request of {0} for {1}", RangeRequest, this);
                client.Request.Headers[HttpRequestHeader.Range] = RangeRequest;
            }
            // Example: after 40000 bytes arrived the header becomes "bytes=40000-", so the
            // download continues where the buffer ends.
            if (stream_offset > 0) {
                Log.Info(TAG, "StreamOnline: attempt {0} disconnected prematurely at {1} (of {2}). Trying to resume for {3}",
                    StreamAttempt, stream_offset, total_length, this);
                client.Request.Headers[HttpRequestHeader.Range] = String.Format("bytes={0}-", stream_offset);
            }

            try {
                client.Perform();
            } catch (System.Exception e) {
                // A client that was unhooked while starting has been replaced or disposed, so its
                // failure is ignored rather than retried.
                if (client.IsUnhooked) {
                    return;
                }
                Log.Error(TAG, e, "Error starting HTTP Client. Retrying for {0}", this);
                OnHttpClientDisconnected(client);
            }
        }

        /// <summary>
        /// Tries the cheapest way to reach byteOffset in turn: moving within buffered bytes,
        /// restoring already read bytes, reopening the offline file at the offset, and finally
        /// restarting the download there.
        /// </summary>
        private void Seek(long byteOffset)
        {
            if (!String.IsNullOrEmpty(RangeRequest)) {
                throw new InvalidOperationException("Seeking with range requests is not supported.");
            } else if (!Started) {
                throw new InvalidOperationException("Seeking without starting a stream is not supported.");
            } else if (byteOffset < 0) {
                throw new InvalidOperationException("Seeking to a negative offset is not supported.");
            } else if (byteOffset > TotalLength) {
                throw new InvalidOperationException("Seeking beyond TotalLength is not supported.");
            }

            try {
                Log.Info(TAG, "Seek: Seek to byte offset {0}, position={1} for {2}", byteOffset, Position, this);

                long buffer_min, buffer_max, offset;
                bool offline;

                // Position and the buffer's counts are read together under the lock so the forward
                // window is computed from one consistent snapshot.
                lock (monitor) {
                    offline = offline_stream != null;
                    offset = Position;
                    buffer_max = offset + Buffer.ReadsAvailable;
                    buffer_min = Math.Min(0, offset - Buffer.ReadsRestorable);
                }

                // Example: at position 1000 with 5000 bytes unread, a seek to 3000 consumes 2000
                // bytes without any new I/O.
                if (offset <= byteOffset && byteOffset <= buffer_max) {
                    Log.Info(TAG, "Seek: Simple seeking for {0}", this);

                    while (byteOffset > offset) {
                        // ConsumeBytes may skip fewer bytes than asked, so the loop repeats and
                        // reports each step to OnCompletedSeek.
                        int bytes = Buffer.ConsumeBytes((int)(byteOffset - offset));
                        lock (monitor) {
                            offset += bytes;
                            OnCompletedSeek(offset);
                        }
                    }

                    return;
                } else if (buffer_min <= byteOffset && byteOffset <= offset) {
                    Log.Info(TAG, "Seek: Restorable seeking for {0}", this);

                    while (offset > byteOffset) {
                        var bytes = Buffer.RestoreBytes((int)(offset - byteOffset));
                        // If the buffer has nothing more to restore the loop stops short, and the
                        // check below lets the seek fall through to reloading.
                        if (bytes == 0) {
                            Log.Info(TAG, "Seek: Failed to perform a restorable seek for {0}", this);
                            break;
                        }
                        lock (monitor) {
                            offset -= bytes;
                            OnCompletedSeek(offset);
                        }
                    }

                    lock (monitor) {
                        if (offset == byteOffset) {
                            return;
                        }
                    }
                }

                // The offline store is asked for a new stream that starts at the target byte.
                if (offline) {
                    Log.Info(TAG, "Seek: Offline seeking for {0}", this);

                    int length;
                    string type;
                    var mQuality = StreamQuality.Unknown;
                    var stream = offline_audio.GetStreamForTrack(PlaybackKey, out length, out type, out mQuality, (int) byteOffset);

                    if (stream != null && length > 0) {
                        Log.Info(TAG, "Seek: Loaded offline stream for {0}", this);
                        SeekOffline(stream, byteOffset);
                        return;
                    }
                }

                // Dropping offline_stream and waking the worker makes it stop quietly, since it
                // finds no stream to read, before the online download takes over.
                if (offline) {
                    Log.Warning(TAG, "Seek: GetStreamForTrack returned an invalid/empty stream for {0}", this);
                    lock (monitor) {
                        offline_stream = null;

                        if (offline_wait != null) {
                            offline_wait.Set();
                        }
                    }
                }

                Log.Info(TAG, "Seek: Loading online stream for {0}", this);
                SeekOnline(byteOffset);
            } catch (ObjectDisposedException) {
                throw;
            } catch (Exception e) {
                Log.Error(TAG, e, "Seek: Failed to seek to byte offset {0} for {1}", byteOffset, this);
                OnStreamError(TrackPlaybackInfoError.InvalidStream, e);
            }
        }

        /// <summary>
        /// Restarts the download at byteOffset: after the buffer is cleared, StreamOnline requests
        /// fresh playback info and then resumes from BytesBuffered with a Range header.
        /// </summary>
        private void SeekOnline(long byteOffset)
        {
            Log.Info(TAG, "Seek: Online seeking to {0} for {1}", byteOffset, this);
            OnSeekingOnline();
            lock (monitor) {
                if (http_client != null) {
                    http_client.Unhook();
                }
                // Setting BytesBuffered to the target makes it the resume offset the next client
                // requests; a target of 0 sends no range.
                OnCompletedSeek(BytesBuffered = byteOffset);
            }

            // Bytes buffered for the old position no longer match the new offset, so they are
            // discarded.
            Buffer.Clear();
            StreamOnline(RequestedQuality, IsManualPlay);
            OnStreamDownloadProgress();
        }

        #endregion

        #region Streaming from an offline file

        /// <summary>
        /// Builds playback info for a locally stored track, marked offline-streamable and
        /// successful, and also sets RequestType to the stored media type.
        /// </summary>
        private void StreamOffline(Track track, Stream stream, int length, bool manualPlay, string mediaType, StreamQuality mediaQuality, int initialOffset = 0)
        {
            if (track == null) {
                throw new NullReferenceException("track");
            } else if (stream == null) {
                throw new NullReferenceException("stream");
            }

            StreamOffline(new TrackPlaybackInfo {
                TrackKey = track.ObjectKey, Track = track,
                IsManualPlay = manualPlay, StreamType = RequestType = mediaType, StreamQuality = mediaQuality, IsOfflineStreamable = true,
                Error = TrackPlaybackInfoError.Success
            }, stream, length, initialOffset);
        }

        /// <summary>
        /// Sets the response fields and length for the offline file, then hands the copying to a
        /// thread-pool worker.
        /// </summary>
        private void StreamOffline(TrackPlaybackInfo playbackInfo, Stream stream, int trackLength, int initialOffset = 0)
        {
            if (playbackInfo == null) {
                throw new NullReferenceException("playbackInfo");
            }

            playback_info = playbackInfo;

            HttpStatusCode status_code = HttpStatusCode.OK;
            int total_length = trackLength;
            string content_range = null;

            // Example: a 1000-byte track with offset 200 reports 206, Content-Range "bytes
            // 200-999/1000" and TotalLength 800; an unparsed range keeps offset 0 but still
            // reports 206.
            if (RangeRequest != null) {
                status_code = HttpStatusCode.PartialContent;
                content_range = String.Format("bytes {0}-{1}/{2}", initialOffset, total_length - 1, total_length);
                total_length -= initialOffset;
                Log.Info(TAG, "StreamOffline: Starting at byte offset {0} for {1}", initialOffset, this);
            }

            lock (monitor) {
                ResponseType = playbackInfo.StreamType.FromServerString();
                ResponseQuality = playbackInfo.StreamQuality;

                StatusCode = status_code;
                TotalLength = total_length;
                ContentRange = content_range;
                offline_stream = stream;
            }

            OnStreamLengthChanged();
            OnStreamDownloadProgress();
            // Copying runs off the caller's thread, because writing into the buffer can wait until
            // the reader makes room.
            ThreadPool.QueueUserWorkItem(StreamOfflineWorkItem);
        }

        /// <summary>
        /// Copies offline_stream into the ring buffer until it ends, then waits for a seek to
        /// supply a replacement, repeating until disposed.
        /// </summary>
        private void StreamOfflineWorkItem(object state)
        {
            if (IsDisposed) {
                return;
            }

            Log.Info(TAG, "StreamOffline: streaming {0} bytes for {1}", TotalLength, this);

            // Reads in 128 KiB chunks.
            var buffer = new byte[128 * 1024];
            Stream stream = null;

            try {
                while (!IsDisposed) {
                    int length;

                    // A stream replaced by a seek while the worker was waiting is disposed here,
                    // and the new one is taken up.
                    lock (monitor) {
                        if (stream != null && stream != offline_stream) {
                            stream.Dispose();
                        }
                        stream = offline_stream;
                    }

                    while (!IsDisposed && (length = stream.Read(buffer, 0, buffer.Length)) > 0) {
                        lock (monitor) {
                            // When a seek swaps streams mid-read, the chunk just read from the old
                            // stream is discarded, and reading continues from the new one.
                            if (stream != offline_stream) {
                                Log.Info(TAG, "StreamOfflineWorkItem stream changed during loop");
                                stream.Dispose();
                                stream = offline_stream;
                                continue;
                            }
                        }

                        CommitToRingBuffer(buffer, 0, length);
                    }

                    if (IsDisposed) {
                        return;
                    }

                    bool bytes_changed = false;

                    // At end of file the length is corrected to the bytes actually delivered, so
                    // IsFullyLoaded holds and readers see the true size.
                    lock (monitor) {
                        if (TotalLength != BytesBuffered) {
                            TotalLength = BytesBuffered;
                            bytes_changed = true;
                        }
                    }

                    if (bytes_changed) {
                        OnStreamLengthChanged();
                    }

                    // Raises FullyLoaded, or an InvalidStream error if nothing was delivered.
                    OnReadStreamComplete();

                    // Blocks until SeekOffline provides a stream, a failed offline seek clears it,
                    // or Dispose runs.
                    offline_wait.WaitOne();
                }
            } catch (NullReferenceException e) {
                if (offline_stream == null) {
                    // The stream was dropped by a seek that switched to online streaming
                    return;
                } else if (offline_wait == null || IsDisposed) {
                    // We've been disposed, don't report an error
                    return;
                }
                Log.Error(TAG, e, "StreamOffline: Null reference while reading stream for {0}", this);
                OnStreamError(TrackPlaybackInfoError.Unknown, e);
            } catch (CryptographicException e) {
                Log.Error(TAG, e, "StreamOffline: Crypto Exception while reading stream for {0}", this);
                OnStreamError(TrackPlaybackInfoError.InvalidStream, e);
            } catch (Exception e) {
                Log.Error(TAG, e, "StreamOffline: Exception while reading stream for {0}", this);
                OnStreamError(TrackPlaybackInfoError.Unknown, e);
            } finally {
                lock (monitor) {
                    offline_wait = null;
                }
            }
        }

        /// <summary>
        /// Swaps in an offline stream starting at byteOffset and wakes the worker, which disposes
        /// the old stream on its next pass.
        /// </summary>
        private void SeekOffline(Stream stream, long byteOffset)
        {
            Log.Info(TAG, "Seek: Offline seeking to {0} for {1}", byteOffset, this);
            lock (monitor) {
                // Setting BytesBuffered to the target keeps download progress counted from the new
                // offset.
                OnCompletedSeek(BytesBuffered = byteOffset);
                offline_stream = stream;

                if (offline_wait != null) {
                    offline_wait.Set();
                }
            }

            Buffer.Clear();
            OnStreamDownloadProgress();
        }

        #endregion

        #endregion

        /// <summary>
        /// Counts the bytes, grows TotalLength if the estimate was too small, writes into the ring
        /// buffer, and raises Ready on the first bytes after a load or reload.
        /// </summary>
        private void CommitToRingBuffer(byte[] buffer, int offset, int length)
        {
            bool changed_length = false;

            lock (monitor) {
                // Bytes are counted before the write, so BytesBuffered also advances when the
                // buffer rejects or shortens the write.
                BytesBuffered += length;
                if (TotalLength < BytesBuffered) {
                    Log.Warning(TAG, "CommitToRingBuffer: Estimated stream total length was too small ({0}); " +
                        "increasing to current length ({1}) for {2}", TotalLength, BytesBuffered, this);
                    changed_length = true;
                    // Example: an estimate of 9000 with 9500 bytes buffered raises TotalLength to
                    // 9500 and fires LengthChanged.
                    TotalLength = BytesBuffered;
                }
            }

            if (changed_length) {
                OnStreamLengthChanged();
            }

            int write_length = 0;

            try {
                // The buffer may accept fewer bytes than offered, or throw once disposed; either
                // case is only logged.
                write_length = Buffer.Write(buffer, offset, length);
            } catch (ObjectDisposedException e) {
                if (e.ObjectName == "RingBuffer") {
                    Log.Info(TAG, "CommitToRingBuffer: Buffer disposed when writing to it for {0}", this);
                } else {
                    Log.Error(TAG, e, "CommitToRingBuffer: Object disposed when writing to Buffer for {0}", this);
                }
            } catch (Exception e) {
                Log.Error(TAG, e, "CommitToRingBuffer: Failed to write to ring buffer for {0}", this);
            }

            if (write_length != length) {
                Log.Info(TAG, "CommitToRingBuffer: requested write length = {0}, committed write length = {1} for {2}",
                    length, write_length, this);
            }

            OnStreamDownloadProgress();

            bool ready_changed = false;
            long buffered_bytes = BytesBuffered;

            lock (monitor) {
                // IsReady flips once per load, so Ready fires only for the first chunk after
                // StreamOnline or StreamOffline reset it.
                if (buffered_bytes > 0 && !IsReady) {
                    IsReady = ready_changed = true;
                }
            }

            if (ready_changed) {
                Log.Info(TAG, "CommitToRingBuffer: Stream ready with {0} bytes buffered for {1}", buffered_bytes, this);
                OnStreamReady();
            }
        }

        /// <summary>
        /// Records length, Content-Range and status from the first response of a fresh stream.
        /// </summary>
        private void OnHttpClientResponseReceived(HttpClient client)
        {
            bool changed_length = false;

            lock (monitor) {
                // Only the very first attempt on an unsized stream is trusted; resumed responses
                // carry just the remaining length and would shrink TotalLength.
                if (StreamAttempt == 0 && TotalLength == 0) {
                    changed_length = true;
                    TotalLength = client.Response.ContentLength;
                    ContentRange = client.Response.Headers["Content-Range"];
                    StatusCode = client.Response.StatusCode;
                }
            }

            if (changed_length) {
                OnStreamLengthChanged();
            }
        }

        /// <summary>
        /// Decides what a dropped connection means: completion if every byte arrived, nothing if
        /// disposed, a Network error after five reconnects or when forced, and otherwise another
        /// attempt.
        /// </summary>
        private void OnHttpClientDisconnected(HttpClient client, bool forceFail = false)
        {
            if (IsFullyLoaded) {
                OnReadStreamComplete();
            } else if (IsDisposed) {
                Log.Info(TAG, "OnHttpClientDisconnected: AudioStream disposed");
            } else if (StreamAttempt >= 5 || forceFail) {
                OnStreamError(TrackPlaybackInfoError.Network);
            } else {
                // A drop before any response on the first attempt is logged as an error, since
                // nothing was received at all.
                if (StreamAttempt == 0 && TotalLength == 0) {
                    Log.Error(TAG, "OnHttpClientDisconnected on initial attempt! Error={0} Force={1}, Uri={2} for {3}",
                        client.LastError, forceFail, client.Request.Uri, this);
                }

                // Each reconnect fetches fresh playback info and then resumes at BytesBuffered;
                // StreamAttempt never resets, so the five-reconnect limit covers the whole life of
                // the stream, seeks included.
                StreamAttempt++;
                StreamOnline(RequestedQuality, IsManualPlay);
            }
        }

        /// <summary>
        /// Shared end-of-data handling for offline end of file and online disconnects.
        /// </summary>
        private void OnReadStreamComplete()
        {
            if (IsFullyLoaded) {
                OnStreamDownloadProgress();
                OnStreamFullyLoaded();
            } else {
                OnStreamError(TrackPlaybackInfoError.InvalidStream);
            }
        }

        /// <summary>
        /// Forwards HTTP callbacks to the owning AudioStream held in UserToken; an unhooked or
        /// disposed owner makes each callback return at once.
        /// </summary>
        private class AudioStreamClient : HttpClient
        {
            private const string TAG = "AudioStreamClient";

            public AudioStreamClient(AudioStream state, Uri uri)
            {
                UserToken = state;
                Request = new HttpRequest(uri, "GET");

                Callbacks = new HttpClientCallbacks() {
                    Connected = OnHttpClientConnected,
                    Disconnected = OnHttpClientDisconnected,
                    RequestSent = OnHttpClientRequestSent,
                    ResponseReceived = OnHttpClientResponseReceived,
                    ResponseBodyRead = OnHttpClientResponseBodyRead
                };
            }

            /// <summary>
            /// Clearing the token detaches this client from the stream without closing the
            /// connection.
            /// </summary>
            public void Unhook()
            {
                UserToken = null;
            }

            public bool IsUnhooked {
                get { return UserToken == null; }
            }

            /// <summary>
            /// Only checks the owner; a connection needs no other action.
            /// </summary>
            private void OnHttpClientConnected(HttpClient client)
            {
                var state = (AudioStream) client.UserToken;
                if (state == null || state.IsDisposed) {
                    return;
                }
            }

            private void OnHttpClientDisconnected(HttpClient client)
            {
                var state = (AudioStream) client.UserToken;
                if (state == null || state.IsDisposed) {
                    return;
                }

                state.OnHttpClientDisconnected(client);
            }

            private void OnHttpClientRequestSent(HttpClient client)
            {
                var state = (AudioStream) client.UserToken;
                if (state == null || state.IsDisposed) {
                    return;
                }
            }

            private void OnHttpClientResponseReceived(HttpClient client)
            {
                var state = (AudioStream) client.UserToken;
                if (state == null || state.IsDisposed) {
                    return;
                }

                state.OnHttpClientResponseReceived(this);
            }

            /// <summary>
            /// Passes each body chunk to CommitToRingBuffer, unless the response is an HTML page
            /// instead of media.
            /// </summary>
            private void OnHttpClientResponseBodyRead(HttpClient client, byte [] buffer, int offset, int length)
            {
                if (client == null) {
                    return;
                }

                var state = (AudioStream) client.UserToken;
                if (state == null || state.IsDisposed) {
                    return;
                }

                // An HTML body means the server answered with an error or redirect page; its text
                // is logged and the chunk is not buffered.
                if (client.Response.Headers["Content-Type"].Contains("text/html")) {
                    var code = client.Response.StatusCode;

                    // Converts the status enum to its numeric code for the log message.
                    var status_code = Convert.ChangeType(code, code.GetTypeCode()) ?? "conversion-failed";

                    var track_key = ObjectKey.Empty;

                    // For a 404 the track's object key is looked up, so the log names the missing
                    // track.
                    if (code == HttpStatusCode.NotFound && client.UserToken != null) {
                        var s = client.UserToken as AudioStream;
                        if (s != null) {
                            track_key = s.PlaybackKey.ObjectKey;
                        }
                    }

                    if (track_key != ObjectKey.Empty) {
                        Log.Wtf(TAG, "404 for track {0}\nRequest URI: {1}\nBody:\n{2}",
                            track_key, client.Request != null && client.Request.Uri != null ?
                            client.Request.Uri.ToString() : "(null request)",
                            Encoding.UTF8.GetString(buffer, offset, length)
                        );
                    } else {
                        Log.Wtf(TAG, "Audio stream response is HttpStatusCode<{0} {1}>, expected media but body is HTML!" +
                            "\nRequest URI: {2}\nBody:\n{3}", status_code, code.ToString(), client.Request != null &&
                            client.Request.Uri != null ? client.Request.Uri.ToString() : "(null request)",
                            Encoding.UTF8.GetString(buffer, offset, length)
                        );
                    }

                    // Example: 403 maps to HTTPResponseForbidden, 302, 303 and 307 to
                    // HTTPResponseRedirect, and any unlisted status stays the generic
                    // HTTPResponse.
                    var error = TrackPlaybackInfoError.HTTPResponse;

                    switch (code) {
                        case HttpStatusCode.OK: error = TrackPlaybackInfoError.HTTPResponseOK; break;
                        case HttpStatusCode.Found: case HttpStatusCode.RedirectMethod: case HttpStatusCode.TemporaryRedirect:
                            error = TrackPlaybackInfoError.HTTPResponseRedirect; break;
                        case HttpStatusCode.Forbidden: error = TrackPlaybackInfoError.HTTPResponseForbidden; break;
                        case HttpStatusCode.NotFound: error = TrackPlaybackInfoError.HTTPResponseNotFound; break;
                        case HttpStatusCode.InternalServerError: case HttpStatusCode.ServiceUnavailable:
                            error = TrackPlaybackInfoError.HTTPResponseServerError; break;
                    }

                    // The Error event is raised for each HTML chunk read, and none of them reach
                    // the ring buffer.
                    state.OnStreamError(error);
                    return;
                }

                // Media bytes go into the ring buffer, advancing BytesBuffered and download
                // progress.
                state.CommitToRingBuffer(buffer, offset, length);
            }
        }
    }
}
