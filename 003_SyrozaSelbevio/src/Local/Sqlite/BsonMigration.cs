/*
 * Moves offline data from older BSON file storage into the object and offline-audio databases.
 * MigrateAsync(callback) stores the callback, then either starts right away or waits on the three
 * storages' StateChanged events until all of them report available. The work runs on a thread-pool
 * thread. Index files give a deduplicated set of object keys, and each key's model blob is
 * deserialized lazily and streamed into the target model database; after that, offline audio
 * tracks are loaded and inserted. Source storage is cleared only when its insert succeeds, and the
 * callback runs on the main thread and is then reset so another migration can begin.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Syroza.Data;
using Syroza.Selbevio.Data;

using Hyena;
using Hyena.Json.Bson;

namespace Syroza.Selbevio.Local.Sqlite {

    //
    // Machinery to migrate data from the old binary storage directories (with a BSON index)
    // to the new SQLite database
    //
    public sealed class BsonMigration {
        private const string TAG = "BsonMigration";

        /// <summary>
        /// Source storages: index files list the keys to migrate, and model files hold one
        /// serialized model per key. Both are cleared only after a successful model insert.
        /// </summary>
        private readonly FileStorage index_storage;
        private readonly FileStorage model_storage;
        private readonly FileStorage audio_storage;
        private readonly IObjectDatabase target_model_database;
        private readonly IOfflineAudioDatabase target_audio_database;

        /// <summary>
        /// Non-null from the MigrateAsync call until the callback has run on the main thread, so it
        /// also acts as the "migration in progress" flag.
        /// </summary>
        private Action migration_finished_callback;

        //
        // Default stuff for migrations
        //
        public BsonMigration (
            IObjectDatabase targetModelDatabase,
            IOfflineAudioDatabase targetAudioDatabase) : this (
                FileStorage.GetStorage ("indexes"),
                FileStorage.GetStorage ("metadata"),
                FileStorage.GetStorage ("audio"),
                targetModelDatabase,
                targetAudioDatabase)
        {
        }

        //
        // Handy for tests & debugging: setup a migration that stores stuff
        // to custom storage directories
        //
        public BsonMigration (
            FileStorage indexStorage,
            FileStorage modelStorage,
            FileStorage audioStorage,
            IObjectDatabase targetModelDatabase,
            IOfflineAudioDatabase targetAudioDatabase)
        {
            index_storage = indexStorage;
            model_storage = modelStorage;
            audio_storage = audioStorage;
            target_model_database = targetModelDatabase;
            target_audio_database = targetAudioDatabase;
        }

        /// <summary>
        /// Both counters grow only as the target databases consume the lazy enumerators, so they
        /// count items actually yielded to Insert. Each is set back to zero when its insert fails.
        /// </summary>
        public int MigratedModelsCount { get; private set; }
        public int MigratedPlaybackKeysCount { get; private set; }

        /// <summary>
        /// Fires for a change on any of the three storages but does nothing until all are
        /// available. It then unsubscribes from all three before starting, so one migration starts
        /// per MigrateAsync call even if several events follow.
        /// </summary>
        private void OnStorageStateChanged (object sender, EventArgs e)
        {
            if (index_storage.IsAvailable && model_storage.IsAvailable && audio_storage.IsAvailable) {
                index_storage.StateChanged -= OnStorageStateChanged;
                model_storage.StateChanged -= OnStorageStateChanged;
                audio_storage.StateChanged -= OnStorageStateChanged;

                MigrateAsync ();
            }
        }

        public void MigrateAsync (Action finishedCallback)
        {
            // A second call while the first is pending or running is rejected, since both would
            // share this single callback field.
            if (migration_finished_callback != null) {
                throw new InvalidOperationException ("only one migration can happen at a time");
            } else if (finishedCallback == null) {
                throw new ArgumentNullException ("finishedCallback");
            }
            // Assigned before the availability check so the deferred path through
            // OnStorageStateChanged finds it set.
            migration_finished_callback = finishedCallback;

            if (index_storage.IsAvailable && model_storage.IsAvailable && audio_storage.IsAvailable) {
                MigrateAsync ();
            } else {
                // If it doesn't look we are ready for migration, wait until we are ready
                index_storage.StateChanged += OnStorageStateChanged;
                model_storage.StateChanged += OnStorageStateChanged;
                audio_storage.StateChanged += OnStorageStateChanged;
            }
        }

        private void MigrateAsync ()
        {
            // The migration runs on a thread-pool thread, and exceptions are only logged here. The
            // callback still runs on the main thread when Migrate throws.
            ThreadAssist.SpawnThreadPool (() => {
                try {
                    Migrate ();
                } catch (Exception e) {
                    Log.Wtf (TAG, e, "Migrate() exploded", e.Message);
                    ThreadAssist.ProxyToMain (() => {
                        migration_finished_callback ();
                        migration_finished_callback = null;
                    });
                }
            });
        }

        /// <summary>
        /// Reads up to four named indexes and merges their keys into one HashSet. A key listed in
        /// several places, for example a track in SyncedTracks and again under an album's
        /// mapped-to, is therefore migrated once. A missing index is logged and skipped.
        /// </summary>
        private IEnumerable<ObjectKey> ReadObjectKeysToMigrate ()
        {
            using (Log.InfoTimer (TAG, "BSON index parsing")) {
                var keys = new HashSet<ObjectKey> ();
                var index_names = new string[] { "SyncedPlaylists", "SyncedArtists", "SyncedAlbums", "SyncedTracks" };
                foreach (var index_name in index_names) {
                    if (!index_storage.Has (index_name)) {
                        Log.Info (TAG, "BSON index does not exist for migration: {0}", index_name);
                        continue;
                    }

                    try {
                        index_storage.GetReadOnlyStream (index_name, (k, stream) => {
                            if (stream == null) {
                                Log.Warning (TAG, "index stream is null for index: {0}", index_name);
                                return;
                            }
                            ReadIndex (new BinaryReader (stream), keys);
                        });
                    } catch (FileNotFoundException) {
                        // Caught per index, so one vanished file doesn't stop the remaining
                        // indexes from being read.
                        Log.Wtf (TAG, "Encountered FileNotFoundException but index_storage.Has({0}) returned true", index_name);
                    }
                }
                return keys;
            }
        }

        /// <summary>
        /// Each entry is a BSON document. Its "key" field is collected, and its "mapped-to" field
        /// holds nested entries that are walked recursively, so keys at any depth are gathered.
        /// Other fields are ignored.
        /// </summary>
        private void ReadIndexEntry (BsonElement element, HashSet<ObjectKey> keys)
        {
            foreach (var entry_field in (IEnumerable<BsonElement>)element.Value) {
                switch (entry_field.Name) {
                    case "key":
                        keys.Add ((ObjectKey)entry_field.Value);
                        break;
                    case "mapped-to":
                        foreach (var mapped_field in (IEnumerable<BsonElement>)entry_field.Value) {
                            ReadIndexEntry (mapped_field, keys);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Only the top-level "data" element is read; each of its children is an index entry.
        /// </summary>
        private void ReadIndex (BinaryReader reader, HashSet<ObjectKey> keys)
        {
            foreach (var element in new SelbevioBsonSerializer ().Deserialize (reader)) {
                switch (element.Name) {
                    case "data":
                        foreach (var index_element in (IEnumerable<BsonElement>)element.Value) {
                            ReadIndexEntry (index_element, keys);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Lazy iterator: each model is read and deserialized only when Insert pulls the next item,
        /// so the models are never all held in memory at once. Keys whose blob is missing or fails
        /// to deserialize are logged and skipped, without ending the sequence.
        /// </summary>
        private IEnumerable<ObjectModel> ReadBsonModels ()
        {
            foreach (var key in ReadObjectKeysToMigrate ()) {
                ObjectModel model = null;
                try {
                    model_storage.GetReadOnlyStream (key, (k, stream) => {
                        if (stream == null) {
                            Log.Warning (TAG, "model stream is null for key: {0}", key);
                            return;
                        }

                        using (stream) {
                            var reader = new BinaryReader (stream);
                            var deserializer = new ObjectModelSerializer ();
                            model = deserializer.Deserialize (reader, false);
                        }
                    });
                } catch (Exception e) {
                    // Discards anything assigned before the exception, so a partly handled key is
                    // never yielded.
                    model = null;
                    Log.Warning (TAG, e, "Exception when deserializing {0} for migration", key);
                }

                if (model != null) {
                    MigratedModelsCount++;
                    yield return model;
                }
            }
        }

        /// <summary>
        /// Passes tracks through unchanged, only counting them as the target database enumerates
        /// them.
        /// </summary>
        private IEnumerable<OfflineAudioDatabaseTrack> ReadOfflineAudioDatabaseTracksToMigrate (
            BsonOfflineAudioDatabase sourceDatabase)
        {
            foreach (var track in sourceDatabase.SelectAll ()) {
                MigratedPlaybackKeysCount++;
                yield return track;
            }
        }

        private void Migrate ()
        {
            Log.Info (TAG, "Starting migration from BSON");

            // Migrate offline models
            using (Log.InfoTimer (TAG, "BSON model migration")) {
                // On error the BSON data is kept, so a later run can retry, and the model count is
                // zeroed. On success the model files are cleared first, then the indexes.
                target_model_database.Insert (ReadBsonModels (), (e) => {
                    if (e != null) {
                        Log.Wtf (TAG, e, "Error inserting models for migration; " +
                                 "SQL transaction rolled back/not committed; not deleting BSON data", e.Message);
                        MigratedModelsCount = 0;
                    } else {
                        using (Log.InfoTimer (TAG, "BSON model storage clear")) {
                            model_storage.Clear ();
                        }
                        
                        using (Log.InfoTimer (TAG, "BSON index storage clear")) {
                            index_storage.Clear ();
                        }
                    }
                });
            }

            // Migrate offline audio database playback keys
            using (Log.InfoTimer (TAG, "BSON audio playback key migration")) {
                var source_database = new BsonOfflineAudioDatabase ();
                // Loads synchronously on this worker thread. The result decides both whether to
                // insert and, further down, whether to delete the audio source.
                var result = source_database.BlockingLoad (audio_storage);
                var insert_failed = false;
                // Any non-Success result skips the insert, so the playback-key count stays at
                // zero.
                if (result != OfflineAudioDatabaseLoadResult.Success) {
                    Log.Info (TAG, "No BSON audio playback keys to migrate or error loading them ({0})", result);
                } else {
                    try {
                        target_audio_database.Insert (
                            ReadOfflineAudioDatabaseTracksToMigrate (source_database));
                    } catch (Exception e) {
                        Log.Wtf (TAG, e, "Failed to migrate offline audio database tracks; " +
                                 "SQL transaction rolled back/not committed; not deleting BSON data", e.Message);
                        MigratedPlaybackKeysCount = 0;
                        insert_failed = true;
                    }
                }

                // Any load result other than Error deletes the old audio data, including the case
                // where there was nothing to load, unless the insert failed.
                if (result != OfflineAudioDatabaseLoadResult.Error && !insert_failed) {
                    source_database.DeleteAll ();
                }
            }

            Log.Info (TAG, "Migrated {0} models", MigratedModelsCount);
            Log.Info (TAG, "Migrated {0} playback keys", MigratedPlaybackKeysCount);

            // The extra counts are logged only when the target is the SQLite implementation.
            var sql_database = target_model_database as SqliteObjectDatabase;
            if (sql_database != null) {
                Log.Info (TAG, "SQL models count: {0}", sql_database.ObjectModelCount);
                Log.Info (TAG, "SQL audio count: {0}", sql_database.OfflineAudioCount);
            }

            // Success path. The catch in MigrateAsync handles the case where Migrate throws before
            // reaching this point.
            ThreadAssist.ProxyToMain (() => {
                migration_finished_callback ();
                migration_finished_callback = null;
            });
        }
    }
}
