/*
 * Keeps object models, the parent/child links between their keys, offline audio records, and
 * synced and favorite key lists in one SQLite database, and answers the offline queries built on
 * those tables. On open it checks the schema checksum, upgrades table definitions to the current
 * user_version, and runs a BSON import unless ObjectModels and OfflineAudio both already hold
 * rows. is_opened and IsOfflineAvailable are set, and both state events raised, only in that
 * import's completion callback. Writes go through Connection.RunInTransaction. Full model reads go
 * through RawSelect, which maps columns onto writable reflected properties using a column-name
 * list cached from the first query; the list, key-query and offline-audio reads return empty, zero
 * or false until IsOfflineAvailable is true.
 */
using System;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Data;
using Syroza.Selbevio.Player;
using Sqlite;

namespace Syroza.Selbevio.Local.Sqlite
{
    public sealed class SqliteObjectDatabase : SqliteDatabase, IObjectDatabase,
        IObjectModelQueriesInternal, IOfflineAudioDatabase, ICollectionKeyDatabase, IObjectModelQueries
    {
        /// <summary>
        /// Tag passed to every Log call made by this class.
        /// </summary>
        private const string TAG = "SqliteObjectDatabase";
        /// <summary>
        /// Column names of an ObjectModels result row, filled by the first row RawSelect ever reads
        /// and reused for every later query.
        /// </summary>
        private List<string> object_model_column_names;
        /// <summary>
        /// Set only in the completion callback built in OnOpened, so IsAvailable stays false until
        /// the BSON import step has finished, even when storage is available.
        /// </summary>
        private bool is_opened;
        private SessionImplementationBase session;
        /// <summary>
        /// Id returned by session.StartMigration when an import begins; it stays Guid.Empty when no
        /// import was started, which tells the OnOpened callback to skip FinishMigration.
        /// </summary>
        private Guid bson_migration_id;
        /// <summary>
        /// Lock for the one-time fill of object_model_column_names, so two readers cannot both
        /// build the list.
        /// </summary>
        private object mutex = new object ();

        /// <summary>
        /// The storage handler is attached before Open so storage state changes are forwarded as
        /// StateChanged from the start. session may be null, in which case the import runs without
        /// start or finish notifications.
        /// </summary>
        public SqliteObjectDatabase (SessionImplementationBase session, bool readOnly) : base (
            Syroza.Selbevio.Local.FileStorage.GetRootStorage (FileStorageType.Internal), "objects.sqlite", readOnly)
        {
            this.session = session;
            this.FileStorage.StateChanged += OnFileStoreStateChanged;
            Open ();
        }

        public event EventHandler StateChanged;
        public event EventHandler OfflineStateChanged;

        /// <summary>
        /// True only when the backing storage reports available and the open-plus-import sequence
        /// has completed.
        /// </summary>
        public override bool IsAvailable {
            get { return FileStorage.IsAvailable && is_opened; }
        }

        /// <summary>
        /// Becomes true in the same callback that sets is_opened; the list, key and offline-audio
        /// reads check it and return empty, zero or false while it is false.
        /// </summary>
        public bool IsOfflineAvailable {
            get; private set;
        }

        /// <summary>
        /// Returns this instance, which implements IObjectModelQueries itself.
        /// </summary>
        public IObjectModelQueries Queries {
            get { return this; }
        }

        /// <summary>
        /// Storage availability changes are re-raised as this database's StateChanged.
        /// </summary>
        private void OnFileStoreStateChanged (object sender, EventArgs e)
        {
            OnStateChanged ();
        }

        /// <summary>
        /// Goes through ThreadAssist.ProxyToMainIfNotNull, so subscribers run on the main thread
        /// and nothing is dispatched when there are none.
        /// </summary>
        private void OnStateChanged ()
        {
            ThreadAssist.ProxyToMainIfNotNull (StateChanged, delegate (EventHandler handler) {
                handler (this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Same main-thread dispatch for OfflineStateChanged, which is raised when an import starts
        /// and again when it completes.
        /// </summary>
        private void OnOfflineStateChanged ()
        {
            ThreadAssist.ProxyToMainIfNotNull (OfflineStateChanged, delegate (EventHandler handler) {
                handler (this, EventArgs.Empty);
            });
        }

        /// <summary>
        /// Order matters here: the checksum check runs before any table is touched, table
        /// definitions are upgraded before the import writes rows into them, and the availability
        /// flags are set only in the import's completion callback.
        /// </summary>
        protected override void OnOpened ()
        {
            if (!SchemaMigrations.VerifySchema ()) {
                string message = String.Format ("{0}: schema has changed without a migration defined! Current Version: {1}, Expected Checksum: {2}, Got Checksum: {3}",
                    TAG,
                    SchemaMigrations.CurrentSchemaVersion,
                    SchemaMigrations.ExpectedSchemaChecksum,
                    SchemaMigrations.CurrentSchemaDefinitionsChecksum
                );

                // A schema mismatch is raised twice: once posted to the main thread through
                // ProxyToMainAlways, and once thrown here to abort opening, so neither
                // ConfigurePermanentSchema nor the import runs against unverified definitions.
                ThreadAssist.ProxyToMainAlways (delegate {
                    throw new Exception (message);
                });

                throw new Exception (message);
            }

            ConfigurePermanentSchema ();

            MigrateFromBson (delegate {
                // FinishMigration is called only when a session exists and this open actually
                // started an import.
                if (session != null && bson_migration_id != Guid.Empty) {
                    session.FinishMigration (bson_migration_id);
                }
                // The flags are set before the events fire, so handlers that read IsAvailable or
                // IsOfflineAvailable already see true.
                is_opened = true;
                IsOfflineAvailable = true;
                OnStateChanged ();
                OnOfflineStateChanged ();
            });
        }

        /// <summary>
        /// When no import is needed, finishedCallback runs synchronously. Otherwise it is handed to
        /// BsonMigration.MigrateAsync, so a caller cannot assume the callback has run by the time
        /// this returns.
        /// </summary>
        private void MigrateFromBson (Action finishedCallback)
        {
            // A read-only database cannot receive imported rows, so it is treated as already
            // finished.
            if (IsReadOnly) {
                finishedCallback ();
                return;
            }

            // We consider migration done if we have some number of models stored
            // AND if we have some number of offline audio tracks stored. This accomodates
            // users who are upgrading that don't have offline audio yet.

            if (OfflineAudioCount > 0 && ObjectModelCount > 0) {
                finishedCallback ();
                return;
            }

            if (session != null) {
                // The id is kept so the completion callback can report back to the same session.
                bson_migration_id = session.StartMigration ();
            }

            // Raised while IsOfflineAvailable is still false, so listeners see that offline data
            // is not ready for the duration of the import.
            OnOfflineStateChanged ();
            new BsonMigration (this, this).MigrateAsync (finishedCallback);
        }

        /// <summary>
        /// No temporary schema is used, so the sequence is always empty.
        /// </summary>
        public IEnumerable<string> GetTemporarySchema ()
        {
            return Enumerable.Empty<string> ();
        }

        private void ConfigurePermanentSchema ()
        {
            if (IsReadOnly) {
                return;
            }

            // SQLite reports user_version as 0 until it has been set, which routes older files
            // through the legacy table check below.
            int user_schema_version = Connection.CreateCommand ("PRAGMA user_version").ExecuteScalar<int> ();

            // First remove legacy _DbConfig table if we still have it
            if (user_schema_version <= 0 && Connection.CreateCommand ("SELECT 1 FROM sqlite_master WHERE type='table' AND name='_DbConfig'").ExecuteScalar<bool> ()) {
                // Values are cast to INTEGER before ordering, so a stored '10' ranks above '9'.
                // The highest recorded version becomes the starting point, and then the legacy
                // table is dropped.
                user_schema_version = Connection.CreateCommand ("SELECT Value FROM _DbConfig WHERE Name = 'SchemaVersion' ORDER BY CAST(Value AS INTEGER) DESC LIMIT 1").ExecuteScalar<int> ();
                Connection.CreateCommand ("DROP TABLE _DbConfig").ExecuteNonQuery ();
                Log.Info (TAG, "Dropped legacy _DbConfig table");
            }

            // Example: a file at v3 with a current version of v5 runs RunMigrations from 3 and
            // then sets user_version to 5. A version equal to or above the current one takes the
            // else branch and only logs.
            if (user_schema_version < SchemaMigrations.CurrentSchemaVersion) {
                Log.Info (TAG, "Migrating table definitions from v{0} to v{1} ({2})",
                    user_schema_version,
                    SchemaMigrations.CurrentSchemaVersion,
                    SchemaMigrations.CurrentSchemaDefinitionsChecksum
                );

                // The migration steps and the new version stamp run inside one transaction, so the
                // stamp is committed together with the table changes.
                Connection.RunInTransaction (delegate {
                    SchemaMigrations.RunMigrations (Connection, user_schema_version);
                    Connection.CreateCommand ("PRAGMA user_version = " + SchemaMigrations.CurrentSchemaVersion).ExecuteNonQuery ();
                });
            } else {
                Log.Info (TAG, "Table definitions up to date at v{0} ({1})",
                    SchemaMigrations.CurrentSchemaVersion, SchemaMigrations.CurrentSchemaDefinitionsChecksum);
            }
        }

        /// <summary>
        /// Flattens the per-model command sequences in model order. Both methods are lazy, so each
        /// command is created only when Insert's loop reaches it, inside its transaction.
        /// </summary>
        private IEnumerable<SqliteCommand> GetBoundInsertCommands (IEnumerable<ObjectModel> models)
        {
            return models.SelectMany (model => GetBoundInsertCommands (model), (model, command) => command);
        }

        /// <summary>
        /// Yields, in order: the ObjectModels upsert; then, for albums, the replacement of the
        /// artist link; then, for albums and playlists with non-null TrackKeys, a full replacement
        /// of their track links.
        /// </summary>
        private IEnumerable<SqliteCommand> GetBoundInsertCommands (ObjectModel model)
        {
            Type type = model.GetType ();

            var sql_parameters = new SqliteParameters ();
            var sql_builder = new StringBuilder ();
            var sql_values_builder = new StringBuilder ();

            sql_builder.AppendFormat ("INSERT OR REPLACE INTO ObjectModels (", type.Name);

            // Each reflected named property becomes both a column and a named parameter. For
            // properties Name and Type the SQL is INSERT OR REPLACE INTO ObjectModels (Name, Type)
            // VALUES (:Name, :Type).
            foreach (var prop in ObjectModelReflection.GetNamedPropertiesForType (type)) {
                var key = prop.Value.Name;
                var value = prop.Value.GetValue (model);
                sql_parameters.Add (key, value);

                sql_builder.Append (key);
                sql_builder.Append (", ");

                sql_values_builder.Append (":");
                sql_values_builder.Append (key);
                sql_values_builder.Append (", ");
            }
            // Trims the trailing ", " left by the loop from the column list; the same trim is
            // applied after the values list is appended.
            sql_builder.Length -= 2;
            sql_builder.Append (") VALUES (");
            sql_builder.Append (sql_values_builder);
            sql_builder.Length -= 2;
            sql_builder.Append (")");

            // ObjectModels table command
            var command = Connection.CreateCommand (sql_builder.ToString ());
            command.Parameters = sql_parameters;
            yield return command;

            // Update ObjectKey relationship table entries
            Func<ObjectKey, SqliteCommand> parent_delete_command = p => Connection.CreateCommand (
                "DELETE FROM ObjectKeys WHERE ParentObjectKey = :parent",
                "parent", p);

            // Builds one link row from the child key, the parent key, the parent's type code and
            // an optional artist key.
            Func<ObjectKey, ObjectKey, String, ObjectKey?, SqliteCommand> parent_insert_command = (k, pk, pt, ak) => Connection.CreateCommand (
                "INSERT INTO ObjectKeys (ObjectKey, ParentObjectKey, ParentType, ArtistKey) " +
                    "VALUES (:objectKey, :parentObjectKey, :parentType, :artistKey)",
                "objectKey", k, "parentObjectKey", pk, "parentType", pt, "artistKey", ak);

            // Only album and playlist models get link rows; any other model yields just the
            // ObjectModels command.
            var source = model as Source;
            var album = model as Album;
            var playlist = model as Playlist;

            // An album is recorded as a child of its artist with ParentType "r". The album's
            // existing artist row is deleted first, so each insert replaces that album's link
            // rather than adding to it.
            if (album != null) {
                yield return Connection.CreateCommand (
                    "DELETE FROM ObjectKeys WHERE ObjectKey = :objectKey AND ParentType = :parentType",
                    "objectKey", album.ObjectKey, "parentType", "r");
                yield return parent_insert_command (album.ObjectKey, album.ArtistKey, "r", album.ArtistKey);
            }

            if (album != null || playlist != null) {
                // A null TrackKeys leaves existing track links untouched, while an empty list
                // deletes them all and inserts none.
                if (source.TrackKeys != null) {
                    // Clears every link naming this source as parent before reinserting, so tracks
                    // dropped from the source lose their link.
                    yield return parent_delete_command (source.ObjectKey);

                    foreach (var track_key in source.TrackKeys) {
                        // Each row carries the source's Type as ParentType. Albums also stamp
                        // their ArtistKey, and playlists store null. Rows are inserted in
                        // TrackKeys order, which GetSyncedTracks reads back through the ObjectKeys
                        // rowid.
                        yield return parent_insert_command (track_key,
                            source.ObjectKey, source.Type, album == null ? (ObjectKey)(string)null : album.ArtistKey);
                    }
                }
            }
        }

        /// <summary>
        /// Read together with OfflineAudioCount in MigrateFromBson to decide whether a BSON import
        /// is still needed.
        /// </summary>
        internal int ObjectModelCount {
            get {
                return Connection.CreateCommand ("SELECT COUNT(ObjectKey) FROM ObjectModels").ExecuteScalar<int> ();
            }
        }

        internal int OfflineAudioCount {
            get {
                return Connection.CreateCommand ("SELECT COUNT(TrackKey) FROM OfflineAudio").ExecuteScalar<int> ();
            }
        }

        public bool CanStoreModelOffline(ObjectModel model)
        {
            return SchemaMigrations.CanStoreModelOffline(model);
        }

        /// <summary>
        /// Argument errors throw immediately. Any failure while building or executing commands is
        /// passed to callback instead of being thrown, and callback(null) runs only after the
        /// transaction call returns.
        /// </summary>
        public void Insert (IEnumerable<ObjectModel> models, Action<Exception> callback)
        {
            if (models == null) {
                throw new ArgumentNullException ("models");
            } else if (callback == null) {
                throw new ArgumentNullException ("callback");
            }

            try {
                // All models and their link rows go through a single transaction, so one call is
                // one commit whatever the model count.
                Connection.RunInTransaction (delegate {
                    foreach (var command in GetBoundInsertCommands (models)) {
                        command.ExecuteNonQuery ();
                    }
                });

                callback (null);
            } catch (Exception e) {
                callback (e);
            }
        }

        /// <summary>
        /// Wraps the model in an array and reuses the batch path.
        /// </summary>
        public void Insert (ObjectModel model, Action<Exception> callback)
        {
            Insert (new ObjectModel [] { model }, callback);
        }

        /// <summary>
        /// True when at least one ObjectModels row has this key.
        /// </summary>
        public bool Exists (ObjectKey key)
        {
            return ExistsIn ("ObjectModels", key);
        }

        /// <summary>
        /// Reads every key into a list before invoking callback once. On failure, callback receives
        /// (null, e).
        /// </summary>
        public void SelectAllKeys (Action<IEnumerable<ObjectKey>, Exception> callback)
        {
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }

            var command = Connection.CreateCommand ("SELECT ObjectKey from ObjectModels");
            try {
                using (var reader = command.ExecuteReader ()) {
                    var keys = new List<ObjectKey> ();

                    while (reader.Read ()) {
                        keys.Add (reader.GetValue<ObjectKey> (0));
                    }

                    callback (keys, null);
                }
            } catch (Exception e) {
                callback (null, e);
            }
        }

        /// <summary>
        /// callback runs once per model. An empty table produces a single (null, null) call, so the
        /// caller still learns that the scan ended. An error produces (null, e), possibly after
        /// some models were already delivered.
        /// </summary>
        public void SelectAll (Action<ObjectModel, Exception> callback)
        {
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }

            try {
                bool models = false;
                foreach (var model in RawSelect (SELECT_OBJECT_MODELS_PREAMBLE)) {
                    models = true;
                    callback (model, null);
                }

                if (!models) {
                    callback (null, null);
                }
            } catch (Exception e) {
                callback (null, e);
            }
        }

        /// <summary>
        /// LIMIT 1 means callback runs at most once with a model, or once with (null, null) when
        /// the key is absent.
        /// </summary>
        public void Select (ObjectKey key, Action<ObjectModel, Exception> callback)
        {
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }

            WhereSelect ("model.ObjectKey = :key LIMIT 1", null, callback,
                new SqliteParameters { { "key", key } });
        }

        /// <summary>
        /// Gives each key its own parameter: keys k1 and k2 produce model.ObjectKey in
        /// (:key0,:key1), with the trailing comma trimmed before the closing parenthesis.
        /// </summary>
        public void Select (IEnumerable<ObjectKey> keys, Action<ObjectModel, Exception> callback)
        {
            if (callback == null) {
                throw new ArgumentNullException ("callback");
            }

            var parameters = new SqliteParameters ();
            var builder = new StringBuilder ();
            builder.Append ("model.ObjectKey in (");
            int index = 0;
            foreach (var key in keys) {
                var name = "key" + index++;
                parameters.Add (name, key);
                builder.Append (':');
                builder.Append (name);
                builder.Append (",");
            }
            builder.Length -= 1;
            builder.Append (')');

            WhereSelect (builder.ToString (), null, callback, parameters);
        }

        /// <summary>
        /// Builds "SELECT model.* FROM ObjectModels model [afterFrom] WHERE whereClause" with the
        /// same callback contract as SelectAll. whereClause and afterFrom are inserted verbatim, so
        /// values must come through queryParameters.
        /// </summary>
        private void WhereSelect (string whereClause, string afterFrom, Action<ObjectModel, Exception> modelCallback, SqliteParameters queryParameters = null)
        {
            string sql = SELECT_OBJECT_MODELS_PREAMBLE;

            if (afterFrom != null) {
                sql += " " + afterFrom + " ";
            }

            if (whereClause != null) {
                sql += " WHERE " + whereClause;
            }

            try {
                bool models = false;
                // RawSelect is lazy, so query and mapping errors surface during this loop, which
                // is why the loop sits inside the try.
                foreach (var model in RawSelect (sql, queryParameters)) {
                    models = true;
                    modelCallback (model, null);
                }

                if (!models) {
                    modelCallback (null, null);
                }
            } catch (Exception e) {
                modelCallback (null, e);
            }
        }

        /// <summary>
        /// Lazy iterator: the command runs, and the reader stays open, only while the caller
        /// enumerates. Disposing the enumerator closes the reader through the using block.
        /// </summary>
        private IEnumerable<ObjectModel> RawSelect (string sql, SqliteParameters queryParameters = null)
        {
            var select_command = Connection.CreateCommand (sql, queryParameters);
            using (var reader = select_command.ExecuteReader ()) {
                while (reader.Read ()) {
                    lock (mutex) {
                        // The names are captured once from whichever query runs first and reused
                        // for all later ones. Every SQL passed here must therefore return the
                        // ObjectModels columns first, in table order, with Type at index 0 and
                        // ObjectKey at index 1; columns past the cached count are not read.
                        if (object_model_column_names == null) {
                            object_model_column_names = new List<string> ();
                            for (int i = 0; i < reader.Count; i++) {
                                object_model_column_names.Add (reader.GetColumnName (i));
                            }
                        }
                    }

                    var type = reader.GetValue<ObjectType> (0);
                    var key = reader.GetValue<ObjectKey> (1);

                    // The type column picks the concrete model class through ModelFactory, and
                    // that class's reflected properties then decide which columns are copied.
                    var model = ModelFactory.GetInstance<ObjectModel> (type, key);

                    var properties = ObjectModelReflection.GetNamedPropertiesForType (model.GetType ());
                    // Starts at 2 because type and key were consumed above. Columns with no
                    // matching writable property are skipped.
                    for (int i = 2; i < object_model_column_names.Count; i++) {
                        var column = object_model_column_names [i];

                        ObjectModelReflectionProperty property;
                        if (properties.TryGetValue (column, out property) && property.CanWrite) {
                            var value = reader.GetValue (i, property.PropertyType);
                            property.SetValue (model, value);
                        }
                    }

                    // A DoneLoading failure is logged and the model is still yielded, so one bad
                    // row does not end the enumeration.
                    try {
                        model.DoneLoading (true);
                    } catch (Exception e) {
                        Log.Error (TAG, e, "DoneLoading failed!");
                    }

                    yield return model;
                }
            }
        }

        /// <summary>
        /// Removes the model and the link rows where it is the child; link rows naming it as
        /// ParentObjectKey are kept.
        /// </summary>
        public void Delete (ObjectKey key)
        {
            Connection.RunInTransaction (delegate {
                Connection.CreateCommand (
                    "DELETE FROM ObjectModels WHERE ObjectKey = :key", "key", key).ExecuteNonQuery ();

                Connection.CreateCommand (
                    "DELETE FROM ObjectKeys WHERE ObjectKey = :key", "key", key).ExecuteNonQuery ();
            });
        }

        /// <summary>
        /// Prepares both delete commands once and rebinds objectKey for each key before any
        /// execution, all in one transaction. TrimDatabase uses this.
        /// </summary>
        private void Delete (IEnumerable<ObjectKey> keys)
        {
            var parameters = new Dictionary<string, object> (1) {
                { "objectKey", ObjectKey.Empty }
            };

            var modelsSql = "DELETE FROM ObjectModels WHERE ObjectKey = :objectKey";
            var keysSql = "DELETE FROM ObjectKeys WHERE ObjectKey = :objectKey";

            var preparedOMCmd = Connection.CreateCommand(modelsSql, parameters);
            var preparedOKCmd = Connection.CreateCommand(keysSql, parameters);

            Connection.RunInTransaction (delegate {
                foreach (var key in keys) {
                    preparedOMCmd.Parameters ["objectKey"] = key;
                    preparedOKCmd.Parameters ["objectKey"] = key;
                    preparedOMCmd.ExecuteNonQuery ();
                    preparedOKCmd.ExecuteNonQuery ();
                }
            });
        }

        /// <summary>
        /// Clears models, links, synced keys and favorites in one transaction; OfflineAudio rows
        /// are not touched.
        /// </summary>
        public void DeleteAll ()
        {
            Connection.RunInTransaction (delegate {
                Connection.CreateCommand ("DELETE FROM ObjectModels").ExecuteNonQuery ();
                Connection.CreateCommand ("DELETE FROM ObjectKeys").ExecuteNonQuery ();
                Connection.CreateCommand ("DELETE FROM SyncKeys").ExecuteNonQuery ();
                Connection.CreateCommand ("DELETE FROM FavoriteKeys").ExecuteNonQuery ();
            });
        }

        /// <summary>
        /// Deletes models whose keys are absent from SyncKeys, lowest ROWID first, and returns the
        /// removed count as a percentage of the planned count.
        /// </summary>
        public int TrimDatabase (ObjectDatabaseTrimLevel level = ObjectDatabaseTrimLevel.Moderate)
        {
            var selectClause = "SELECT ObjectKey FROM ObjectModels WHERE ObjectKey NOT IN";

            var subqueryClause =
                "SELECT ObjectKey From SyncKeys";

            var keysSql = String.Format("{0} ({1})", selectClause, subqueryClause);

            var deleteCount = 1;

            // Complete skips both the count and the LIMIT and selects every unsynced model.
            if (level != ObjectDatabaseTrimLevel.Complete) {
                var unsyncedCountQuery = String.Format ("SELECT COUNT(ObjectKey) FROM ObjectModels WHERE ObjectKey NOT IN ({0})", subqueryClause);

                var unsyncedCount = Connection.CreateCommand(unsyncedCountQuery).ExecuteScalar<int>();
                // The level's integer value is treated as a percent of the unsynced rows and
                // rounded up. With 250 unsynced rows and a value of 30, deleteCount is ceil(75.0)
                // = 75, and the query gets LIMIT 75.
                deleteCount = (int)Math.Ceiling((unsyncedCount * ((int)level / 100.0f)));

                // Ordering by ROWID ascending picks the rows with the lowest rowids first.
                keysSql += String.Format(@" ORDER BY ObjectModels.ROWID ASC LIMIT {0};", deleteCount);
            } else {
                keysSql += String.Format(@";");
            }

            // The keys are read fully into a list before deletion, so the select reader is closed
            // when the deletes run.
            var objectKeys = QueryObjectKeys(keysSql);
            Delete(objectKeys);

            // If all 75 planned rows in the example above were deleted, this returns 100.
            return (int)Math.Round(objectKeys.Count() * 100.0f / deleteCount);
        }

        #region ICollectionKeyDatabase impl

        /// <summary>
        /// This SQLite store always reports support for collection keys.
        /// </summary>
        public bool AreSupported {
            get { return true; }
        }

        #endregion

        
        #region Sync Up / Offline helpers
        
        /// <summary>
        /// Returns 0 without querying while offline data is not ready.
        /// </summary>
        public int SyncedArtistsCount {
            get {
                return IsOfflineAvailable
                    ? Connection.CreateCommand ("SELECT COUNT(*) FROM InferredSyncedArtists").ExecuteScalar<int>()
                    : 0;
            }
        }

        /// <summary>
        /// False when offline data is not ready or the artist has no row in InferredSyncedArtists.
        /// </summary>
        public bool HaveSyncedArtist (ObjectKey artistKey)
        {
            if (!IsOfflineAvailable) {
                return false;
            }
            return Connection.CreateCommand ("SELECT 1 FROM InferredSyncedArtists WHERE ArtistKey = :key",
                "key", artistKey).ExecuteScalar<bool> ();
        }

        /// <summary>
        /// Counts distinct tracks that are linked to the playlist with ParentType 'p' and also have
        /// an OfflineAudio row, so a track listed twice counts once. It does not check
        /// IsOfflineAvailable.
        /// </summary>
        public int GetSyncedTrackCountForPlaylist (ObjectKey playlistKey)
        {
            return Connection.CreateCommand ("SELECT COUNT(DISTINCT ok.ObjectKey) " +
                "FROM ObjectKeys ok, OfflineAudio oa WHERE ok.ParentType = :parentType AND ok.ParentObjectKey = :key " +
                "AND ok.ObjectKey = oa.TrackKey",
                "key", playlistKey, "parentType", "p").ExecuteScalar<int> ();
        }

        public IEnumerable<ObjectKey> GetOfflinePlayableKeys()
        {
            // UNION drops keys that appear in more than one view, so each key is returned once.
            // QueryObjectKeys reads only the first column of each row.
            return QueryObjectKeys (@"
                SELECT * FROM SyncedTracks
                UNION SELECT * FROM SyncedArtists
                UNION SELECT * FROM SyncedPlaylists
                UNION SELECT * FROM SyncedAlbums
            ");
        }

        public IEnumerable<ObjectKey> GetOfflinePlayableTrackKeys ()
        {
            return QueryObjectKeys (@"SELECT * FROM SyncedTracks");
        }

        public IEnumerable<ObjectKey> GetOfflineCollectionPlayableTrackKeys () {
            // Keeps tracks that are children of an album (ParentType a) and also appear in
            // SyncedTracks. INTERSECT also removes duplicates.
            return QueryObjectKeys (@"
                SELECT ObjectKey FROM ObjectKeys WHERE ParentType is ""a""
                INTERSECT SELECT ObjectKey FROM SyncedTracks");
        }

        public IEnumerable<ObjectKey> GetParentKeysForTrack (Track track)
        {
            // LIMIT 1 returns at most one parent even when the track is linked to several albums
            // or playlists. With no ORDER BY, which parent comes back is not fixed.
            return QueryObjectKeys (@"
                SELECT ParentObjectKey
                FROM ObjectKeys
                WHERE ObjectKey = :key
                LIMIT 1
            ", "key", track.ObjectKey);
        }

        public ListModel<ObjectModel> GetSelectDownloads()
        {
            // Only models that have a SyncKeys row are returned, newest SortId first. SQLite sorts
            // NULL lowest, so rows without a SortId come last in descending order.
            var sql = @"SELECT   ObjectModels.*
                          FROM     ObjectModels INNER JOIN SyncKeys ON ObjectModels.ObjectKey = SyncKeys.ObjectKey
                          ORDER BY SyncKeys.SortId DESC;";
            return GetListModelQuery<ObjectModel>(sql);
        }

        /// <summary>
        /// Both preambles alias ObjectModels as model, which the where clauses built elsewhere in
        /// this class rely on.
        /// </summary>
        const string SELECT_OBJECT_MODELS_PREAMBLE = "SELECT model.* FROM ObjectModels model";
        const string SELECT_DISTINCT_OBJECT_MODELS_PREAMBLE = "SELECT DISTINCT model.* FROM ObjectModels model";

        /// <summary>
        /// Chooses between two fixed queries; includePlaylists only adds the playlist branch at the
        /// top.
        /// </summary>
        public ListModel<ObjectModel> GetDownloadedObjects(bool includePlaylists)
        {
            var sql = String.Empty;
            if (includePlaylists) {
                // Four branches are merged with UNION. Playlists are the rows whose key starts
                // with p. The album model is returned for an album with more than one synced
                // track, and also when exactly one model has that AlbumKey. The track model itself
                // is returned when a multi-model album has exactly one synced track. The outer
                // query sorts newest DateTimeAdded first.
                sql = @"SELECT * FROM (
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    from SyncKeys
                    INNER JOIN ObjectModels ON SyncKeys.ObjectKey = ObjectModels.ObjectKey
                    where SyncKeys.ObjectKey LIKE 'p%'
                        UNION
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    FROM SyncKeys
                    INNER JOIN ObjectKeys ON SyncKeys.ObjectKey = ObjectKeys.ObjectKey
                    INNER JOIN ObjectModels ON ObjectKeys.ParentObjectKey = ObjectModels.ObjectKey
                    WHERE ObjectKeys.ParentType='a'
                    GROUP BY ObjectKeys.ParentObjectKey HAVING COUNT(SyncKeys.ObjectKey) > 1
                        UNION
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    FROM SyncKeys
                    INNER JOIN ObjectKeys ON SyncKeys.ObjectKey = ObjectKeys.ObjectKey
                    INNER JOIN ObjectModels ON ObjectKeys.ParentObjectKey = ObjectModels.ObjectKey
                    WHERE ObjectKeys.ParentType='a'
                        AND (SELECT COUNT(*) FROM ObjectModels WHERE AlbumKey = ObjectKeys.ParentObjectKey) = 1
                        UNION
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    FROM SyncKeys
                    INNER JOIN ObjectKeys ON SyncKeys.ObjectKey = ObjectKeys.ObjectKey
                    INNER JOIN ObjectModels ON ObjectKeys.ObjectKey = ObjectModels.ObjectKey
                    WHERE ObjectKeys.ParentType='a'
                    AND (SELECT COUNT(*) FROM ObjectModels WHERE AlbumKey = ObjectKeys.ParentObjectKey) > 1
                    GROUP BY ObjectKeys.ParentObjectKey HAVING COUNT(SyncKeys.ObjectKey) = 1
                )
                ORDER BY DateTimeAdded desc";
            } else {
                // The same three album and track branches as above, without the playlist branch.
                sql = @"SELECT * FROM (
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    FROM SyncKeys
                    INNER JOIN ObjectKeys ON SyncKeys.ObjectKey = ObjectKeys.ObjectKey
                    INNER JOIN ObjectModels ON ObjectKeys.ParentObjectKey = ObjectModels.ObjectKey
                    WHERE ObjectKeys.ParentType='a'
                    GROUP BY ObjectKeys.ParentObjectKey HAVING COUNT(SyncKeys.ObjectKey) > 1
                        UNION
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    FROM SyncKeys
                    INNER JOIN ObjectKeys ON SyncKeys.ObjectKey = ObjectKeys.ObjectKey
                    INNER JOIN ObjectModels ON ObjectKeys.ParentObjectKey = ObjectModels.ObjectKey
                    WHERE ObjectKeys.ParentType='a'
                        AND (SELECT COUNT(*) FROM ObjectModels WHERE AlbumKey = ObjectKeys.ParentObjectKey) = 1
                        UNION
                    SELECT ObjectModels.*, SyncKeys.DateTimeAdded
                    FROM SyncKeys
                    INNER JOIN ObjectKeys ON SyncKeys.ObjectKey = ObjectKeys.ObjectKey
                    INNER JOIN ObjectModels ON ObjectKeys.ObjectKey = ObjectModels.ObjectKey
                    WHERE ObjectKeys.ParentType='a'
                    AND (SELECT COUNT(*) FROM ObjectModels WHERE AlbumKey = ObjectKeys.ParentObjectKey) > 1
                    GROUP BY ObjectKeys.ParentObjectKey HAVING COUNT(SyncKeys.ObjectKey) = 1
                )
                ORDER BY DateTimeAdded desc";
            }

            // The extra DateTimeAdded column feeds the outer ORDER BY, and the ObjectModels
            // columns keep their positions ahead of it.
            return GetListModelQuery<ObjectModel>(sql);
        }

        public ListModel<Playlist> GetSyncedPlaylists ()
        {
            // No orderBy is passed, so playlists come back in the order SQLite produces for the
            // join.
            return GetListModelForKeyView<Playlist> ("SyncedPlaylists", "p");
        }

        public ListModel<Artist> GetSyncedArtists ()
        {
            // Artists are ordered by the model's SortableName column.
            return GetListModelForKeyView<Artist> ("SyncedArtists", "r", null, null, "model.SortableName");
        }

        public ListModel<Album> GetSyncedAlbumsForArtist (ObjectKey artistKey)
        {
            // The artist filter is bound as a parameter; only the view name and the type code are
            // inserted as text.
            return GetListModelForKeyView<Album> ("SyncedAlbums", "a", null,
                "model.ArtistKey = :artistKey",
                "model.SortableName",
                new SqliteParameters { { "artistKey", artistKey } });
        }

        public ListModel<Album> GetSyncedAlbums ()
        {
            return GetListModelForKeyView<Album> ("SyncedAlbums", "a", null, null, "model.SortableName");
        }

        private ListModel<Track> GetSyncedTracks (ObjectKey parentKey)
        {
            // ObjectKeys is joined so that only tracks linked to parentKey are returned. They are
            // ordered by the link rows' _ROWID_, which follows the order in which the links were
            // inserted from TrackKeys.
            return GetListModelForKeyView<Track> ("SyncedTracks", "t", "ObjectKeys",
                @"ObjectKeys.ParentObjectKey = :parentKey AND ObjectKeys.ObjectKey = model.ObjectKey",
                "ObjectKeys._ROWID_",
                new SqliteParameters { { "parentKey", parentKey } }
            );
        }

        public ListModel<Track> GetSyncedTracksForAlbum (ObjectKey albumKey)
        {
            // Albums and playlists share this lookup because both store their tracks as ObjectKeys
            // rows keyed by the parent.
            return GetSyncedTracks(albumKey);
        }

        public ListModel<Track> GetSyncedTracksForPlaylist (ObjectKey playlistKey)
        {
            return GetSyncedTracks(playlistKey);
        }

        /// <summary>
        /// Concatenates the pieces into SQL text. GetSyncedArtists produces SELECT model.* FROM
        /// ObjectModels model, SyncedArtists WHERE model.Type = 'r' AND model.ObjectKey =
        /// SyncedArtists.ObjectKey ORDER BY model.SortableName. Every string argument is inserted
        /// verbatim, so callers pass only fixed fragments and bind values through queryParameters.
        /// </summary>
        private ListModel<T> GetListModelForKeyView<T> (string view, string type,
            string extraTables = null, string extraConstraints = null, string orderBy = null,
            SqliteParameters queryParameters = null) where T : ObjectModel
        {
            return GetListModelQuery<T> (
                "SELECT model.* FROM ObjectModels model, " + view +
                (String.IsNullOrEmpty (extraTables) ? String.Empty : ", " + extraTables) +
                " WHERE model.Type = '" + type + "' " +
                "AND model.ObjectKey = " + view + ".ObjectKey" +
                (String.IsNullOrEmpty (extraConstraints) ? String.Empty : " AND " + extraConstraints) +
                (String.IsNullOrEmpty (orderBy) ? String.Empty : " ORDER BY " + orderBy),
                queryParameters);
        }

        /// <summary>
        /// Results are concatenated in the fixed order artists, albums, playlists, tracks, whatever
        /// the order in types, and names other than those four are ignored. The combined list is
        /// always finished with DoneLoading(true).
        /// </summary>
        public ListModel<ObjectModel> GetSyncedObjectsForQuery (string query, string[] types = null)
        {
            if (types == null) {
                types = new string [] { "Artist", "Album", "Playlist", "Track" };
            }

            var listModel = new ListModel<ObjectModel> ();

            if (types.Contains ("Artist")) {
                var artistListModel = GetSyncedArtistsForQuery (query);
                listModel.AddRange (artistListModel);
            }

            if (types.Contains ("Album")) {
                var albumListModel = GetSyncedAlbumsForQuery (query);
                listModel.AddRange (albumListModel);
            }

            if (types.Contains ("Playlist")) {
                var playlistListModel = GetSyncedPlaylistsForQuery (query);
                listModel.AddRange (playlistListModel);
            }

            if (types.Contains ("Track")) {
                var trackListModel = GetSyncedTracksForQuery (query);
                listModel.AddRange (trackListModel);
            }

            listModel.DoneLoading (true);
            return listModel;
        }

        public ListModel<ObjectModel> GetSyncedTracksForQuery (string query)
        {
            return GetListModelForQuery (query, "SyncedTracks", "t");
        }

        public ListModel<ObjectModel> GetSyncedAlbumsForQuery (string query)
        {
            return GetListModelForQuery (query, "SyncedAlbums", "a");
        }

        public ListModel<ObjectModel> GetSyncedArtistsForQuery (string query)
        {
            return GetListModelForQuery (query, "SyncedArtists", "r");
        }

        public ListModel<ObjectModel> GetSyncedPlaylistsForQuery (string query)
        {
            return GetListModelForQuery (query, "SyncedPlaylists", "p");
        }

        private ListModel<ObjectModel> GetListModelForQuery (string searchQuery,
            string syncedAudioTable, string type)
        {
            // The two patterns match a name that starts with the query, or a word after a space
            // that starts with it: "love" matches "Lovers" through love% and "Endless Love"
            // through % love%. Each is tried against both Name and ArtistName.
            var p = new SqliteParameters { { "firstTokenQuery", searchQuery + "%" }, { "nthTokenQuery", "% " + searchQuery + "%" } };

            string syncedConstraint = null;
            // When a view name is given, it is joined, and each row must match a key in that view.
            if (!String.IsNullOrEmpty (syncedAudioTable)) {
                syncedConstraint = "(model.ObjectKey = " + syncedAudioTable + ".ObjectKey)";
            }

            // DISTINCT collapses rows that the join duplicates when a key appears more than once
            // in the view.
            var listModel = GetListModelQuery<ObjectModel> (SELECT_DISTINCT_OBJECT_MODELS_PREAMBLE +
                (String.IsNullOrEmpty (syncedAudioTable) ? String.Empty : ", " + syncedAudioTable) +
                " WHERE (model.Name LIKE :firstTokenQuery OR model.Name LIKE :nthTokenQuery OR model.ArtistName LIKE :firstTokenQuery OR model.ArtistName LIKE :nthTokenQuery)" +
                (String.IsNullOrEmpty (type) ? String.Empty : " AND model.Type = '" + type + "'") +
                (String.IsNullOrEmpty (syncedConstraint) ? String.Empty : " AND " + syncedConstraint), p);

            return listModel;
        }

        #endregion

        #region Object Query Helpers

        /// <summary>
        /// Returns an already finished empty list before offline data is ready. Otherwise the whole
        /// RawSelect sequence is read here, and a failure is logged and the list finished with
        /// false instead of throwing.
        /// </summary>
        private ListModel<T> GetListModelQuery<T> (string sql, SqliteParameters queryParameters = null) where T : ObjectModel
        {
            if (!IsOfflineAvailable) {
                return new ListModel<T>().DoneLoading (true);
            }

            var list_model = new ListModel<T> ();
            try {
                // Each model is cast to T, so the SQL must return only rows whose type produces a
                // T.
                list_model.AddRange (RawSelect (sql, queryParameters).Select<ObjectModel, T> (item => (T)item));
                list_model.DoneLoading (true);
            } catch (Exception e) {
                Log.Error (TAG, e, "GetListModelQuery<{0}>: select threw an exception", typeof (T));
                list_model.DoneLoading (false);
            }

            return list_model;
        }

        /// <summary>
        /// namedParameters alternates names and values, as in "key", track.ObjectKey. Keys are
        /// copied into a list so the reader is closed before returning, and an unavailable database
        /// gets an empty array without any query.
        /// </summary>
        private IEnumerable<ObjectKey> QueryObjectKeys (string query, params object[] namedParameters)
        {
            if (!IsOfflineAvailable) {
                return new ObjectKey [] {};
            }

            var keys = new List<ObjectKey> ();

            var command = Connection.CreateCommand (query, namedParameters);
            using (var reader = command.ExecuteReader ()) {
                while (reader.Read ()) {
                    keys.Add (reader.GetValue<ObjectKey> (0));
                }
            }

            return keys;
        }

        #endregion

        #region IOfflineAudioDatabase

        /// <summary>
        /// Nothing has to be loaded for this store, but the callback still runs on a thread-pool
        /// thread, so completion is always asynchronous.
        /// </summary>
        void IOfflineAudioDatabase.Load (FileStorage storage, Action<OfflineAudioDatabaseLoadResult> finishedCallback)
        {
            // No initialization necessary for SQLite version
            ThreadAssist.SpawnThreadPool(delegate {
                finishedCallback(OfflineAudioDatabaseLoadResult.Success);
            });
        }

        /// <summary>
        /// COUNT is read as a bool, so any matching row gives true.
        /// </summary>
        bool IOfflineAudioDatabase.Exists (ObjectKey trackKey)
        {
            if (!IsOfflineAvailable) {
                return false;
            }

            return Connection.CreateCommand (
                "SELECT COUNT(TrackKey) FROM OfflineAudio WHERE TrackKey = :trackKey LIMIT 1",
                "trackKey", trackKey).ExecuteScalar<bool> ();
        }

        /// <summary>
        /// Returns true only when the stored Version is positive; a row with Version 0 reports
        /// false with version 0.
        /// </summary>
        bool IOfflineAudioDatabase.Select (ObjectKey trackKey, out int version)
        {
            if (!IsOfflineAvailable) {
                version = 0;
                return false;
            }

            version = Connection.CreateCommand (
                "SELECT Version FROM OfflineAudio WHERE TrackKey = :trackKey LIMIT 1",
                "trackKey", trackKey).ExecuteScalar<int> ();

            return version > 0;
        }

        /// <summary>
        /// Every out value gets a default first, so callers see 0, null, null and
        /// StreamQuality.Unknown when offline data is not ready or no row exists. A row that is
        /// found returns true whatever its Version.
        /// </summary>
        bool IOfflineAudioDatabase.Select (ObjectKey trackKey, out int version,
            out byte[] playbackKey, out string mediaType, out StreamQuality mediaQuality)
        {
            version = 0;
            playbackKey = null;
            mediaType = null;
            mediaQuality = StreamQuality.Unknown;

            if (!IsOfflineAvailable) {
                return false;
            }

            var command = Connection.CreateCommand (
                "SELECT Version, PlaybackKey, MediaType, MediaQuality FROM OfflineAudio WHERE TrackKey = :trackKey LIMIT 1",
                    "trackKey", trackKey);

            using (var reader = command.ExecuteReader ()) {
                if (reader.Read ()) {
                    version = reader.GetValue<int> (0);
                    playbackKey = reader.GetValue<byte []> (1);
                    mediaType = reader.GetValue<String> (2);
                    mediaQuality = reader.GetValue<StreamQuality> (3);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The whole body is an iterator, so the IsOfflineAvailable check runs when enumeration
        /// starts, not when this method is called.
        /// </summary>
        IEnumerable<OfflineAudioDatabaseTrack> IOfflineAudioDatabase.SelectAll ()
        {
            if (!IsOfflineAvailable) {
                yield break;
            }

            var command = Connection.CreateCommand (
                "SELECT TrackKey, Version, PlaybackKey, MediaType, MediaQuality FROM OfflineAudio");

            using (var reader = command.ExecuteReader ()) {
                while (reader.Read ()) {
                    yield return new OfflineAudioDatabaseTrack {
                        TrackKey = reader.GetValue<ObjectKey> (0),
                        PlaybackKeyVersion = reader.GetValue<int>(1),
                        PlaybackKey = reader.GetValue<byte []> (2),
                        MediaType = reader.GetValue<String> (3),
                        MediaQuality = reader.GetValue<StreamQuality> (4)
                    };
                }
            }
        }

        /// <summary>
        /// All tracks are written in one transaction, which InsertNonTransaction relies on.
        /// </summary>
        void IOfflineAudioDatabase.Insert (IEnumerable<OfflineAudioDatabaseTrack> tracks)
        {
            if (!IsOfflineAvailable) {
                return;
            }

            Connection.RunInTransaction (delegate {
                foreach (var track in tracks) {
                    InsertNonTransaction (track.TrackKey, track.PlaybackKeyVersion,
                        track.PlaybackKey, track.MediaType, track.MediaQuality);
                }
            });
        }

        void IOfflineAudioDatabase.Insert (ObjectKey trackKey, int version,
            byte [] playbackKey, string mediaType, StreamQuality mediaQuality)
        {
            if (!IsOfflineAvailable) {
                return;
            }

            Connection.RunInTransaction (delegate {
                InsertNonTransaction (trackKey, version, playbackKey, mediaType, mediaQuality);
            });
        }

        /// <summary>
        /// Writes one row with no transaction of its own, so callers wrap it. INSERT OR REPLACE
        /// overwrites any row it conflicts with. StreamQuality is stored as its integer value and
        /// read back through GetValue&lt;StreamQuality&gt;.
        /// </summary>
        private void InsertNonTransaction (ObjectKey trackKey, int version,
            byte [] playbackKey, string mediaType, StreamQuality mediaQuality)
        {
            var command = Connection.CreateCommand (
                "INSERT OR REPLACE INTO OfflineAudio (TrackKey, Version, PlaybackKey, MediaType, MediaQuality) " +
                "VALUES (:trackKey, :version, :playbackKey, :mediaType, :mediaQuality)",
                "trackKey", trackKey, "version", version, "playbackKey", playbackKey, "mediaType", mediaType, "mediaQuality", (int)mediaQuality);
            command.ExecuteNonQuery ();
        }

        bool IOfflineAudioDatabase.Delete (ObjectKey trackKey)
        {
            if (!IsOfflineAvailable) {
                return false;
            }

            // success is set inside the delegate and reports whether any row was deleted.
            var success = false;
            Connection.RunInTransaction (delegate {
                success = Connection.CreateCommand ("DELETE FROM OfflineAudio WHERE TrackKey = :trackKey",
                "trackKey", trackKey).ExecuteNonQuery () > 0;
            });
            return success;
        }

        void IOfflineAudioDatabase.Delete (IEnumerable<ObjectKey> trackKeys)
        {
            if (!IsOfflineAvailable) {
                return;
            }

            // Each key goes through the single-key Delete, which calls RunInTransaction again
            // inside this outer call.
            Connection.RunInTransaction (delegate {
                foreach (var trackKey in trackKeys) {
                    ((IOfflineAudioDatabase)this).Delete (trackKey);
                }
            });
        }

        void IOfflineAudioDatabase.DeleteAll ()
        {
            if (!IsOfflineAvailable) {
                return;
            }

            Connection.RunInTransaction (delegate {
                Connection.CreateCommand ("DELETE FROM OfflineAudio").ExecuteNonQuery ();
            });
        }

        /// <summary>
        /// True when SyncKeys has entries but the SyncedAlbums view is empty. Count() reads every
        /// SyncKeys row to decide.
        /// </summary>
        public bool ShouldRefreshModelsForUpgrade ()
        {
            if (!IsOfflineAvailable) {
                return false;
            }

            // Shortcut evaluation and return if we don't have any syncalls
            var all_synced_keys = SelectAll ("SyncKeys");
            if (all_synced_keys == null || all_synced_keys.Count() == 0) {
                return false;
            }

            var command = Connection.CreateCommand (String.Format ("SELECT COUNT(*) FROM SyncedAlbums"));
            int count_to_check = command.ExecuteScalar<int> ();

            return count_to_check == 0;
        }

        /// <summary>
        /// DateTimeAdded is stored as seconds since the epoch, so 0 marks a sync key whose time was
        /// never set. This is lazy and runs whatever IsOfflineAvailable says.
        /// </summary>
        public IEnumerable<string> GetSyncKeysWithNoTimestamp ()
        {
            var command = Connection.CreateCommand ("SELECT ObjectKey FROM SyncKeys WHERE DateTimeAdded = 0");
            using (var reader = command.ExecuteReader ()) {
                while (reader.Read ()) {
                    yield return reader.GetValue<string> (0);
                }
            }
        }

        /// <summary>
        /// Only DateTimeAdded and SortId change; Version and whether a row exists stay as they are.
        /// </summary>
        void IOfflineAudioDatabase.UpdateSyncedMeta (IEnumerable<CollectionEntry> keys)
        {
            UpdateMeta ("SyncKeys", keys);
        }

        #endregion

        #region ICollectionKeyDatabase

        /// <summary>
        /// Both existence checks share ExistsIn and differ only in the table name.
        /// </summary>
        bool ICollectionKeyDatabase.SyncedExists (ObjectKey key)
        {
            return ExistsIn ("SyncKeys", key);
        }

        bool ICollectionKeyDatabase.FavoriteExists (ObjectKey key)
        {
            return ExistsIn ("FavoriteKeys", key);
        }

        /// <summary>
        /// Stamps every synced row with one version. For example, stamping all rows to 4,
        /// reinserting current entries at version 5 through InsertOrReplaceSynced, and then calling
        /// DeleteAllWithVersionLessThan(5) removes exactly the rows that were not reinserted.
        /// </summary>
        void ICollectionKeyDatabase.UpdateAllSyncedToVersion (int version)
        {
            var command = Connection.CreateCommand ("UPDATE SyncKeys SET Version = :version",
                new SqliteParameters { { "version", version } });

            Connection.RunInTransaction (delegate {
                command.ExecuteNonQuery ();
            });
        }

        void ICollectionKeyDatabase.UpdateAllFavoritesToVersion (int version)
        {
            var command = Connection.CreateCommand ("UPDATE FavoriteKeys SET Version = :version",
                new SqliteParameters { { "version", version } });

            Connection.RunInTransaction (delegate {
                command.ExecuteNonQuery ();
            });
        }

        /// <summary>
        /// Returns false, with outKey holding ObjectKey.Empty, DateTime.MinValue and -1, when no
        /// row matches.
        /// </summary>
        bool ICollectionKeyDatabase.SelectSynced (ObjectKey objectKey, out CollectionEntry outKey)
        {
            return Select ("SyncKeys", objectKey, out outKey);
        }

        bool ICollectionKeyDatabase.SelectFavorite (ObjectKey objectKey, out CollectionEntry outKey)
        {
            return Select ("FavoriteKeys", objectKey, out outKey);
        }

        IEnumerable<CollectionEntry> ICollectionKeyDatabase.SelectAllSynced ()
        {
            return SelectAll ("SyncKeys");
        }

        /// <summary>
        /// Favorites are read without DateTimeAdded, unlike synced entries.
        /// </summary>
        IEnumerable<CollectionEntry> ICollectionKeyDatabase.SelectAllFavorites ()
        {
            return SelectAllWithoutTimestamp ("FavoriteKeys");
        }

        void ICollectionKeyDatabase.InsertOrReplaceSynced (IEnumerable<CollectionEntry> keys)
        {
            InsertOrReplace ("SyncKeys", keys);
        }

        void ICollectionKeyDatabase.InsertOrReplaceFavorite (IEnumerable<CollectionEntry> keys)
        {
            InsertOrReplace ("FavoriteKeys", keys);
        }

        /// <summary>
        /// The two tables are cleared in separate transactions, so the SyncKeys delete is committed
        /// before the FavoriteKeys delete runs.
        /// </summary>
        void ICollectionKeyDatabase.DeleteAllWithVersionLessThan (int version)
        {
            Connection.RunInTransaction (delegate {
                Connection.CreateCommand ("DELETE FROM SyncKeys WHERE Version < :version",
                    "version", version).ExecuteNonQuery ();
            });

            Connection.RunInTransaction (delegate {
                Connection.CreateCommand ("DELETE FROM FavoriteKeys WHERE Version < :version",
                    "version", version).ExecuteNonQuery ();
            });
        }

        void ICollectionKeyDatabase.DeleteSynced (IEnumerable<ObjectKey> keys)
        {
            Delete ("SyncKeys", keys);
        }

        void ICollectionKeyDatabase.DeleteFavorites (IEnumerable<ObjectKey> keys)
        {
            Delete ("FavoriteKeys", keys);
        }

        void ICollectionKeyDatabase.DeleteAllSynced ()
        {
            DeleteAll ("SyncKeys");
        }

        void ICollectionKeyDatabase.DeleteAllFavorites ()
        {
            DeleteAll ("FavoriteKeys");
        }

        /// <summary>
        /// The table name is formatted into the SQL, so only the fixed names used in this class are
        /// passed, while the key is bound as a parameter. DateTimeAdded is converted from stored
        /// seconds since the epoch.
        /// </summary>
        private bool Select (string table, ObjectKey objectKey, out CollectionEntry outKey)
        {
            var command = Connection.CreateCommand (
                String.Format ("SELECT ObjectKey, DateTimeAdded, Version FROM {0} WHERE ObjectKey = :objectKey LIMIT 1", table),
                "objectKey", objectKey);

            outKey = new CollectionEntry {
                ObjectKey = ObjectKey.Empty,
                DateTimeAdded = DateTime.MinValue,
                Version = -1
            };

            using (var reader = command.ExecuteReader ()) {
                if (reader.Read ()) {
                    outKey.ObjectKey = reader.GetValue<ObjectKey> (0);
                    outKey.DateTimeAdded = reader.GetValue<long> (1).FromSecondsSinceEpoch ();
                    outKey.Version = reader.GetValue<int> (2);
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lazy: the reader stays open while the caller enumerates, and each DateTimeAdded is
        /// converted from seconds since the epoch.
        /// </summary>
        private IEnumerable<CollectionEntry> SelectAll (string table)
        {
            var command = Connection.CreateCommand (String.Format ("SELECT ObjectKey, DateTimeAdded, Version FROM {0}", table));
            using (var reader = command.ExecuteReader ()) {
                while (reader.Read ()) {
                    yield return new CollectionEntry {
                        ObjectKey = reader.GetValue<ObjectKey> (0),
                        DateTimeAdded = reader.GetValue<long> (1).FromSecondsSinceEpoch (),
                        Version = reader.GetValue<int> (2)
                    };
                }
            }
        }

        /// <summary>
        /// DateTimeAdded is not selected and is left unset on each entry.
        /// </summary>
        private IEnumerable<CollectionEntry> SelectAllWithoutTimestamp (string table)
        {
            var command = Connection.CreateCommand (String.Format ("SELECT ObjectKey, Version FROM {0}", table));
            using (var reader = command.ExecuteReader ()) {
                while (reader.Read ()) {
                    yield return new CollectionEntry {
                        ObjectKey = reader.GetValue<ObjectKey> (0),
                        Version = reader.GetValue<int> (1)
                    };
                }
            }
        }

        /// <summary>
        /// One prepared command is reused, rebinding objectKey for each key inside a single
        /// transaction.
        /// </summary>
        private void Delete (string table, IEnumerable<ObjectKey> keys)
        {
            var parameters = new Dictionary<string, object> (1) {
                { "objectKey", ObjectKey.Empty }
            };

            var sql = String.Format ("DELETE FROM {0} WHERE ObjectKey = :objectKey", table);
            var cmd = Connection.CreateCommand(sql, parameters);

            Connection.RunInTransaction (delegate {
                foreach (var key in keys) {
                    cmd.Parameters ["objectKey"] = key;
                    cmd.ExecuteNonQuery ();
                }
            });
        }

        private void DeleteAll (string table)
        {
            Connection.RunInTransaction (delegate {
                Connection.CreateCommand (String.Format ("DELETE FROM {0}", table)).ExecuteNonQuery ();
            });
        }

        /// <summary>
        /// VALUES is positional, so the table's columns must be in the order ObjectKey,
        /// DateTimeAdded, SortId, Version. Times are written as seconds since the epoch, and a
        /// missing SortId is written as null.
        /// </summary>
        private void InsertOrReplace (string table, IEnumerable<CollectionEntry> keys)
        {
            var parameters = new Dictionary<string, object> () {
                { "objectKey", ObjectKey.Empty },
                { "dateTimeAdded", 0 },
                { "sortId", null },
                { "version", -1 }
            };

            var sql = String.Format ("INSERT OR REPLACE INTO {0} VALUES (:objectKey, :dateTimeAdded, :sortId, :version);", table);
            var cmd = Connection.CreateCommand(sql, parameters);

            Connection.RunInTransaction (delegate {
                foreach (var entry in keys) {
                    cmd.Parameters ["objectKey"] = entry.ObjectKey;
                    cmd.Parameters ["dateTimeAdded"] = entry.DateTimeAdded.ToSecondsSinceEpoch ();

                    if (entry.SortId != null) {
                        cmd.Parameters ["sortId"] = entry.SortId.Value;
                    } else {
                        cmd.Parameters ["sortId"] = null;
                    }

                    cmd.Parameters ["version"] = entry.Version;
                    cmd.ExecuteNonQuery ();
                }
            });
        }

        /// <summary>
        /// Keys that have no existing row are not added, because the UPDATE simply matches nothing
        /// for them.
        /// </summary>
        private void UpdateMeta (string table, IEnumerable<CollectionEntry> keys)
        {
            var parameters = new Dictionary<string, object> () {
                { "objectKey", ObjectKey.Empty },
                { "dateTimeAdded", 0 },
                { "sortId", null }
            };

            var sql = String.Format ("UPDATE {0} SET DateTimeAdded = :dateTimeAdded, SortId = :sortId WHERE ObjectKey = :objectKey;", table);
            var cmd = Connection.CreateCommand(sql, parameters);

            Connection.RunInTransaction (delegate {
                foreach (var entry in keys) {
                    cmd.Parameters ["objectKey"] = entry.ObjectKey;
                    cmd.Parameters ["dateTimeAdded"] = entry.DateTimeAdded.ToSecondsSinceEpoch ();

                    if (entry.SortId != null) {
                        cmd.Parameters ["sortId"] = entry.SortId.Value;
                    } else {
                        cmd.Parameters ["sortId"] = null;
                    }

                    cmd.ExecuteNonQuery ();
                }
            });
        }

        /// <summary>
        /// COUNT is read as a bool, so any match gives true. The table name is formatted into the
        /// SQL, so only the fixed names used in this class are passed.
        /// </summary>
        private bool ExistsIn (string table, ObjectKey key)
        {
            var command = Connection.CreateCommand (String.Format ("SELECT COUNT(ObjectKey) FROM {0} WHERE ObjectKey = :key", table), "key", key);
            return command.ExecuteScalar<bool> ();
        }

        #endregion
    }
}
