/*
 * Scans offline audio storage, classifies each stored path by its naming scheme, and reconciles
 * the files against the offline audio database so that a file is only kept while its playback key
 * can be decrypted with the user key. ShouldBuildIndex reads a one-byte version marker from
 * storage; when that marker is missing or older than the current version, BuildIndex walks every
 * path. For each path, ParsePath picks a case and IndexPath either removes the file or passes it
 * to the version 1 or version 2 indexer, which fills the in-memory index. RemoveInvalid then
 * deletes database rows that have no indexed file and clears the index, and only after that does
 * BuildIndex write the current version byte. Storage reads and writes report through callbacks, so
 * each one is paired with a ManualResetEvent that blocks the calling thread until the callback has
 * finished.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Hyena;

using Syroza.Crypto;
using Syroza.Data;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Local
{
    // This class handles the naming (and renaming, if necessary) of
    // offline audio. Name changes are necessary when upgrading from a
    // storage version lacking necessary naming flexibility.
    sealed class OfflineAudioIndexer
    {
        const string TAG = "OfflineAudioIndexer";

        /// <summary>
        /// ParsePath ignores any path ending in this suffix, so such files are never indexed or
        /// removed by a rebuild.
        /// </summary>
        public const string INDEX_SUFFIX = ".index";
        /// <summary>
        /// Marks a download in progress; a path with this suffix found during a rebuild is treated
        /// as partial and removed.
        /// </summary>
        const string DOWNLOADING_SUFFIX = ".downloading";

        // added to support short, stable directory names
        const string STORAGE_VERSION_PATH = "storage-version";
        // 0 - unversioned (no path contains a '.', and doesn't include a track version)
        // 1 - versioned, but not hashed (paths contain '.' for version and getting too long)
        // 2 - versioned, and hashed
        const int CURRENT_STORAGE_VERSION = 2;

        public OfflineAudioIndexer (SessionImplementationBase session, IOfflineAudioDatabase database, FileStorage storage)
        {
            this.session = session;
            this.database = database;
            this.storage = storage;
        }

        public static string GetPath (TrackPlaybackInfo trackPlaybackInfo) =>
            GetPath (trackPlaybackInfo.TrackKey);

        /// <summary>
        /// Current naming is "v2." followed by the key, which ParsePath splits on '.' expecting
        /// exactly two parts, so the key string must contain no '.' to be read back as V2.
        /// </summary>
        public static string GetPath (ObjectKey key) =>
            "v2." + (string) key;

        public static string GetLockPath (TrackPlaybackInfo trackPlaybackInfo) =>
            GetLockPath (trackPlaybackInfo.TrackKey);

        /// <summary>
        /// The lock path is the v2 path plus the downloading suffix, which is the same name
        /// RemoveAudio derives from a path when it deletes a partial file.
        /// </summary>
        public static string GetLockPath (ObjectKey key) =>
            "v2." + (string) key + DOWNLOADING_SUFFIX;

        /// <summary>
        /// Version 1 naming is key, '.', playback key version; for example key "abc" and version 3
        /// give "abc.3", which ParsePath reads back as V1 with version 3.
        /// </summary>
        public static string GetLegacyPath (ObjectKey key, int keyVersion) =>
            (string) key + "." + keyVersion;

        /// <summary>
        /// Result of ParsePath, where each value selects one branch in IndexPath.
        /// </summary>
        enum AudioStorageVersion
        {
            Ignore,
            Invalid,
            Downloading,
            V1,
            V2,
        }

        /// <summary>
        /// True when the marker is missing or its first byte is below CURRENT_STORAGE_VERSION; an
        /// empty marker makes ReadByte return -1, which also forces a rebuild.
        /// </summary>
        public bool ShouldBuildIndex
        {
            get
            {
                if (!storage.Has (STORAGE_VERSION_PATH)) {
                    return true;
                }

                var wait = new ManualResetEvent (false);
                var version = 0;
                storage.GetReadOnlyStream (STORAGE_VERSION_PATH,
                    (k, stream) => {
                        try {
                            version = stream.ReadByte (); // just one byte needed for the version
                        } finally {
                            stream.Close ();
                            wait.Set ();
                        }
                    });
                // Blocks until the read callback has stored the byte, so the comparison below sees
                // the value read from storage rather than the initial 0.
                wait.WaitOne ();
                return version < CURRENT_STORAGE_VERSION;
            }
        }

        /// <summary>
        /// Removing the marker makes the next ShouldBuildIndex return true.
        /// </summary>
        public void InvalidateIndex ()
        {
            storage.Remove (STORAGE_VERSION_PATH);
        }

        // this MUST run on a background thread, and may run for a significant
        // amount of time, e.g. >5sec for an infrequently accessed storage containing megabytes of data
        public void BuildIndex ()
        {
            ThreadAssist.AssertNotInMainThread ();

            // Starts from an empty index so entries from an earlier run cannot make RemoveInvalid
            // keep stale database rows.
            index.Clear ();

            using (Log.DebugTimer (TAG, nameof (BuildIndex))) {
                try {
                    foreach (var path in storage) {
                        IndexPath (path);
                    }
                } catch (Exception e) {
                    Log.Wtf (TAG, e, nameof (BuildIndex) + ", storage.GetEnumerator()",
                        "BuildIndex failed to iterate over paths in storage");
                    return;
                }
            }

            // Must follow the full scan, because any database row without an index entry is
            // treated as having no file on disk.
            RemoveInvalid ();

            // technically, we don't need to wait, but it's a bit odd to let someone else handle an exception here
            var wait = new ManualResetEvent (false);
            // Written last, so the marker records the current version only after the scan and
            // cleanup have completed.
            storage.GetReadWriteStream (STORAGE_VERSION_PATH,
                (k, stream) => {
                    try {
                        stream.WriteByte ((byte) CURRENT_STORAGE_VERSION);
                    } finally {
                        stream.Close ();
                        wait.Set ();
                    }
                });
            wait.WaitOne ();
        }

        /// <summary>
        /// Examples: "v2.abc" gives V2 with key abc; "abc.3" gives V1 with version 3; "abc" has one
        /// part and is Invalid; "abc.x" makes int.Parse throw and is reported as Invalid. For
        /// Ignore, Downloading and Invalid, the key stays Empty.
        /// </summary>
        AudioStorageVersion ParsePath (string path, out ObjectKey key, out int playbackKeyVersion)
        {
            key = ObjectKey.Empty;
            playbackKeyVersion = 0;

            try {
                // The suffix checks come before the split because a name such as
                // "v2.abc.downloading" has three parts and would otherwise be reported as Invalid.
                if (path == STORAGE_VERSION_PATH || path.EndsWith (INDEX_SUFFIX)) {
                    return AudioStorageVersion.Ignore;
                } else if (path.EndsWith (DOWNLOADING_SUFFIX)) {
                    return AudioStorageVersion.Downloading;
                }

                var parts = path.Split ('.');
                if (parts.Length != 2) {
                    Log.Warning (TAG, "unexpected file encountered: {0}", path);
                    return AudioStorageVersion.Invalid;
                }

                if (parts [0] == "v2") {
                    key = (ObjectKey) parts [1];
                    return AudioStorageVersion.V2;
                }

                key = (ObjectKey) parts [0];
                playbackKeyVersion = int.Parse (parts [1]);
                return AudioStorageVersion.V1;
            } catch (Exception e) {
                Log.Error (TAG, e, "unable to parse path: {0}", path);
                return AudioStorageVersion.Invalid;
            }
        }

        void RemoveInvalid ()
        {
            // Collects the keys whose rows should be dropped, so the database gets a single
            // batched Delete instead of one call per track.
            var toRemove = new HashSet<ObjectKey> ();
            foreach (var track in database.SelectAll ()) {
                if (index.TryGetValue (track.TrackKey, out var entry)) {
                    if (!entry.KeyVerified) {
                        try {
                            CryptoHelper.Decrypt (session.UserKey, track.PlaybackKey);
                        } catch {
                            Log.Info (TAG, "RemoveInvalid: removing {0} due to invalid playback key", track.TrackKey);
                            toRemove.Add (track.TrackKey);
                            // Passes false because the key is already in toRemove and is deleted
                            // in the batch below.
                            RemoveAudio (entry.Path, track.TrackKey, false);
                        }
                    }
                } else {
                    toRemove.Add (track.TrackKey);
                    Log.Info (TAG, "RemoveInvalid: removing {0}; exists in database but not on disk", track.TrackKey);
                }
            }

            if (toRemove.Count > 0) {
                database.Delete (toRemove);
            }

            toRemove = null;
            // The index is only needed while reconciling, so it is emptied once the database has
            // been cleaned.
            index.Clear ();
        }

        // This method is idempotent. It completely removes offline audio references from
        // all storages, i.e. storage and database. Callers should avoid calling this method directly,
        // and rather opt to use OfflineAudio's DeleteAudio method, which ensures playback and downloads
        // are appropriately stopped.
        public void RemoveAudio (string path, ObjectKey trackKey, bool removeFromDatabase = true)
        {
            // In a background process the files are left on disk, but the index entry and the
            // database row are still removed.
            if (!session.IsInBackgroundProcess) {
                try {
                    storage.Remove (path + DOWNLOADING_SUFFIX);
                    storage.Remove (path);
                } catch (Exception e) {
                    Log.Error (TAG, e, "storage exception when trying to remove {0}", path);
                }
            }

            index.Remove (trackKey);

            try {
                // An Empty key, as produced for unparseable paths or by the outdated V1 branch,
                // skips the database delete.
                if (removeFromDatabase && trackKey != ObjectKey.Empty) {
                    database.Delete (trackKey);
                }
            } catch (Exception e) {
                Log.Error (TAG, e, "database exception when trying to remove {0}", trackKey);
            }
        }

        // this method is expected to run on background thread
        void IndexPath (string path)
        {
            var trackKey = ObjectKey.Empty;
            var playbackKeyVersion = 0;

            try {
                // Any exception from parsing or from the V1 or V2 indexers falls through to the
                // catch below, which removes the file and its row.
                switch (ParsePath (path, out trackKey, out playbackKeyVersion))
                {
                case AudioStorageVersion.Ignore:
                    break;
                case AudioStorageVersion.Downloading:
                    Log.Info (TAG, "IndexPath: removing partially downloaded audio file: path={0}, key={1}", path, trackKey);
                    RemoveAudio (path, trackKey);
                    break;
                case AudioStorageVersion.Invalid:
                    RemoveAudio (path, trackKey);
                    break;
                case AudioStorageVersion.V1:
                    IndexV1Path (path, trackKey, playbackKeyVersion);
                    break;
                case AudioStorageVersion.V2:
                    IndexV2Path (path, trackKey);
                    break;
                default:
                    throw new InvalidOperationException ("unhandled AudioStorageVersion");
                }
            } catch (Exception e) {
                Log.Error (TAG, e, "IndexPath: removing {0} due to unknown reason", path);
                RemoveAudio (path, trackKey, true);
            }
        }

        /// <summary>
        /// Removes a V1 file when the database already holds a newer key version; otherwise it
        /// reads the file's stored key, checks that it decrypts, and copies it into the database.
        /// </summary>
        void IndexV1Path (string path, ObjectKey trackKey, int playbackKeyVersion)
        {
            // check if we have a newer version of the playback key:
            // this tells us that there was no selbevio://my/offline entry for this track (or it had been explicitly removed),
            // and so it shouldn't be present in the offline storage.
            if (database.Select (trackKey, out var keyVersion) && playbackKeyVersion < keyVersion) {
                Log.Info (TAG, "IndexV1Path: removing version {0} of {1} (new version={2})", trackKey, playbackKeyVersion, keyVersion);
                // Passes an Empty key so that the database row, which holds the newer version, is
                // kept while the file is deleted.
                RemoveAudio (path, ObjectKey.Empty);
                return;
            }

            var wait = new ManualResetEvent (false);
            storage.GetReadOnlyStream (path,
                (k, stream) => {
                    try {
                        // Up to 48 bytes from the start of the V1 file are read as the encrypted
                        // playback key and then test-decrypted with the user key.
                        var playbackKey = new byte [48];
                        if (stream == null) {
                            Log.Warning (TAG, "IndexV1Path: unable to open stream for {0}", path);
                            RemoveAudio (path, trackKey);
                        } else {
                            try {
                                using (stream) {
                                    stream.Read (playbackKey, 0, playbackKey.Length);
                                    CryptoHelper.Decrypt (session.UserKey, playbackKey);
                                }
                            } catch (Exception e) {
                                Log.Warning (TAG, e, "IndexV1Path: removing {0} due to invalid playback key", trackKey);
                                RemoveAudio (path, trackKey);
                                // This return only leaves the callback; the finally block still
                                // sets the event so that IndexV1Path stops waiting.
                                return;
                            }

                            try {
                                // MP3 was the only format saved to offline storage before the change
                                // to include media type and quality.
                                database.Insert (trackKey, playbackKeyVersion, playbackKey, MediaType.MP3.ToServerString (), StreamQuality.High);
                            } catch (Exception e) {
                                Log.Error (TAG, e, "IndexV1Path: unable to insert playback key into database for {0}", trackKey);
                                RemoveAudio (path, trackKey);
                            }

                            // The entry is marked verified because the decrypt above succeeded.
                            index [trackKey] = new IndexEntry {
                                Path = path,
                                KeyVerified = true,
                            };
                        }
                    } finally {
                        wait.Set ();
                    }
                    return;
                });
            wait.WaitOne ();
        }

        /// <summary>
        /// A V2 file carries no key of its own, so it is kept only when the database has a row for
        /// the track whose playback key decrypts with the user key.
        /// </summary>
        void IndexV2Path (string path, ObjectKey trackKey)
        {
            if (database.Select (trackKey, out var keyVersion, out var playbackKey, out var mediaType, out var quality)) {
                try {
                    CryptoHelper.Decrypt (session.UserKey, playbackKey);
                    index [trackKey] = new IndexEntry {
                        Path = path,
                        KeyVerified = true,
                    };
                } catch (Exception e) {
                    Log.Warning (TAG, e, "IndexV2Path: removing {0} due to invalid playback key", path);
                    RemoveAudio (path, trackKey);
                }
            } else {
                Log.Warning (TAG, "IndexV2Path: removing {0} due to missing playback key", path);
                RemoveAudio (path, trackKey);
            }
        }

        /// <summary>
        /// Value stored per track in the index: the storage path and whether its playback key has
        /// already been decrypted successfully.
        /// </summary>
        struct IndexEntry {
            public string Path;
            public bool KeyVerified;
        }

        readonly SessionImplementationBase session;
        readonly IOfflineAudioDatabase database;
        readonly FileStorage storage;

        /// <summary>
        /// Maps a track key to its file; it is filled only during BuildIndex and emptied again by
        /// RemoveInvalid.
        /// </summary>
        readonly Dictionary<ObjectKey, IndexEntry> index = new Dictionary<ObjectKey, IndexEntry> ();
    }
}
