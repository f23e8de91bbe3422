/*
 * Downloads encrypted audio for individual tracks into local file storage, records each finished
 * track in an offline audio database, and opens decrypting read streams so tracks can play
 * offline. A download runs as a chain: fetch playback info, create a lock file, stream the file
 * with an HttpFileStoreDownloader, then insert the database row, with completion or failure events
 * raised on the main thread. A request serial and the current track key are shared by these steps
 * so that callbacks from a cancelled or replaced request are dropped. Readiness is recomputed
 * whenever the storage or database changes. Foreground and background processes tell each other
 * about track changes over the session message bus. Tracks whose files could not be deleted are
 * kept in a settings-backed queue and removed once the store is ready.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Net;
using System.Threading;
using Hyena;
using Hyena.Downloader;
using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Selbevio.Local;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Settings;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// Foreground code, which builds indexes and starts downloads, and background code, which only
    /// reloads the database when told to, share this class and are told apart by
    /// session.IsInBackgroundProcess.
    /// </summary>
    public class OfflineAudio : IOfflineAudio
    {
        private const string TAG = "OfflineAudio";
        /// <summary>
        /// Used both as the downloader's buffer size and as the scratch buffer when skipping
        /// decrypted bytes.
        /// </summary>
        private const int BUFFER_SIZE = 65536;
        private readonly SessionImplementationBase session;
        private readonly ISettings settings;
        private readonly FileStorage storage;
        private readonly IOfflineAudioDatabase database;
        private readonly OfflineAudioIndexer indexer;
        
        /// <summary>
        /// Non-null only while a download is running; progress and finish events from any other
        /// instance are ignored by comparing against this field.
        /// </summary>
        private HttpFileStoreDownloader downloader;
        private bool is_ready;
        /// <summary>
        /// Incremented on every start and cancel; each asynchronous step carries the value it
        /// started with and stops if it no longer matches.
        /// </summary>
        private int request_serial;
        
        /// <summary>
        /// Uses the global session, the global settings, the "audio" file storage and the session's
        /// own offline audio database.
        /// </summary>
        public OfflineAudio() : this (Syroza.Selbevio.Session.Implementation, Services.Settings, FileStorage.GetStorage ("audio"), null)
        {
        }
        
        public OfflineAudio (SessionImplementationBase session, ISettings settings, FileStorage storage, IOfflineAudioDatabase offlineAudioDatabase)
        {
            DownloadingTrackKey = null;
            this.session = session;
            this.settings = settings;
            this.storage = storage;
            // A null database argument falls back to the session's database, so tests can pass
            // their own.
            this.database = offlineAudioDatabase ?? session.OfflineAudioDatabase;
            indexer = new OfflineAudioIndexer (this.session, database, this.storage);
            
            // Only the background process listens for track-change messages; the foreground sends
            // them in BroadcastTracksChanged.
            if (session.IsInBackgroundProcess) {
                session.MessageBus.MessagesAvailable += OnFrontendMessagesAvailable;
            }
            
            // The delay lets construction finish before queued removals run; CleanOrphanedTracks
            // waits for readiness itself if the store is not ready yet.
            Future.ScheduleOnce (TimeSpan.FromMilliseconds (100), CleanOrphanedTracks);
            
            // Any availability change in either dependency reruns the readiness check, which also
            // reloads the database.
            storage.StateChanged += (o, e) => UpdateState ();
            database.StateChanged += (o, e) => UpdateState ();
            
            // Runs once now because the state-change events only fire on later changes.
            UpdateState();
        }
        
        public event Action ReadyStateChanged;
        public event Action<ObjectKey, double> ProgressChanged;
        public event Action<ObjectKey> DownloadCompleted;
        public event Action<ObjectKey, bool> DownloadFailed;
        
        #region Protected Properties
        
        protected SessionImplementationBase Session {
            get { return session; }
        }
        
        protected FileStorage Storage {
            get { return storage; }
        }
        
        protected IOfflineAudioDatabase Database {
            get { return database; }
        }
        
        /// <summary>
        /// Set once playback info for the current request arrives and cleared on completion,
        /// failure or cancel; the download callbacks read the track URI, keys and paths from it.
        /// </summary>
        protected TrackPlaybackInfo DownloadingTrackInfo { get; private set; }
        
        #endregion
        
        #region Public Api
        
        public double Progress {
            // Reports 0 when no downloader exists, for example before playback info has arrived or
            // after a download has ended.
            get { return downloader != null ? downloader.State.PercentComplete : 0; }
        }
        
        public bool IsDownloading {
            // True from StartDownloadForTrackKey until completion, failure or cancel clears the
            // key.
            get { return DownloadingTrackKey != null; }
        }
        
        public bool IsReady {
            get { return is_ready; }
            // ReadyStateChanged fires only on a real change and is raised on the main thread,
            // whatever thread sets the value.
            set {
                if (value != is_ready) {
                    is_ready = value;
                    
                    Log.Info (TAG, "ChangeReadyState: isReady={0}", IsReady);
                    ThreadAssist.ProxyToMainIfNotNull (
                        ReadyStateChanged,
                        handler => handler.Invoke ());
                }
            }
        }
        
        /// <summary>
        /// Needs all three: a ready store, a signed-in user, and an unlimited or Plus subscription;
        /// each failure is logged and returns false.
        /// </summary>
        public bool CanStreamOfflineAudio {
            get {
                User user = session.CurrentUser;
                
                if (!IsReady) {
                    Log.Warning(TAG, "CanStreamOfflineAudio called before OfflineAudio was ready");
                    return false;
                }
                
                if (user == null) {
                    Log.Warning(TAG, "CanStreamOfflineAudio called with null user");
                    return false;
                }

                if (!user.HasUnlimited && !user.IsPlusSubscriber) {
                    Log.Warning(TAG,
                        "User subscription type is not unlimited, is {0} with access of {1}!",
                        user.SubscriptionType,
                        user.SubscriptionAccessType);
                    return false;
                }
                
                return true;
            }
        }
        
        public ObjectKey? DownloadingTrackKey { get; private set; }
        
        public void ManuallyRefreshState()
        {
            storage.ManuallyRefreshState();
        }
        
        // Notes:
        // * When called on startup, ensures that the indexes are built, if they are not already.
        // * When called as a result of a state change of the underlying storage or database,
        //   determines whether we are ready to serve offline audio.
        // * Consumers of this class should use the IsReady property to determine whether it is
        //   ready.
        protected virtual void UpdateState()
        {
            // Either dependency being unavailable makes the store unusable; there is no partial
            // ready state.
            if (!storage.IsAvailable || !database.IsAvailable) {
                IsReady = false;
                return;
            }
            Log.Info(TAG, "UpdateState: both storage and audio database are available");

            // Loading happens asynchronously; readiness is decided only in the callback, after any
            // index build has finished.
            database.Load(storage, database_load_result => {
                try {
                    // Only the foreground builds indexes; the background process just reloads the
                    // database.
                    if (!session.IsInBackgroundProcess) {
                        if (database_load_result == OfflineAudioDatabaseLoadResult.BuildIndex || indexer.ShouldBuildIndex) {
                            using (Log.InfoTimer(TAG, "UpdateState: indexing and verifying offline audio")) {
                                indexer.BuildIndex();
                            }
                        }
                    }
                    Log.Info(TAG, "UpdateState: audio database loaded: {0}", database_load_result);
                    // BuildIndex and other non-Error results count as ready, because an index
                    // build has already run above when it was asked for.
                    IsReady = database_load_result != OfflineAudioDatabaseLoadResult.Error;
                } catch (Exception e) {
                    IsReady = false;
                    Log.Error(TAG, "Could not build indexes: {0}", e);
                }
            });
        }
        
        /// <summary>
        /// Called when the database lists a track whose file is not on disk. Marking the store not
        /// ready stops further streams until UpdateState reloads the database and, in the
        /// foreground, rebuilds the index when the indexer or loader asks for it.
        /// </summary>
        private void InvalidateOfflineAudioDatabase()
        {
            // Update the model to store a property that indexes are not up to date. Schedule re-index.
            Log.Info(TAG, "InvalidateOfflineAudioDatabase: scheduling a full re-index of offline audio");
            IsReady = false;
            indexer.InvalidateIndex();

            // Immediately run consistency checking and refreshing (asynchronously)
            UpdateState();
        }
        
        /// <summary>
        /// Only one download runs at a time: a new request cancels the current one, which raises
        /// DownloadFailed with tryAgain set for the old key.
        /// </summary>
        public void StartDownloadForTrackKey (ObjectKey trackKey)
        {
            Log.Info(TAG, "Starting download for {0}", trackKey);

            if (IsDownloading) {
                CancelDownload ();
            }
            request_serial++; // increment before we trigger the first activity, track info is 0
            // The key must be set before the on-disk check so OnDownloadCompleted can report it.
            DownloadingTrackKey = trackKey;
            
            // A track already in the database with its file present completes at once without a
            // network request; the completion is posted to the main thread because
            // OnDownloadCompleted asserts it.
            if (CanStreamTrack(trackKey, true)) {
                ThreadAssist.ProxyToMainAlways(() => OnDownloadCompleted());
                return;
            }
            
            GetTrackInfo (request_serial);
        }
        
        /// <summary>
        /// Raises DownloadFailed with tryAgain true if a key was pending, so listeners may retry a
        /// cancelled track.
        /// </summary>
        public void CancelDownload()
        {
            request_serial++; // increment value so pending asynchronous callbacks will be ignored
            if (this.downloader != null) {
                HttpFileStoreDownloader aborted_downloader = downloader;
                // Abort runs on a thread-pool thread so the caller is not blocked; the field is
                // cleared at once so late events from the aborted downloader fail the source
                // check.
                ThreadPool.QueueUserWorkItem(state => aborted_downloader.Abort());
                downloader = null;
            }
            
            DownloadingTrackInfo = null;
            if (DownloadingTrackKey != null) {
                Log.Info(TAG, "Cancelling download for {0}", DownloadingTrackKey);
                OnDownloadFailed(true);
            }
        }
        
        /// <summary>
        /// Checks only the database row, not the file; use the overload with verifyPathOnDisk to
        /// confirm the file exists.
        /// </summary>
        public bool CanStreamTrack(ObjectKey trackKey)
        {
            return CanStreamOfflineAudio && database.Exists (trackKey);
        }
        
        public bool CanStreamTrack (ObjectKey trackKey, bool verifyPathOnDisk)
        {
            if (!CanStreamOfflineAudio) {
                return false;
            }
            
            int playbackKeyVersion;
            // The playback key version is needed to build the legacy file path.
            if (!database.Select (trackKey, out playbackKeyVersion)) {
                return false;
            }
            
            if (verifyPathOnDisk) {
                bool isInLegacyPath;
                return GetValidPathForTrack(trackKey, playbackKeyVersion, out isInLegacyPath) != null;
            }
            
            return true;
        }
        
        /// <summary>
        /// Tries the current path first and falls back to the legacy path, which depends on the
        /// playback key version. For example, when only the legacy file exists, isLegacy comes back
        /// true and that path is returned; when neither exists the result is null while isLegacy is
        /// still true.
        /// </summary>
        private string GetValidPathForTrack(ObjectKey trackKey, int playbackKeyVersion, out bool isLegacy)
        {
            string path;
            path = OfflineAudioIndexer.GetPath(trackKey);
            isLegacy = false;
            if (!storage.Has(path)) {
                path = OfflineAudioIndexer.GetLegacyPath(trackKey, playbackKeyVersion);
                isLegacy = true;
            }
            return storage.Has(path) ? path : null;
        }
        
        /// <summary>
        /// Blocks the caller until storage hands over the file in its callback, then returns a
        /// stream that yields decrypted audio from initialOffset on. length is the stored file
        /// size, less the header for legacy files, not the decrypted byte count. Returns null with
        /// length 0 when offline streaming is not allowed, the track is unknown, storage is
        /// unavailable, the file is missing or opening fails.
        /// </summary>
        public Stream GetStreamForTrack (ObjectKey key, out int length, out string mediaType, out StreamQuality mediaQuality, int initialOffset = 0)
        {
            byte[] playback_key;

            mediaType = null;
            mediaQuality = StreamQuality.Unknown;
            length = 0;
            
            if (!CanStreamOfflineAudio) {
                return null;
            }
            
            int playbackKeyVersion;
            if (!database.Select (key, out playbackKeyVersion, out playback_key, out mediaType, out mediaQuality)) {
                Log.Error (TAG, "GetStreamForTrack called with unknown key or before store was ready");
                return null;
            }
            
            if (!storage.IsAvailable) {
                return null;
            }
            
            // Set by the storage callback or by the catch block, so WaitOne below returns in both
            // of those cases.
            ManualResetEvent wait = new ManualResetEvent (false);
            Stream stream = null;
            int lambdaLength = 0;
            
            try {
                bool is_legacy;
                string path = GetValidPathForTrack(key, playbackKeyVersion, out is_legacy);
                if (path == null) {
                    // A database row without a file means the index is stale, so a re-index is
                    // started rather than only failing this call.
                    Log.Error (TAG, "No audio file for {0} found - offline audio database may be invalid; scheduling a re-index", key);
                    InvalidateOfflineAudioDatabase ();
                    return null;
                }
                storage.GetReadOnlyStream (path, (object k, Stream s) => {
                    stream = s;
                    
                    if (is_legacy) {
                        // Legacy files start with a 48-byte header before the encrypted audio.
                        stream.Seek (48, SeekOrigin.Begin);
                        lambdaLength = (int)(s.Length - 48);
                    } else {
                        lambdaLength = (int)s.Length;
                    }
                    
                    // The stored playback key is itself encrypted with the user's key and is
                    // decrypted here before it is used.
                    playback_key = CryptoHelper.Decrypt (session.UserKey, playback_key);
                    if (playback_key.Length == 16) {// v2 playback key, or AES key
                        var chunk = 0;
                        if (initialOffset > 0) {
                            // The V2 cipher works in 16-byte chunks, so the seek goes to the chunk
                            // boundary and the remainder is skipped after decryption. For example,
                            // offset 1000 gives chunk 62 and remainder 8: seek to 992, start
                            // decrypting at chunk 62, then discard 8 bytes.
                            chunk = initialOffset / 16;
                            int remainder = initialOffset % 16;
                            stream.Seek (((long) initialOffset) - remainder, SeekOrigin.Begin);
                            initialOffset = remainder;
                        }
                        stream = CryptoHelper.DecryptOfflineStreamV2 (playback_key, s, new byte[16], chunk);
                    } else {// v1 playback key, or DES key
                        stream = CryptoHelper.DecryptOfflineStreamV1 (playback_key, s);
                    }
                    
                    // For V1 keys the whole offset is skipped by reading; for V2 only the
                    // remainder under 16 bytes is left to skip.
                    if (initialOffset > 0) {
                        ConsumeBytesFromStream (stream, initialOffset);
                    }
                    wait.Set();// signals to the thread that we have a stream.
                });
            } catch (Exception e) {
                // Any failure is taken as a corrupt file: the partial stream is closed, the
                // waiting thread is released, and the track is removed on the main thread.
                if (stream != null) {
                    stream.Close();
                }
                stream = null;
                lambdaLength = 0;
                wait.Set();
                Log.Error(TAG, e, String.Format("Failed to open stream for track {0}. Assuming corruption and deleting file.", key));
                ThreadAssist.ProxyToMain(() => RemoveTrack (key));
            }

            wait.WaitOne ();
            length = lambdaLength;
            return stream;
        }
        
        public bool RemoveTrack (ObjectKey trackKey)
        {
            bool inStorage, inDatabase;
            return RemoveTrackInternal (trackKey, out inStorage, out inDatabase);
        }
        
        /// <summary>
        /// Returns true only when a file was found and the database delete succeeded. inDatabase
        /// and inStorage tell RemoveQueuedTracks why a removal failed, so it can decide whether to
        /// keep the key queued.
        /// </summary>
        private bool RemoveTrackInternal (ObjectKey trackKey, out bool inStorage, out bool inDatabase)
        {

            // Cancel an in-progress download
            inStorage = false;
            // A download of the same track is cancelled first so it cannot write the file or
            // insert the row again after removal.
            if (DownloadingTrackKey != null &&  DownloadingTrackKey == trackKey) {
                CancelDownload ();
            }
            
            // check to see if track is present in the database
            int playbackKeyVersion;
            inDatabase = database.Select (trackKey, out playbackKeyVersion);
            // Nothing is removed while the store is not ready, even when the row exists.
            if (!inDatabase || !IsReady) {
                return false;
            }
            
            string mainPath = OfflineAudioIndexer.GetPath(trackKey);
            string legacyPath = OfflineAudioIndexer.GetLegacyPath(trackKey, playbackKeyVersion);
            
            // Either location counts, since a track may still sit at its legacy path.
            inStorage = storage.Has(mainPath) || storage.Has(legacyPath);
            if (!inStorage) {
                return false;
            }
            
            try {
                // Now remove it from the file storage at both potential locations.
                // Once we have removed the file (which may not succeed), also remove the database entry.
                storage.Remove (mainPath);
                storage.Remove (legacyPath);
                return database.Delete (trackKey);
            } catch (IsolatedStorageException ex) {
                Log.Error (TAG, ex, "Failed to remove track {0}, moving on.", trackKey);
                QueueTrackForRemoval (trackKey);
                return false;
            } finally {
                // The finally block covers only the removal attempt; the early returns above send
                // no broadcast.
                BroadcastTracksChanged ();
            }
        }
        
        /// <summary>
        /// Storage is cleared before the database rows are deleted.
        /// </summary>
        public void Clear()
        {
            storage.Clear ();
            database.DeleteAll ();
        }
        
        public bool ShouldRefreshModelsForUpgrade()
        {
            return database.ShouldRefreshModelsForUpgrade();
        }
        
        public IEnumerable<string> GetSyncKeysWithNoTimestamp()
        {
            // Returns null rather than an empty sequence when there is no database or it is
            // unavailable.
            if (database == null || !database.IsAvailable)
                return null;
            
            return database.GetSyncKeysWithNoTimestamp();
        }
        
        public void UpdateSyncedMeta(Dictionary<ObjectKey, SyncSortMeta> keySortPairs)
        {
            if (database == null || !database.IsAvailable)
                return;
            
            // An empty or null map is a no-op and does not reach the database.
            if (keySortPairs == null || keySortPairs.Count == 0)
                return;
            
            // Each key becomes a CollectionEntry carrying its added time and sort id.
            var entries = keySortPairs.Select(kvp => new CollectionEntry { ObjectKey = kvp.Key, DateTimeAdded = kvp.Value.DateTimeAdded, SortId = kvp.Value.SortId });
            
            database.UpdateSyncedMeta(entries);
        }
        
        #endregion
        
        #region Private Api
        
        /// <summary>
        /// Reads and discards totalBytes bytes. totalBytes is reduced by the previous read's count
        /// before each read, so 100000 bytes is read as 65536, then 34464, then a zero-length read
        /// ends the loop. The loop also ends early if the stream runs out.
        /// </summary>
        private void ConsumeBytesFromStream (Stream stream, int totalBytes)
        {
            byte[] buf = new byte[BUFFER_SIZE];
            
            int position = 0;
            int nextRead = 0;
            while ((nextRead = stream.Read (buf, 0, Math.Min (totalBytes -= position, buf.Length))) > 0) {
                position = nextRead;
            }
        }
        
        /// <summary>
        /// Users with the AAC flag get a stream type derived from their offline quality setting;
        /// everyone else gets "mp3-enc".
        /// </summary>
        private void GetTrackInfo(int currentRequestSerial)
        {
            if (DownloadingTrackKey != null) {
                
                string streamType = Session.CurrentUser != null && Session.CurrentUser.HasUseAac
                        ? Session.OfflineStreamQuality.ToStreamType() : "mp3-enc";
                SelbevioServices.WebService.GetPlaybackInfo (DownloadingTrackKey.Value, ObjectKey.Empty, streamType,
                    false, true,
                    (response) => OnTrackInfo (response, currentRequestSerial));
            } else {
                Log.Warning(TAG, "GetTrackInfo called at an unexpected time. No track key.");
            }
        }
        
        /// <summary>
        /// The work runs off the main thread. A response is dropped when its track key or serial no
        /// longer matches, because the download was cancelled or replaced in the meantime.
        /// </summary>
        private void OnTrackInfo (SelbevioResult<TrackPlaybackInfo> response, int currentRequestSerial)
        {
            Action action = () => {
                try {
                    TrackPlaybackInfo info = response.Result;
                    
                    if (info.TrackKey != DownloadingTrackKey) {
                        Log.Info (TAG, "Unexpected track key. Ignoring OnTrackInfo result.");
                        return;
                    }
                    
                    if (currentRequestSerial != request_serial) {
                        Log.Info (TAG, "Unexpected request serial. Ignoring OnTrackInfo result.");
                        return;
                    }

                    // A failed playback-info request reports tryAgain false; exceptions later in
                    // this chain report tryAgain true.
                    if (!response.Success) {
                        Log.Error (TAG, response.Exception, "Failed to get playback info! Error:" + response.Exception.Message);
                        OnDownloadFailed (false);
                        return;
                    }
                    this.DownloadingTrackInfo = info;

                    // create a lock file
                    var lockfile = OfflineAudioIndexer.GetLockPath(DownloadingTrackInfo);
                    Log.Info(TAG, "Creating audio store lock file {0}", lockfile);
                    // Opening a read-write stream does not overwrite an existing file, so any old
                    // lock file is deleted first.
                    storage.Remove(lockfile); // remove incase it's already there, doesn't overwrite
                    // Creates an empty lock file by opening and disposing a stream. It is deleted
                    // only after the download is stored successfully or when the download finishes
                    // with a failure.
                    storage.GetReadWriteStream(lockfile, (object k, Stream s) => {
                        bool file_success = false;
                        try {
                            s.Dispose();
                            file_success = true;
                        } catch (Exception e) {
                            Log.Error (TAG, e, "Failed to create audio store lock file {0}", lockfile);
                        }
                        
                        // The key and serial are checked again because the lock file callback is
                        // itself asynchronous and a cancel may have happened while it ran.
                        if (info.TrackKey != DownloadingTrackKey) {
                            Log.Info (TAG, "Unexpected track key after lock create. Ignoring result.");
                            return;
                        }
                        
                        if (currentRequestSerial != request_serial) {
                            Log.Info (TAG, "Unexpected request serial. Ignoring OnTrackInfo result after creating lock.");
                            return;
                        }
                        
                        if (file_success) {
                            StartAudioDownload (currentRequestSerial);
                        } else {
                            Log.Error (TAG, "Failed starting temp file");
                            OnDownloadFailed(true);
                        }
                    });
                } catch (Exception e) {
                    Log.Error(TAG, e, "Failed getting track info");
                    OnDownloadFailed(true);
                }
            };
            
            ThreadAssist.InvokeOffMainThread (action);
        }
        
        /// <summary>
        /// Three guards stop a stale serial, mismatched track info, or a second downloader from
        /// starting a download.
        /// </summary>
        protected virtual void StartAudioDownload(int currentRequestSerial)
        {
            if (currentRequestSerial != request_serial) {
                Log.Info (TAG, "Unexpected request serial. Ignoring StartAudioDownload.");
                return;
            }
            
            if (DownloadingTrackInfo == null || DownloadingTrackInfo.TrackKey != DownloadingTrackKey) {
                Log.Error(TAG, "StartAudioDownload called with incorrect downloading_track_info");
                return;
            }
            
            if (downloader != null) {
                Log.Warning(TAG, "Downloader already present on call to StartAudioDownload");
                return;
            }
            
            string path = OfflineAudioIndexer.GetPath(DownloadingTrackInfo);
            // Any earlier partial file is removed because the downloader appends to the storage
            // key.
            storage.Remove (path);
            Log.Info(TAG, "Starting to download track for keyfile {0}", path);
            downloader = new HttpFileStoreDownloader {
                BufferSize = BUFFER_SIZE,
                Uri = DownloadingTrackInfo.TrackUri,
                UserAgent = SelbevioServices.WebService.UserAgent,
                Store = storage,
                Append = true,
                StoreKey = path
            };
            
            downloader.Progress += OnDownloadProgress;
            downloader.FileStoreFinished += OnDownloadStorageFinished;
            downloader.Finished += OnDownloadFinished;
            downloader.Start();
        }

        /// <summary>
        /// Every downloader event handler first moves itself to the main thread and then drops
        /// events from a downloader that is no longer current.
        /// </summary>
        private void OnDownloadProgress(HttpDownloader source)
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain(() => OnDownloadProgress(source));
                return;
            }
            
            if (downloader != source) {
                Log.Info (TAG, "Ignoring progress event from old downloader");
                return;
            }
            
            Action<ObjectKey, double> progress_changed = ProgressChanged;
            if (progress_changed != null) {
                progress_changed (DownloadingTrackInfo.TrackKey, downloader.State.PercentComplete);
            }
        }
        
        /// <summary>
        /// The database row is inserted only when the downloader reports success and the file
        /// exists. OnDownloadFinished's success check looks for this row, so completion needs this
        /// handler to have inserted it.
        /// </summary>
        private void OnDownloadStorageFinished (HttpDownloader source)
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain(() => OnDownloadStorageFinished(source));
                return;
            }
            
            if (downloader != source) {
                Log.Info (TAG, "Ignoring storage finished event from old downloader");
                return;
            }
            
            Log.Info(TAG, "Download stored: {0}", downloader.State);
            string path = OfflineAudioIndexer.GetPath(DownloadingTrackInfo);
            // The lock file is removed only on success; on failure OnDownloadFinished removes it
            // together with the partial file.
            string lockpath = OfflineAudioIndexer.GetLockPath(DownloadingTrackInfo.TrackKey);
            if (downloader.State.Success && storage.Has (path)) {
                storage.Remove (lockpath);
                database.Insert (DownloadingTrackInfo.TrackKey,
                    (int)DownloadingTrackInfo.PlaybackKeyVersion,
                    DownloadingTrackInfo.EncryptedPlaybackKey,
                    DownloadingTrackInfo.StreamType,
                    DownloadingTrackInfo.StreamQuality);
            } else {
                Log.Error (TAG, "OnDownloadStorageFinished ignored, since file not stored.");
            }
        }
        
        private void OnDownloadFinished (HttpDownloader source)
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain(() => OnDownloadFinished(source));
                return;
            }
            
            if (downloader != source) {
                Log.Info (TAG, "Ignoring finished event from old downloader");
                return;
            }
            
            Log.Info(TAG, "Download finished: {0}", downloader.State);
            
            // Success needs the database row as well as a successful transfer.
            if (downloader.State.Success && CanStreamTrack (DownloadingTrackInfo.TrackKey)) {
                OnDownloadCompleted();
            } else {
                Log.Warning(TAG, "Download failed. Exception: " + downloader.State.FailureException);
                // A failed transfer leaves no partial file or lock file behind.
                storage.Remove(OfflineAudioIndexer.GetPath(DownloadingTrackInfo));
                storage.Remove(OfflineAudioIndexer.GetLockPath(DownloadingTrackInfo));

                bool expected = false;
                if (source != null && source.State != null) {
                    HttpStatusCode status = source.State.Status;
                    
                    // 404 and 403 are treated as expected failures and reported with tryAgain
                    // false; every other failure, including a missing status, reports tryAgain
                    // true.
                    expected = status == HttpStatusCode.NotFound ||
                       status == HttpStatusCode.Forbidden;
    
                    // Log out the track and the track status
                    if (DownloadingTrackInfo != null) {
                        Log.Warning(TAG, "Track status for {0}: {1}",
                            DownloadingTrackInfo.TrackKey, status);
                    }
                }
                
                OnDownloadFailed (!expected);
            }
        }

        /// <summary>
        /// Must run on the main thread. The handler is read before state is cleared, and the key is
        /// cleared before the handler runs, so a handler may start the next download at once.
        /// </summary>
        protected virtual void OnDownloadCompleted()
        {
            ThreadAssist.AssertInMainThread();

            Action<ObjectKey> handler = DownloadCompleted;
            DownloadingTrackInfo = null;
            downloader = null;
            
            if (handler != null && DownloadingTrackKey != null) {
                var downloaded_key = DownloadingTrackKey.Value;
                DownloadingTrackKey = null;
                handler (downloaded_key);
            }
            BroadcastTracksChanged();
        }

        /// <summary>
        /// Calls from other threads are moved to the main thread. tryAgain tells listeners whether
        /// retrying the track is worthwhile.
        /// </summary>
        protected virtual void OnDownloadFailed(bool tryAgain)
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain(() => OnDownloadFailed(tryAgain));
                return;
            }

            ThreadAssist.AssertInMainThread();
            
            Action<ObjectKey, bool> handler = DownloadFailed;
            DownloadingTrackInfo = null;
            downloader = null;
            
            if (handler != null && DownloadingTrackKey != null) {
                var downloading_track_key = DownloadingTrackKey.Value;
                DownloadingTrackKey = null;
                handler (downloading_track_key, tryAgain);
            }
        }
        
        /// <summary>
        /// Only a foreground process with a background process sends this message; the sender name
        /// lets the receiver ignore messages tagged as its own.
        /// </summary>
        private void BroadcastTracksChanged()
        {
            if (Session.HasBackgroundProcess && !Session.IsInBackgroundProcess) {
                Session.MessageBus.SendIfRunning(new SyncedTracksChangedMessage ("OfflineAudio.FG"));
            }
        }
        
        /// <summary>
        /// Runs in the background process. One reload is started for the first matching message,
        /// and the loop stops there, so several messages in one batch cause a single reload.
        /// </summary>
        private void OnFrontendMessagesAvailable (object sender, MessagesAvailableEventArgs e)
        {
            foreach (Message message in e) {
                if (message.Sender != "OfflineAudio.BG" && message is SyncedTracksChangedMessage) {
                    if (!Session.IsInBackgroundProcess) {
                        Log.Warning (TAG, "Unexpected SyncedTracksChangedMessage received in main process.");
                        return;
                    }
                    
                    // The reload runs on a thread-pool thread so the message bus handler is not
                    // blocked.
                    ThreadPool.QueueUserWorkItem(state => {
                        
                        if (storage.IsAvailable) {
                            Log.Info(TAG, "Background AudioStore refreshing index");
                            // Reload the database, and notify listeners of the ready state.
                            database.Load(storage, database_load_result => {
                                // ReadyStateChanged is raised explicitly after the setter, so
                                // listeners hear about the reload even when readiness did not
                                // change.
                                IsReady = database.IsAvailable;
                                // this isn't in the FG, so proxy to main
                                ThreadAssist.ProxyToMainIfNotNull(
                                    ReadyStateChanged,
                                    handler => handler.Invoke ());
                            });
                        }
                    });
                    break;
                }
            }
        }
        
        /// <summary>
        /// Queued removals run only in the foreground. If the store is not ready yet, a one-time
        /// ReadyStateChanged handler waits for storage and removes itself after running.
        /// </summary>
        private void CleanOrphanedTracks()
        {
            if (session.IsInBackgroundProcess) {
                return;
            }
            
            if (IsReady) {
                RemoveQueuedTracks();
            } else {
                Action handler = null;
                handler = () => {
                    if (!storage.IsAvailable)
                        return;
                    RemoveQueuedTracks ();
                    ReadyStateChanged -= handler;
                };
                ReadyStateChanged += handler;
            }
        }
        
        /// <summary>
        /// Keys that were removed, were not in the database, or had a row but no file are dropped
        /// from the queue; the rest stay queued for a later attempt.
        /// </summary>
        private void RemoveQueuedTracks()
        {
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain(RemoveQueuedTracks);
                return;
            }

            ThreadAssist.AssertInMainThread();
            
            var removal_set = GetRemovalSet();
            if (removal_set == null || removal_set.Count == 0) {
                return;
            }
            
            var just_removed = new HashSet<ObjectKey>();
            foreach (ObjectKey trackKey in removal_set) {
                // Now remove it from the storage
                
                bool inStorage, inDatabase;
                if (RemoveTrackInternal(trackKey, out inStorage, out inDatabase)) {
                    just_removed.Add(trackKey);
                    continue;
                }

                if (!inDatabase) {
                    just_removed.Add(trackKey);
                    continue;
                } else if (!inStorage) {
                    // A row without a file is deleted directly, since RemoveTrackInternal will not
                    // delete a row unless a file was found.
                    database.Delete (trackKey);
                    just_removed.Add(trackKey);
                    Log.Error (TAG, "Why is the track {0} present in the index but not in the filestore?", trackKey);
                }
                // leave track in removal queue, try again later
            }
            
            removal_set.ExceptWith(just_removed);
            // The pruned set is saved back, so an empty set replaces the stored list.
            SaveRemovalSet (removal_set);
        }
        
        /// <summary>
        /// The set is saved only when the key is new, which avoids settings writes for duplicates.
        /// </summary>
        private void QueueTrackForRemoval (ObjectKey trackKey)
        {
            var set = GetRemovalSet () ?? new HashSet<ObjectKey> ();
            if (set.Add (trackKey)) {
                SaveRemovalSet (set);
            }
        }
        
        #region Remove on startup trackkey queueing-up
        
        private const string REMOVE_ON_START_SETTING = "RemoveOnStart";
        
        /// <summary>
        /// Keys are stored in settings as a list of strings and converted back with ObjectKey's
        /// explicit cast; returns null when nothing has been stored.
        /// </summary>
        private ISet<ObjectKey> GetRemovalSet ()
        {
            var list = settings.Get<List<object>> (REMOVE_ON_START_SETTING, null);
            
            return list == null
                ? null
                : new HashSet<ObjectKey> (list.Cast<string> ().Select (str => (ObjectKey)str));
        }
        
        private void SaveRemovalSet (ISet<ObjectKey> set)
        {
            // Saves the set in the same list-of-strings form that GetRemovalSet reads.
            settings.Set (REMOVE_ON_START_SETTING, set.Select (key => (string)key).Cast<object> ().ToList ());
        }

        #endregion
        
        #endregion
        
        #region Backend for OfflineAudioManagementFragement, MassDownloader

        public ObjectKey GetCurrentUserKey()
        {
            // Without a signed-in user, the result is a null string cast to ObjectKey.
            return Session.CurrentUser != null ? Session.CurrentUser.ObjectKey : (ObjectKey)(String)null;
        }

        public string GetDownloadSetType()
        {
            bool isPlusUser = Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber;
            // Plus subscribers get "limitedDownloads"; everyone else, including a missing user,
            // gets "synced".
            return isPlusUser ? "limitedDownloads" : "synced";
        }
        #endregion
    }
}
