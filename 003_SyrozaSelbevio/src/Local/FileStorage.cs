/*
 * Stores byte blobs as files in a per-user, per-name directory of a storage provider and hands out
 * streams on them. GetStorage caches one FileStorage per storage type and escaped name, and the
 * static Initialize must run first because each new instance subscribes to its provider's events
 * in the constructor. A store is usable only after ConfigureForSession has built its root path
 * from the provider root, the current user's key and the store name, and session and provider
 * events retry that setup. Reads, writes, removes and lookups resolve keys through MakePath, and
 * every stream is opened by GetStream, which retries a file that cannot be opened and wraps the
 * result so that disposing it wakes a waiting retry. Uri keys are hashed from their decoded query,
 * and reads and removes fall back to the raw decoded query when the hashed file is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security;
using System.Threading;

using Hyena;
using Syroza.Data;
using Syroza.Crypto;
using Syroza.Selbevio.Net.Selbevio;
using Syroza.Selbevio.Net.Secret;

namespace Syroza.Selbevio.Local
{
    // Implements a simple Isolated Storage wrapper that is mostly 
    // unaffected (via IStorageProvider) by the differences between
    // Phone and normal versions of .NET FileSystem
    public class FileStorage : IEnumerable<string>
    {
        // This exception can be thrown when getting a stream and FileIsAvailable is false
        public class FileStoreUnavailableException : Exception
        {
            public FileStoreUnavailableException () : base () {}
            public FileStoreUnavailableException (string msg) : base (msg) {}
            public FileStoreUnavailableException (string msg, Exception inner) : base (msg, inner) {}
        }

        // A simple wrapper for the internal file stream so we can get a callback in GetStream 
        // after the stream gets disposed.
        private class FileStoreStream : Stream
        {
            /// <summary>
            /// Every member below forwards to this stream; the wrapper adds only the callback that
            /// runs on disposal.
            /// </summary>
            private readonly Stream inner_stream;
            /// <summary>
            /// GetStream passes a callback that signals file_lock_monitor, so a retry that is
            /// waiting to open a file can continue at once.
            /// </summary>
            private readonly Action disposed_callback;

            public FileStoreStream(Stream innerStream, Action disposedCallback)
            {
                inner_stream = innerStream;
                disposed_callback = disposedCallback;
            }

            #region Pass-through Methods

            public override void Close()
            {
                inner_stream.Close();
                // Stream.Close calls Dispose(true), so closing the wrapper also runs the callback
                // in Dispose.
                base.Close();
            }

            protected override void Dispose(bool disposing)
            {
                // The inner stream is released before the callback fires, so a waiter woken by the
                // callback finds the file handle already closed.
                inner_stream.Dispose();
                if(disposed_callback != null)
                    disposed_callback();

                base.Dispose(disposing);
            }

            public override void Flush()
            {
                inner_stream.Flush();
            }

            public override IAsyncResult BeginRead (byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return inner_stream.BeginRead(buffer, offset, count, callback, state);
            }

            public override int EndRead (IAsyncResult asyncResult)
            {
                return inner_stream.EndRead(asyncResult);
            }

            public override IAsyncResult BeginWrite (byte[] buffer, int offset, int count, AsyncCallback callback, object state)
            {
                return inner_stream.BeginWrite(buffer, offset, count, callback, state);
            }

            public override void EndWrite (IAsyncResult asyncResult)
            {
                inner_stream.EndWrite (asyncResult);
            }

            public override long Seek (long offset, SeekOrigin origin)
            {
                return inner_stream.Seek(offset, origin);
            }

            public override void SetLength (long value)
            {
                inner_stream.SetLength(value);
            }

            public override int Read (byte[] buffer, int offset, int count)
            {
                return inner_stream.Read(buffer, offset, count);
            }

            public override int ReadByte ()
            {
                return inner_stream.ReadByte();
            }

            public override void Write (byte[] buffer, int offset, int count)
            {
                inner_stream.Write(buffer, offset, count);
            }

            public override void WriteByte (byte value)
            {
                inner_stream.WriteByte(value);
            }

            public override bool CanRead {
                get { return inner_stream.CanRead; }
            }

            public override bool CanSeek {
                get { return inner_stream.CanSeek; }
            }

            public override bool CanTimeout {
                get { return inner_stream.CanTimeout; }
            }

            public override bool CanWrite {
                get { return inner_stream.CanWrite; }
            }

            public override long Length {
                get { return inner_stream.Length; }
            }

            public override long Position {
                get { return inner_stream.Position; }
                set { inner_stream.Position = value; }
            }

            public override int ReadTimeout {
                get { return inner_stream.ReadTimeout; }
                set { inner_stream.ReadTimeout = value; }
            }

            public override int WriteTimeout {
                get { return inner_stream.WriteTimeout; }
                set { inner_stream.WriteTimeout = value; }
            }

            #endregion
        }

        private const string TAG = "FileStorage";
        /// <summary>
        /// Static, so opening file streams is serialized across every FileStorage instance and both
        /// providers, not just within this store.
        /// </summary>
        private static readonly object storage_provider_lock = new object ();
        /// <summary>
        /// Auto-reset: each Set releases one waiting GetStream retry, or stays signalled for the
        /// next wait. It is set whenever a stream handed out by this store is disposed.
        /// </summary>
        private AutoResetEvent file_lock_monitor = new AutoResetEvent (false);
        /// <summary>
        /// Maps a key's string form to its full escaped path, so PathEscape runs once for each
        /// distinct key. Entries are added only while store_root_path is set.
        /// </summary>
        private Dictionary<string, string> escaped_path_cache = new Dictionary<string, string> ();

        /// <summary>
        /// Set by ConfigureForSession once the store directories exist; IsAvailable stays false
        /// until then.
        /// </summary>
        private bool is_initialized;

        /// <summary>
        /// Full path RootPath/userKey/Name. It is null until ConfigureForSession succeeds, and
        /// while it is null MakePath returns keys unchanged.
        /// </summary>
        private string store_root_path;

        /// <summary>
        /// Instance cache keyed by "Type:escapedName". It also serves as the lock for GetStorage
        /// and ClearAll.
        /// </summary>
        private static Dictionary<string, FileStorage> storages = new Dictionary<string, FileStorage> ();

        [Obsolete ("Moq", true)]
        protected FileStorage () {}

        /// <summary>
        /// Only GetStorage calls this. A failed setup for the current user is logged rather than
        /// thrown, which leaves the store unavailable until a later session or configurability
        /// event configures it.
        /// </summary>
        private FileStorage (FileStorageType storageType, string name)
        {
            this.StorageType = storageType;
            this.Name = PathEscape.EscapeFilename (name);

            try {
                if (Session.CurrentUser != null)
                {
                    ConfigureForSession ();
                }
            } catch (Exception ex) {
                Log.Error (TAG, ex, "Unable to get user store");
            }

            // StorageProvider is null until Initialize has run, so these subscriptions require
            // Initialize to come first.
            StorageProvider.AvailabilityChanged += OnStateChanged;
            StorageProvider.FreeSpaceChanged += OnStateChanged;
            StorageProvider.ConfigurabilityChanged += OnSessionStatusOrConfigurabilityChanged;
            Session.SessionStatusChanged += OnSessionStatusOrConfigurabilityChanged;
        }

        public static IStorageProvider InternalStorageProvider { get; private set; }
        public static IStorageProvider ExternalStorageProvider { get; private set; }

        /// <summary>
        /// When no internal provider is given, Internal falls back to the external one and both
        /// store types share a single provider.
        /// </summary>
        public static void Initialize (IStorageProvider externalStorageProvider, IStorageProvider internalStorageProvider = null)
        {
            if (externalStorageProvider == null) {
                throw new ArgumentNullException ("externalStorageProvider");
            }

            ExternalStorageProvider = externalStorageProvider;
            InternalStorageProvider = internalStorageProvider ?? externalStorageProvider;
        }

        public static FileStorage GetRootStorage ()
        {
            return GetStorage (FileStorageType.External, null);
        }

        public static FileStorage GetRootStorage (FileStorageType storageType)
        {
            return GetStorage (storageType, null);
        }

        public static FileStorage GetStorage (string name)
        {
            return GetStorage (FileStorageType.External, name);
        }

        /// <summary>
        /// Returns the cached instance for this type and name and creates it on first use. Null and
        /// empty names both map to the root store: GetStorage(External, null) uses the key
        /// "External:" and shares its instance with GetRootStorage().
        /// </summary>
        public static FileStorage GetStorage (FileStorageType storageType, string name)
        {
            lock (storages) {
                if (String.IsNullOrEmpty (name)) {
                    name = "";
                } else {
                    name = PathEscape.EscapeFilename (name);
                }

                var key = String.Format ("{0}:{1}", storageType, name);
                FileStorage store;
                if (!storages.TryGetValue(key, out store)) {
                    storages.Add (key, store = new FileStorage (storageType, name));
                }

                return store;
            }
        }

        /// <summary>
        /// Clears every cached store. Stores that are unavailable return early inside Clear and
        /// keep their files.
        /// </summary>
        public static void ClearAll ()
        {
            lock (storages) {
                foreach (string key in storages.Keys) {
                    FileStorage store = storages[key];
                    store.Clear();
                }
            }
        }

        /// <summary>
        /// Selects the static provider for this store's type; any other enum value throws.
        /// </summary>
        IStorageProvider StorageProvider {
            get {
                switch (StorageType) {
                    case FileStorageType.Internal: return FileStorage.InternalStorageProvider;
                    case FileStorageType.External: return FileStorage.ExternalStorageProvider;
                }

                throw new NotSupportedException ("unknown FileStorageType");
            }
        }

        public FileStorageType StorageType { get; private set; }

        public string Name { get; private set; }

        // Whether or not the store is accessible and the file-system functions as desired.
        // Check IsAvailabile before doing any file operations.
        public virtual bool IsAvailable {
            // All four conditions are needed: setup has finished, the root path is built, the
            // provider is set, and the provider itself reports availability, which can change
            // after setup.
            get { return is_initialized && store_root_path != null && StorageProvider != null && StorageProvider.IsAvailable; }
        }

        public long AvailableFreeSpace
        {
            get
            {
                // Throws FileStoreUnavailableException rather than querying a provider that is not
                // ready.
                AssertAvailable ();
                return StorageProvider.AvailableFreeSpace;
            }
        }

        /// <summary>
        /// Retries setup after session status or provider configurability changes, but only once
        /// the session is ready and authenticated.
        /// </summary>
        private void OnSessionStatusOrConfigurabilityChanged (object sender, EventArgs e)
        {
            if (!IsAvailable && Session.CurrentSessionStatus == SessionStatus.Ready && Session.IsAuthenticated) {
                // Setup runs on the main thread. IsAvailable is checked again there because an
                // earlier queued call may already have configured the store.
                ThreadAssist.ProxyToMainAlways (delegate {
                    if (!IsAvailable) {
                        try {
                            if (Session.CurrentUser != null) {
                                ConfigureForSession ();
                            }
                        } catch (Exception ex) {
                            Log.Error (TAG, ex, "Unable to get user store");
                        }
                    }
                });
            }
        }

        private void AssertAvailable ()
        {
            if (!IsAvailable) {
                throw new FileStoreUnavailableException ("FileStore is unavailable");
            }
        }

        // this method does the work that seems like it should be in IsolatedStorage.SignInOut
        private void ConfigureForSession ()
        {
            if (Session.CurrentUser == null) {
                throw new Exception ("Session.CurrentUser is not set, FileStore is not available");
            }

            string user_key = Session.CurrentUser.ObjectKey.ToString ();
            // The key's string form is converted back to an ObjectKey so it can be compared with
            // ObjectKey.Empty. An empty key aborts setup with an exception.
            if ((ObjectKey) user_key == ObjectKey.Empty) {
                Log.Info (TAG, "Could not get the Session.CurrentUser.ObjectKey for FileStore ISO instance");
                throw new Exception ("Session.CurrentUser.ObjectKey is not set");
            }

            // A provider that cannot be configured yet leaves the store uninitialized without
            // raising an error. A later ConfigurabilityChanged event retries the setup.
            if (!StorageProvider.IsConfigurable) {
                Log.Info (TAG, "Could not configure provider for Type={0}, Name={1}", StorageType, Name);
                return;
            }

            // A rooted RootPath keeps store_root_path absolute, so the provider's path resolution
            // uses it as is instead of joining it to the root a second time.
            if (!Path.IsPathRooted (StorageProvider.RootPath)) {
                throw new IOException (String.Format ("IStorageProvider.RootPath must be rooted (Path.IsPathRooted) for Type={0}, Name={1}", StorageType, Name));
            }

            // For example, RootPath "/data", user key "u1" and name "pics" give "/data/u1/pics".
            // The root store has an empty name and uses "/data/u1".
            store_root_path = Path.Combine (Path.Combine (StorageProvider.RootPath, user_key), Name);

            // The user directory is passed as a relative name, which the provider resolves against
            // its own root.
            if (!StorageProvider.DirectoryExists (user_key)) {
                Log.Info (TAG, "Creating new FileStore directory for user_key: {0}", user_key);
                StorageProvider.CreateDirectory (user_key);
            }

            if (!StorageProvider.DirectoryExists (store_root_path)) {
                Log.Info (TAG, "Creating new FileStore: {0}", store_root_path);
                StorageProvider.CreateDirectory (store_root_path);
            }

            // The store is marked initialized only after both directories exist, and listeners are
            // then told the state changed.
            is_initialized = true;
            OnStateChanged (this, EventArgs.Empty);

            // Checked again because the provider may report itself unavailable after the directory
            // calls above.
            if (IsAvailable) {
                StorageProvider.CheckAvailableSpace ();
            }
        }

        public virtual event EventHandler StateChanged;
        private void OnStateChanged (object sender, EventArgs args)
        {
            // Handlers run on the main thread, whether the change came from this store or from its
            // provider's availability or free-space events.
            ThreadAssist.ProxyToMainIfNotNull (StateChanged, (handler) => { handler (this, args); });
        }

        public void ManuallyRefreshState ()
        {
            StorageProvider.ManuallyRefreshState ();
        }

        public void CheckAvailableSpace ()
        {
            StorageProvider.CheckAvailableSpace ();
        }

        /// <summary>
        /// Builds a key's full path from its ToString. With escape on and a root set, the key is
        /// escaped with PathEscape and the result is cached. With escape off, the key is appended
        /// as is, which lets Clear and GetEnumerator keep the "*" wildcard. Before setup, the bare
        /// key string is returned.
        /// </summary>
        private string MakePath (object key, bool escape = true)
        {
            string uri = key.ToString ();

            if (store_root_path != null && escape) {
                lock (escaped_path_cache) {
                    string path;
                    if (!escaped_path_cache.TryGetValue (uri, out path)) {
                        escaped_path_cache.Add (uri, path = Path.Combine (store_root_path, PathEscape.EscapeFilename (uri)));
                    }

                    return path;
                }
            } else if (store_root_path != null) {
                return Path.Combine (store_root_path, uri);
            } else {
                return uri;
            }
        }

        /// <summary>
        /// Checks the file under the hashed query first, then a file named by the URL-decoded query
        /// itself. Both checks throw if the store is unavailable.
        /// </summary>
        public bool Has (Uri key)
        {
            if (Has (GetKeyFromUri (key)))
                return true;
            else
                return Has (WebUtility.UrlDecode (key.Query));
        }

        public bool Has (object key)
        {
            AssertAvailable ();
            return StorageProvider.FileExists (MakePath (key));
        }

        /// <summary>
        /// Returns the hashed-key path when that file exists. Otherwise it returns the path for the
        /// decoded query, whether or not that file exists.
        /// </summary>
        public string GetPath (Uri key)
        {
            var forcedkey = GetKeyFromUri (key);
            if (Has (forcedkey))
                return GetPath (forcedkey);
            else
                return GetPath (WebUtility.UrlDecode (key.Query));
        }

        /// <summary>
        /// Only builds the path; it checks neither availability nor whether the file exists.
        /// </summary>
        public string GetPath (object key)
        {
            return MakePath (key);
        }

        /// <summary>
        /// Deletes the files that match "*" directly in the store directory and leaves
        /// subdirectories. When the store is unavailable it returns quietly instead of throwing.
        /// </summary>
        public void Clear ()
        {
            if (!IsAvailable) {
                return;
            }

            Log.Info (TAG, "Clearing FileStore '{0}'", Name);
            string s = MakePath ("*", false);
            foreach (string file in StorageProvider.GetFileNames (s)) {
                StorageProvider.DeleteFile (file);
            }
        }

        /// <summary>
        /// Uses the same hashed-then-decoded-query fallback as Has(Uri).
        /// </summary>
        public void Remove (Uri key)
        {
            string forcedkey = GetKeyFromUri (key);
            if (Has (forcedkey))
                Remove (forcedkey);
            else
                Remove (WebUtility.UrlDecode (key.Query));
        }

        /// <summary>
        /// A missing file is ignored. Any other error is logged and rethrown.
        /// </summary>
        public void Remove (object key)
        {
            AssertAvailable ();

            try {
                string path  = MakePath (key);
                if (StorageProvider.FileExists (path)) {
                    StorageProvider.DeleteFile (path);
                }
            } catch (Exception ex) {
                Log.Error (TAG, ex, "Unable to remove '{0}' from FileStore '{1}'", key, Name);
                throw;
            }
        }

        /// <summary>
        /// OpenOrCreate keeps the existing content, so writers must truncate the file themselves,
        /// as PutBytes does with SetLength.
        /// </summary>
        public void GetReadWriteStream (object key, Action<object, Stream> streamReadyCallback)
        {
            GetStream (key, FileMode.OpenOrCreate, FileAccess.ReadWrite, false, streamReadyCallback);
        }

        /// <summary>
        /// Creates the file if it is missing and places all writes at its end.
        /// </summary>
        public void GetAppendStream (object key, Action<object, Stream> streamReadyCallback)
        {
            GetStream (key, FileMode.Append, FileAccess.Write, false, streamReadyCallback);
        }

        /// <summary>
        /// Throws FileNotFoundException when the file is missing, because fileMustExist is true.
        /// </summary>
        public void GetReadOnlyStream (object key, Action<object, Stream> streamReadyCallback)
        {
            GetStream (key, FileMode.Open, FileAccess.Read, true, streamReadyCallback);
        }

        /// <summary>
        /// Opens the file for the key and passes the wrapped stream to streamReadyCallback on the
        /// calling thread before returning; the callback owns the stream and must dispose it. Write
        /// access checks free space first. Read-only opens allow other readers, and all other opens
        /// are exclusive.
        /// </summary>
        public void GetStream (object key, FileMode mode, FileAccess access, bool fileMustExist, Action<object, Stream> streamReadyCallback)
        {
            if (key == null) {
                throw new ArgumentNullException ("key");
            }

            if (streamReadyCallback == null) {
                throw new ArgumentNullException ("streamReadyCallback");
            }

            AssertAvailable ();

            if (access == FileAccess.ReadWrite || access == FileAccess.Write) {
                StorageProvider.CheckAvailableSpace ();
            }

            string path = MakePath (key);
            if (fileMustExist && !StorageProvider.FileExists (path)) {
                throw new FileNotFoundException (String.Format ("'{0}' does not exist in FileStore '{1}'", path, Name));
            }

            var options = access == FileAccess.Read ? FileShare.Read : FileShare.None;
            Stream stream = null;

            var count = 0;
            // Makes up to 10 attempts. A failed open is logged, then waits up to 1 s on
            // file_lock_monitor, which wakes early when a stream from this store is disposed. A
            // file held by another writer is therefore retried until that writer disposes its
            // stream or the ten attempts run out.
            while (stream == null && count++ < 10) {
                try {
                    lock (storage_provider_lock) {
                        stream = StorageProvider.GetFileStream (path, mode, access, options);
                    }
                } catch (Exception ex) {
                    // Its important to use the _observed_ handling from http://stackoverflow.com/questions/6695818/how-should-we-handle-system-io-ioexception-another-process-is-using-this-file ?
                    Log.Error (TAG, ex, "Exception trying to open file {0}. Retrying in 1s.", path);
                    file_lock_monitor.WaitOne (1000);
                }
            }

            // Reached when all ten attempts failed or the provider returned null each time.
            if (stream == null) {
                throw new Exception ("Failed to open filestream for key " + key.ToString ());
            }

            streamReadyCallback (key, new FileStoreStream (stream, () => file_lock_monitor.Set ())); // Set that the file is no longer in use after user disposed of stream
        }

        /// <param name="key">The key that the data should be saved under</param>
        public bool PutBytes (Uri key, byte[] data)
        {
            // Writes only under the hashed key; the decoded-query fallback applies to reads and
            // removes, not writes.
            return PutBytes (GetKeyFromUri (key), data);
        }

        public void PutBytes (Uri key, byte[] data, Action<object, bool> callback)
        {
            PutBytes (GetKeyFromUri (key), data, callback);
        }

        /// <summary>
        /// Synchronous write that must not run on the main thread. It returns false instead of
        /// throwing for write failures, including null data. Only an unavailable store throws, from
        /// AssertAvailable.
        /// </summary>
        public bool PutBytes (object key, byte[] data)
        {
            AssertAvailable ();
            ThreadAssist.AssertNotInMainThread ();

            var success = false;

            try {
                if (data == null) {
                    throw new NullReferenceException ("data is null");
                }

                GetReadWriteStream (key, (k, stream) => {
                    using (stream) {
                        stream.Write (data, 0, data.Length);
                        // Truncates to the new length because the stream was opened without
                        // truncation. For example, a 10-byte file overwritten with 4 bytes would
                        // otherwise keep its last 6 bytes.
                        stream.SetLength (data.Length);
                    }
                    // Set only after the write and close complete. The callback has already run by
                    // the time GetReadWriteStream returns, so success is final when it is
                    // returned.
                    success = true;
                });

            } catch (Exception ex) {
                Log.Error (TAG, ex, "Failed to write byte data key {0}", key);
            }

            return success;
        }

        /// <summary>
        /// Checks availability on the caller's thread, does the write on a thread-pool thread and
        /// reports the result on the main thread.
        /// </summary>
        public void PutBytes (object key, byte[] data, Action<object, bool> callback)
        {
            AssertAvailable ();

            ThreadPool.QueueUserWorkItem(state => {
                var success = PutBytes (key, data);

                ThreadAssist.ProxyToMain(() => callback (key, success));
            });
        }

        /// <summary>
        /// Uses the same hashed-then-decoded-query fallback as Has(Uri); the Has call throws if the
        /// store is unavailable.
        /// </summary>
        public byte[] GetBytes (Uri key)
        {
            var forcedkey = GetKeyFromUri (key);
            if (Has (forcedkey))
                return GetBytes (forcedkey);
            else
                return GetBytes (WebUtility.UrlDecode (key.Query));
        }

        public void GetBytes (Uri key, Action<object, byte[]> callback)
        {
            var forcedkey = GetKeyFromUri (key);
            if (Has (forcedkey))
                GetBytes (forcedkey, callback);
            else
                GetBytes (WebUtility.UrlDecode (key.Query), callback);
        }

        /// <summary>
        /// Reads the whole file into an array sized from the stream length. A missing file or any
        /// read error is logged and gives null.
        /// </summary>
        public byte[] GetBytes (object key)
        {
            AssertAvailable ();
            ThreadAssist.AssertNotInMainThread ();
            byte[] data = null;

            try {
                GetReadOnlyStream (key, (k, stream) => {
                    data = new byte[stream.Length];
                    using (stream) {
                        stream.Read (data, 0, data.Length);
                    }
                });

            } catch (Exception ex) {
                Log.Error (TAG, ex, "Failed to read byte data for key {0}", key);
                // Drops any partly filled array, so callers get either the file's bytes or null.
                data = null;
            }

            return data;
        }

        /// <summary>
        /// Availability is checked on the caller's thread. The read runs on the thread pool, and
        /// the bytes, or null, are delivered on the main thread.
        /// </summary>
        public void GetBytes (object key, Action<object, byte[]> callback)
        {
            AssertAvailable ();
            ThreadPool.QueueUserWorkItem(state => {
                var bytes = GetBytes (key);

                ThreadAssist.ProxyToMain(() => callback (key, bytes));
            });
        }

        /// <summary>
        /// Yields the names, without directories, of the files directly in the store directory. The
        /// listing is taken once up front. A SecurityException yields nothing, and enumeration
        /// stops early if the provider goes away or the store becomes unavailable between items.
        /// </summary>
        public virtual IEnumerator<string> GetEnumerator ()
        {
            var _sp = StorageProvider;
            if (_sp == null) {
                yield break;
            }

            IEnumerable<string> paths;
            try {
                paths = _sp.GetFileNames (MakePath ("*", false));
            } catch (SecurityException) {
                paths = new string[0];
            }

            foreach (string path in paths) {
                string file_name;
                try {
                    if (StorageProvider == null) {
                        Log.Error (TAG, "GetEnumerator(): StorageProvider became null");
                        break;
                    }

                    if (!IsAvailable) {
                        Log.Error (TAG, "GetEnumerator(): IsAvailable became false");
                        break;
                    }

                    file_name = Path.GetFileName (path);
                } catch (Exception e) {
                    Log.Error (TAG, e, "GetEnumerator() exception");
                    break;
                }

                yield return file_name;
            }
        }

        IEnumerator IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }

        /// <summary>
        /// The key depends only on the decoded query, hashed with Fnv.GetHashString, so two URIs
        /// that differ only in host or path map to the same file.
        /// </summary>
        private string GetKeyFromUri (Uri key)
        {
            string keystring = WebUtility.UrlDecode (key.Query);
            return Fnv.GetHashString (keystring);
        }
    }
}
