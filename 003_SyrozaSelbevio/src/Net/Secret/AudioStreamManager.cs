/*
 * Creates audio streams that each read into a fixed-size blocking ring buffer. It keeps them in a
 * shared set and relays their events to its own subscribers. Load sizes the buffer from the
 * track's duration and quality, registers the stream under the set's lock and then starts it.
 * Unload and UnloadAll detach and dispose streams that are not marked KeepAlive. A stream error is
 * forwarded to subscribers first and only then unloads that stream.
 */
using System;
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Player;

using Hyena;
using Hyena.Collections;

namespace Syroza.Selbevio.Net.Secret
{
    public class AudioStreamManager
    {
        const string TAG = "AudioStreamManager";
        /// <summary>
        /// Fallback for the memory estimate when there is no process or its limit leaves nothing
        /// usable.
        /// </summary>
        const int DEFAULT_MEMORY_SIZE = 1024 * 1024 * 5; // 5 MB

        /// <summary>
        /// Estimates at or below this size are treated as unknown and replaced by the per-stream
        /// maximum.
        /// </summary>
        const int MINIMUM_BUFFER_SIZE = 1024 * 1024 * 2; // 2 MB
        /// <summary>
        /// An estimate may exceed the per-stream maximum by less than this and still be used as it
        /// is.
        /// </summary>
        const int RING_BUFFER_WIGGLE_ROOM = 1024 * 500; // 500 KB (extra room)
        
        private IOfflineAudio offline_audio;

        public AudioStreamManager(IOfflineAudio audio)
        {
            offline_audio = audio;
        }

        /// <summary>
        /// Total budget; each stream is capped at half of it, which is 6 MB with the default 12 MB.
        /// </summary>
        int max_memory_size = 1024 * 1024 * 12;
        public int MaxMemorySize {
            get { return max_memory_size; }
            set { max_memory_size = value; }
        }
        
        /// <summary>
        /// Shared between callers and stream callbacks; every add and remove happens under a lock
        /// on the set itself.
        /// </summary>
        HashSet<AudioStream> streams = new HashSet<AudioStream> ();
        
        public virtual event Action<AudioStream> StreamReady;
        public virtual event Action<AudioStream> StreamFullyLoaded;
        public virtual event Action<AudioStream> StreamLengthChanged;
        public virtual event Action<AudioStream> StreamDownloadProgress;
        public virtual event Action<AudioStream, TrackPlaybackInfoError, Exception> StreamError;
        public virtual event Action<TrackPlaybackInfo> StreamPlaybackInfoReady;
        
        public virtual AudioStream Load (PlaybackKey key, StreamQuality quality, bool manualPlay, string rangeRequest = null, int duration = 0)
        {
            AudioStream stream;
            // Bytes are estimated as duration times the quality value, divided by 8, times 1024.
            // For example, a duration of 240 with a quality value of 320 gives 240*320/8*1024 =
            // 9,830,400. A duration of 0 yields 0, which CreateAudioStream replaces with the
            // per-stream maximum.
            int estimatedBufferSize = duration * (int)quality / 8 * 1024;
            lock (streams) {
                stream = CreateAudioStream (key, rangeRequest, estimatedBufferSize);
                streams.Add (stream);
            }
            
            // Started outside the lock, so the set is not held while the stream starts.
            stream.Start (quality, manualPlay);
            return stream;
        }
        
        public virtual bool Unload (AudioStream stream)
        {
            bool removed = false;
            lock (streams) {
                // A null or KeepAlive stream is left as it is, and false is returned.
                if(stream != null && !stream.KeepAlive) {
                    Unhook (stream);
                    streams.Remove (stream);
                    removed = true;
                }
            }
            
            return removed;
        }
        
        public virtual int UnloadAll ()
        {
            Predicate<AudioStream> removableStreams = s => !s.KeepAlive;
            
            int deleteCount = 0;
            lock (streams) {
                // Non-KeepAlive streams are unhooked first, then removed in one RemoveWhere pass
                // using the same test. If anything throws, the error is logged and 0 is returned.
                try {
                    foreach (var stream in streams) {
                        if (!stream.KeepAlive) {
                            Unhook (stream);
                        }
                    }
                    deleteCount = streams.RemoveWhere (removableStreams);
                } catch (Exception e) {
                    Log.Error(TAG, e, "Exception unloading all streams");
                }
            }
            return deleteCount;
        }

        private AudioStream CreateAudioStream(PlaybackKey key, string rangeRequest, int estimatedBuffer)
        {
            int availableMemory = 0;
            if (ApplicationProcess.Current == null) {
                Log.Error(TAG, "ApplicationProcess.Current is null!");
            } else {
                // A quarter of the process's remaining headroom is the limit applied when the
                // per-stream cap does not fit within it.
                availableMemory = (int)((ApplicationProcess.Current.MemoryUsageLimit - ApplicationProcess.Current.CurrentMemoryUsage) / 4); // 25% buffer limit
                if(availableMemory <= 0) {
                    Log.Error(TAG, "Bad application process! Limit={0}, Usage={1}", 
                        ApplicationProcess.Current.MemoryUsageLimit, 
                        ApplicationProcess.Current.CurrentMemoryUsage);
                }
            }

            if (availableMemory <= 0) {
                Log.Warning(TAG, "availableMemory is unset, assuming default");
                availableMemory = DEFAULT_MEMORY_SIZE;
            }

            var maxBufferPerStream = max_memory_size / 2;
            
            if(estimatedBuffer <= MINIMUM_BUFFER_SIZE) {
                estimatedBuffer = maxBufferPerStream;
            }
            
            int bufferSize;
            // With defaults the cap is 6,291,456 bytes. When more memory than that is free, an
            // estimate of 9,830,400 exceeds cap plus wiggle room (6,803,456) and is cut to the
            // cap, while 6,500,000 is kept. With only 4 MB available, the smaller of the estimate
            // and 4 MB is used.
            if(maxBufferPerStream < availableMemory) {
                if(estimatedBuffer < maxBufferPerStream + RING_BUFFER_WIGGLE_ROOM) {
                    bufferSize = estimatedBuffer;
                } else {
                    bufferSize = maxBufferPerStream;
                }
            } else {
                bufferSize = Math.Min(estimatedBuffer, availableMemory);
            }
            
            Log.Info(TAG, "estimatedBuffer: {0}, maxBufferPerStream: {1}, availableMemory: {2}",
                estimatedBuffer, maxBufferPerStream, availableMemory);
                        
            Log.Info(TAG, "Creating ring buffer of size: {0} for track: {1} range: {2}", bufferSize, key, rangeRequest);
            Log.Info(TAG, "Total Streams: {0}", streams.Count + 1);

            var bufferStream = new BlockingRingBuffer(bufferSize) { Blocking = true };
            var stream = new AudioStream(offline_audio, key, bufferStream, rangeRequest);
            // Every stream event is routed through this manager, and Unhook removes exactly these
            // six handlers.
            stream.Ready += OnStreamReady;
            stream.FullyLoaded += OnStreamFullyLoaded;
            stream.LengthChanged += OnStreamLengthChanged;
            stream.DownloadProgress += OnStreamDownloadProgress;
            stream.Error += OnStreamError;
            stream.PlaybackInfoReady += OnStreamPlaybackInfoReady;
            return stream;
        }
        
        private void Unhook (AudioStream stream)
        {
            // Already disposed streams are skipped entirely, including handler removal.
            if (stream.IsDisposed) {
                return;
            }
            
            // NotifyClose runs while the handlers are still attached; Dispose comes last, after
            // all six are removed.
            stream.NotifyClose ();
            stream.Ready -= OnStreamReady;
            stream.FullyLoaded -= OnStreamFullyLoaded;
            stream.LengthChanged -= OnStreamLengthChanged;
            stream.DownloadProgress -= OnStreamDownloadProgress;
            stream.Error -= OnStreamError;
            stream.PlaybackInfoReady -= OnStreamPlaybackInfoReady;
            stream.Dispose ();
        }
        
        private void OnStreamLengthChanged (AudioStream stream)
        {
            // Copying the delegate first means a subscriber leaving between the null check and the
            // call cannot cause a null invocation; the other relays follow the same pattern.
            var handler = StreamLengthChanged;
            if (handler != null) {
                handler (stream);
            }
        }
        
        private void OnStreamReady (AudioStream stream)
        {
            var handler = StreamReady;
            if (handler != null) {
                handler(stream);
            }
        }
        
        private void OnStreamFullyLoaded (AudioStream stream)
        {
            var handler = StreamFullyLoaded;
            if (handler != null) {
                handler (stream);
            }
        }
        
        private void OnStreamError (AudioStream stream, TrackPlaybackInfoError error, Exception exception = null)
        {
            var handler = StreamError;
            if (handler != null) {
                handler (stream, error, exception);
            }
            
            // Unload disposes the stream unless it is KeepAlive, so the error relay must run
            // before it.
            Unload (stream);
        }
        
        private void OnStreamDownloadProgress (AudioStream stream)
        {
            var handler = StreamDownloadProgress;
            if (handler != null) {
                handler (stream);
            }
        }
        
        private void OnStreamPlaybackInfoReady (TrackPlaybackInfo playbackInfo)
        {
            var handler = StreamPlaybackInfoReady;
            if (handler != null) {
                handler (playbackInfo);
            }
        }
    }
}
