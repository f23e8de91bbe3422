/*
 * Opens a SQLite connection for subclasses, either at a given path or at a file name inside a file
 * storage that may only become available later. It also requires WAL journaling for writable,
 * file-backed databases. The static constructor registers text column mappings so object types,
 * keys and key arrays can be stored in and read from SQLite. Open either connects at once or waits
 * on the storage's StateChanged event. CoreOpen then resolves the path, opens the connection, sets
 * the journal mode and finally calls OnOpened, while Connection throws until that has happened.
 */
using System;
using System.IO;
using System.Linq;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Sqlite;

namespace Syroza.Selbevio.Local.Sqlite
{
    /// <summary>
    /// Abstract SQLite database.
    /// </summary>
    public abstract class SqliteDatabase
    {
        private const string TAG = "SqliteDatabase";

        /// <summary>
        /// Stays null until CoreOpen has created it; the Connection property and the deferred
        /// handler in Open both rely on that.
        /// </summary>
        private SqliteConnection connection;

        public abstract bool IsAvailable { get; }

        protected abstract void OnOpened();

        static SqliteDatabase()
        {
            SqliteTypeConverter.RegisterSqliteColumnType(typeof(ObjectType), new SqliteTypeMap {
                ColumnType = "TEXT",
                ToSqliteText = value => (string)((ObjectType)value),
                FromSqliteText = (type, value) => ((ObjectType)value)
            });
            SqliteTypeConverter.RegisterSqliteColumnType(typeof(ObjectKey), new SqliteTypeMap {
                ColumnType = "TEXT",
                ToSqliteText = value => (string)((ObjectKey)value),
                FromSqliteText = (type, value) => StringToObjectKey(value)
            });
            // On reading, null or empty text gives a null array, and blank elements become
            // ObjectKey.Empty, so "a,,b" yields three keys with an empty one in the middle.
            SqliteTypeConverter.RegisterSqliteColumnType(typeof(ObjectKey[]), new SqliteTypeMap {
                ColumnType = "TEXT",
                ToSqliteText = value => String.Join(",", (ObjectKey[])value),
                FromSqliteText = (type, value) => String.IsNullOrEmpty(value)
                    ? null
                    : value.Split(',').Select(StringToObjectKey).ToArray()
            });
        }

        public SqliteDatabase(string databasePath, bool readOnly)
        {
            if (databasePath == null) {
                throw new ArgumentNullException("databasePath");
            }
            IsReadOnly = readOnly;
            DatabasePath = databasePath;
        }

        /// <summary>
        /// Unlike the other constructor this does no null check, and it keeps only the file name,
        /// which CoreOpen later passes to FileStorage.GetPath.
        /// </summary>
        public SqliteDatabase(FileStorage fileStore, string databaseFileName, bool readOnly)
        {
            IsReadOnly = readOnly;
            FileStorage = fileStore;
            DatabasePath = Path.GetFileName (databaseFileName);
        }

        /// <summary>
        /// Blank or whitespace-only text maps to ObjectKey.Empty instead of constructing a key from
        /// it.
        /// </summary>
        private static ObjectKey StringToObjectKey(string value)
        {
            if (String.IsNullOrWhiteSpace(value)) {
                return ObjectKey.Empty;
            }
            return new ObjectKey(value);
        }

        /// <summary>
        /// The body is empty; calling it only makes sure the static constructor, which does the
        /// registration, has run.
        /// </summary>
        public static void RegisterSqliteColumnTypes()
        {
        }

        public bool IsReadOnly { get; private set; }

        protected SqliteConnection Connection {
            get {
                if (connection == null) {
                    throw new InvalidOperationException("Connection not established. Call Open() first.");
                }
                return connection;
            }
        }

        public bool ViewsCanUseIndex {
            get { return global::Sqlite.Platform.Native.CanUseIndex; }
        }

        protected string DatabasePath { get; private set; }
        protected FileStorage FileStorage { get; private set; }

        public void Open()
        {
            // With no storage, or with storage already available, the connection opens
            // synchronously and any failure reaches the caller.
            if (FileStorage == null || FileStorage.IsAvailable) {
                CoreOpen();
            } else if (FileStorage != null) {
                // The handler is declared before it is assigned so the lambda can unsubscribe
                // itself. It stays subscribed through state changes that leave the storage
                // unavailable.
                EventHandler handler = null;
                handler = new EventHandler((o, e) => {
                    if (!FileStorage.IsAvailable) {
                        return;
                    }
                    if (connection == null) {
                        CoreOpen();
                    }
                    FileStorage.StateChanged -= handler;
                });
                FileStorage.StateChanged += handler;
            }
        }
            
        private void CoreOpen()
        {
            if (FileStorage != null) {
                if (!FileStorage.IsAvailable) {
                    throw new IOException("FileStore is not available yet");
                }
                // Replaces the stored file name with the full path from the storage.
                DatabasePath = FileStorage.GetPath(DatabasePath);
            }

            // Read-only connections omit Create, so a missing file is not created for them.
            OpenFlags flags = IsReadOnly
                              ? OpenFlags.ReadOnly
                              : OpenFlags.ReadWrite | OpenFlags.Create | OpenFlags.FullMutex;

            connection = new SqliteConnection (DatabasePath, flags, TimeSpan.FromSeconds(4));

            var lib = global::Sqlite.Platform.Native.Core;
            // SQLite encodes versions as major*1000000 + minor*1000 + patch, so 3007000 is 3.7.0,
            // the first version with WAL.
            if (lib.VersionNumber < 3007000) {
                Log.Wtf(TAG, "Not enabling WAL journal mode because SQLite is too old ({0}). "
                         + "Throwing an exception because Selbevio requires WAL.", lib.VersionNumber);
                throw new InvalidOperationException("Bailing because SQLite WAL is required (3.7+)");
            } else if ((flags & OpenFlags.ReadOnly) != 0) {
                // WAL can't be set in read-only connections, so don't even try
                Log.Info(TAG, "Not enabling WAL journal mode because of read-only connection");
            } else if (connection.IsInMemoryDatabase) {
                Log.Info(TAG, "Not enabling WAL journal mode because of in-memory database");
            } else {
                // Try enabling WAL
                try {
                    connection.JournalMode = JournalMode.Wal;
                    Log.Info(TAG, "WAL journal mode enabled");
                } catch (SqliteException ex) {
                    Log.Error(TAG, ex, "Unable to enable WAL journaling on a non-readonly/non-in-memory database");
                    // Rethrowing makes Open fail and skips OnOpened.
                    throw;
                }
            }

            // Subclass setup runs only after the journal mode has been settled.
            OnOpened();
        }

        public void Backup(SqliteConnection destinationBackupConnection)
        {
            // Copies the main database into the destination's main database, and throws through
            // Connection if Open has not connected yet.
            Connection.Backup(destinationBackupConnection, "main", "main");
        }
    }
}
