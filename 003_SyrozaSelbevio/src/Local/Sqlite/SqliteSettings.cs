/*
 * Stores typed, named settings in a SQLite table that holds a name, a CLR type name and a value
 * for each setting, with an optional in-memory cache keyed by name. Opening a writable database
 * creates the table, runs the migration hook, marks the store available and raises Reloaded;
 * read-only instances only mark themselves available and raise Reloaded. Reads look in the cache
 * for a value whose runtime type matches the requested type, then query the table and cache what
 * they find. Writes upsert the row and refresh the cache inside a transaction, then raise
 * PropertyChanged. Remove and Clear drop cached entries before deleting rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Hyena;
using Hyena.Json;
using Sqlite;
using Syroza.Settings;

namespace Syroza.Selbevio.Local.Sqlite
{
    public class SqliteSettings : SqliteDatabase, ISettings, INotifyPropertyChanged
    {
        const string TAG = "SqliteSettings";

        /// <summary>
        /// Null when the constructor got useCache false, and every access checks for that; the
        /// dictionary is also its own lock, so cache reads and writes from different threads are
        /// serialized.
        /// </summary>
        Dictionary<string, object> cache;
        /// <summary>
        /// Set only at the end of OnOpened, so IsAvailable stays false until table creation and
        /// migration have finished.
        /// </summary>
        bool is_available;

        public SqliteSettings (string databasePath, bool readOnly, bool useCache = true) : base (databasePath, readOnly)
        {
            if (useCache) {
                cache = new Dictionary<string, object> ();
            }
        }

        public sealed override bool IsAvailable {
            get { return is_available; }
        }

        public event EventHandler Reloaded;

        public event PropertyChangedEventHandler PropertyChanged;

        protected sealed override void OnOpened ()
        {
            // A read-only connection cannot create the table or migrate rows, so both steps are
            // skipped and the instance is marked available straight away.
            if (IsReadOnly) {
                is_available = true;
                OnReloaded ();
                return;
            }

            Connection.RunInTransaction (() => {
                Connection.CreateCommand (@"
                CREATE TABLE IF NOT EXISTS Settings (
                    Name TEXT NOT NULL UNIQUE,
                    ClrType TEXT NOT NULL,
                    Value TEXT NULL
                );").ExecuteNonQuery ();
            });
            
            // Runs after the table exists and before is_available becomes true, so a subclass can
            // rewrite rows before IsAvailable reports true.
            OnMigrateSettings ();
            
            is_available = true;
            OnReloaded ();
        }

        /// <summary>
        /// Extension point for subclasses; the base does nothing, and it is reached only on
        /// writable instances.
        /// </summary>
        protected virtual void OnMigrateSettings ()
        {
        }

        private void OnReloaded ()
        {
            ThreadAssist.ProxyToMainIfNotNull (Reloaded, handler => handler (this, EventArgs.Empty));
        }

        private void OnPropertyChanged (string property)
        {
            ThreadAssist.ProxyToMainIfNotNull (PropertyChanged,
                    handler => handler (this, new PropertyChangedEventArgs (property)));
        }
        
        /// <summary>
        /// Returns true when a cache exists and was emptied, and false when caching was turned off
        /// at construction.
        /// </summary>
        public bool InvalidateCache ()
        {
            if (cache != null) {
                lock (cache) {
                    cache.Clear ();
                    return true;
                }
            }
            return false;
        }

        public bool Clear ()
        {
            InvalidateCache ();

            bool success = false;
            try {
                // Counts as success when ExecuteNonQuery returns zero or more, so clearing an
                // already empty table still returns true; an exception is logged and gives false.
                Connection.RunInTransaction (() => success = Connection.CreateCommand (
                    "DELETE FROM Settings").ExecuteNonQuery () >= 0);
            } catch (Exception e) {
                Log.Error (TAG, e, "Remove: exception in transaction");
            }
            return success;
        }

        void RemoveCached (string name)
        {
            if (cache != null) {
                lock (cache) {
                    if (cache.Remove (name)) {}
                }
            }
        }

        private void AssertName (string name)
        {
            // Null, empty and whitespace-only names throw here, before any cache or database
            // access and outside the callers' try blocks, so the exception reaches the caller.
            if (String.IsNullOrWhiteSpace (name)) {
                throw new ArgumentException ("name", "cannot be null or empty/whitespace");
            }
        }

        /// <summary>
        /// Goes through Get&lt;object&gt;, so a missing name reads as null. The cache test needs
        /// the runtime type to be exactly object, so a cached string "x" is skipped and every
        /// indexer read queries the table.
        /// </summary>
        public object this[string name] {
            get { return Get<object> (name); }
            set { Set<object> (name, value); }
        }

        public bool TryGetValue<T>(string name, out T value)
        {
            // Falls back to default(T), so a miss returns false and leaves value at default(T).
            return TryGetValue (name, default(T), out value);
        }

        private bool TryGetValue<T> (string name, T defaultValue, out T value)
        {
            AssertName (name);

            try {
                if (cache != null) {
                    lock (cache) {
                        object cached;
                        // The runtime type must equal T exactly: a value cached as Int32 is not
                        // returned for TryGetValue<long> or TryGetValue<object>, and those calls
                        // fall through to the query.
                        if (cache.TryGetValue (name, out cached) && cached != null && cached.GetType () == typeof(T)) {
                            value = (T)cached;
                            return true;
                        }
                    }
                }

                Type clrType = null;
                object val = null;
                SqliteCommand command = Connection.CreateCommand ("SELECT ClrType, Value FROM Settings WHERE Name = :name LIMIT 1", new SqliteParameters (
                    "name", name
                ));

                using (SqliteDataReader reader = command.ExecuteReader ()) {
                    if (reader.Read ()) {
                        // The stored type name is resolved with Type.GetType, and T is used when
                        // the name cannot be resolved; the value column is read as that type.
                        clrType = Type.GetType (reader.GetValue<string> (0)) ?? typeof(T);
                        val = reader.GetValue (1, clrType);
                    }
                }

                bool success;
                // No matching row leaves clrType null; that, or a null value, gives the default
                // and false.
                if (clrType == null || val == null) {
                    value = defaultValue;
                    success = false;
                } else {
                    // A DBNull value gives the default but still counts as success and is cached.
                    // The cast throws when the stored type differs from T, for example a stored
                    // Int32 read as long, and the catch below turns that into the default.
                    value = Convert.IsDBNull (val) ? defaultValue : (T)val;
                    success = true;
                }

                // Only successful reads are cached, so a missing name queries the database on
                // every call.
                if (success && cache != null) {
                    lock (cache) {
                        cache[name] = value;
                    }
                }

                return success;

            } catch (NullReferenceException e) {
                Hyena.Log.Wtf (TAG, e, "Null ref in sqlite settings", "Null ref in sqlite settings, name={0}, default={1}",
                               name, defaultValue);
                value = defaultValue;
                return false;
            } catch (Exception e) {
                Hyena.Log.Wtf (TAG, e, "Unknown error fetching name: {0}, default: {1}", name, defaultValue);
                value = defaultValue;
                return false;
            }
        }

        public T Get<T> (string name, T defaultValue = default(T))
        {
            T value;
            // Any miss or failure returns defaultValue.
            return TryGetValue (name, defaultValue, out value) ? value : defaultValue;
        }

        public void Set<T> (string name, T value)
        {
            AssertName (name);

            // A write to a read-only instance is logged and dropped without throwing.
            if (IsReadOnly) {
                Log.Warning (TAG, "Attempt made to set '{0}' to '{1}' on read-only instance", name, value);
                return;
            }

            // A null value records the declared type T, and otherwise the runtime type is used, so
            // Set<object>(name, 5) stores System.Int32.
            var type = value == null ? typeof (T) : value.GetType ();
            var clr = type.FullName;
            // Enums (may) need full assembly-qualified names so that later lookups can find the assembly.
            if (type.IsEnum && !type.Assembly.FullName.Contains ("mscorlib")) {
                clr = type.AssemblyQualifiedName;
            }

            // INSERT OR REPLACE depends on the UNIQUE Name column, so a name never has more than
            // one row.
            var command = Connection.CreateCommand (@"
                INSERT OR REPLACE INTO Settings (Name, ClrType, Value)
                VALUES (:name, :clr_type, :value)
            ", new SqliteParameters {
                {"name", name},
                {"clr_type", clr},
                {"value", value}
            });

            try {
                bool querySuccessful = false;
                Connection.RunInTransaction (() => {
                    // The cache changes only when at least one row was affected, and
                    // PropertyChanged fires only after the transaction call returns without an
                    // exception.
                    if ((querySuccessful = (command.ExecuteNonQuery () >= 1)) && cache != null) {
                        lock (cache) {
                            cache[name] = value;
                        }
                    }
                });
                if (querySuccessful)
                    OnPropertyChanged (name);
            } catch (Exception e) {
                Log.Error (TAG, e, "Set: exception in transaction");
            }
        }

        public bool Remove (string name)
        {
            AssertName (name);

            // Removing from a read-only instance is logged and returns false.
            if (IsReadOnly) {
                Log.Warning (TAG, "Attempt made to remove '{0}' on read-only instance", name);
                return false;
            }

            // The cached entry is dropped before the delete, so a later read goes to the database
            // even if the delete throws.
            RemoveCached (name);
            bool success = false;
            
            try {
                // True only when a row was actually deleted, so removing a name that is not stored
                // returns false.
                Connection.RunInTransaction (() => success = Connection.CreateCommand (
                    "DELETE FROM Settings WHERE Name = :name", new SqliteParameters {
                    {"name", name}
                }).ExecuteNonQuery () > 0);
            } catch (Exception e) {
                Log.Error (TAG, e, "Remove: exception in transaction");
            }
            return success;
        }
    }
}
