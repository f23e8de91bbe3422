/*
 * Implements the storage provider operations on the regular file system, resolving relative paths
 * against a RootPath that the subclass supplies. Each operation first checks IsAvailable and, when
 * the provider is unavailable, returns false, null or nothing without touching the disk. An
 * UnauthorizedAccessException from the file system marks the provider unavailable, which raises
 * AvailabilityChanged, and also raises the static UnauthorizedAccess event. CheckAvailableSpace
 * classifies free space through FileStorageProviderExtensions, keeps the low and out flags, and
 * raises FreeSpaceChanged when the status calls for it. Events are dispatched through ThreadAssist
 * to the main thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Hyena;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// Subclasses supply RootPath and AvailableFreeSpace, may override IsConfigurable and
    /// ManuallyRefreshState, and change availability through the protected IsAvailable setter.
    /// </summary>
    public abstract class FileStorageProvider : IStorageProvider
    {
        private const string TAG = "FileStorageProvider";
        private bool is_available;

        public FileStorageProvider ()
        {
            // Starts out available, so AvailabilityChanged first fires when the provider becomes
            // unavailable.
            is_available = true;
        }

        public virtual bool IsAvailable
        {
            get
            {
                // Every read of the property while the provider is unavailable logs a warning.
                if (!is_available) {
                    Log.Warning(TAG, "Cannot perform action because the file system is unavailable!");
                    return false;
                }

                return true;
            }

            protected set
            {
                // AvailabilityChanged is raised only when the value actually changes.
                if (is_available != value) {
                    is_available = value;
                    OnAvailabilityChanged ();
                }
            }
        }

        public event EventHandler AvailabilityChanged;
        private void OnAvailabilityChanged ()
        {
            ThreadAssist.ProxyToMainIfNotNull (AvailabilityChanged, (handler) => { handler (this, EventArgs.Empty); });
        }

        public event EventHandler ConfigurabilityChanged;
        protected void OnConfigurabilityChanged ()
        {
            ThreadAssist.ProxyToMainIfNotNull (ConfigurabilityChanged, (handler) => { handler (this, EventArgs.Empty); });
        }

        public event EventHandler<FreeSpaceEventArgs> FreeSpaceChanged;
        private void OnFreeSpaceChanged (FreeSpaceStatus freeSpaceStatus)
        {
            // AvailableFreeSpace is read inside the handler call, not at the moment the status was
            // computed.
            ThreadAssist.ProxyToMainIfNotNull (FreeSpaceChanged, (handler) => { handler (this, new FreeSpaceEventArgs (freeSpaceStatus, AvailableFreeSpace)); });
        }

        public static event EventHandler UnauthorizedAccess;
        /// <summary>
        /// Any unauthorized access makes the provider unavailable. Every later operation then
        /// returns early until a subclass sets IsAvailable back to true.
        /// </summary>
        private void OnUnauthorizedAccess(UnauthorizedAccessException exception)
        {
            Log.Error(TAG, exception, "Unable to access FileStore");
            IsAvailable = false;
            ThreadAssist.ProxyToMainIfNotNull(UnauthorizedAccess, (handler) => { handler(this, EventArgs.Empty); });
        }

        /// <summary>
        /// Does nothing by default; a subclass can override it to re-read its state.
        /// </summary>
        public virtual void ManuallyRefreshState ()
        {
        }

        /// <summary>
        /// Maps the status onto the two flags. StillSufficient and NotChecked return without an
        /// event, while Recovered, Low and Out each raise FreeSpaceChanged, so repeated Low results
        /// raise it every time.
        /// </summary>
        public void CheckAvailableSpace ()
        {
            FreeSpaceStatus result = FileStorageProviderExtensions.CheckAvailableSpace (this);

            switch(result)
            {
                case FreeSpaceStatus.NotChecked:
                    return;
                case FreeSpaceStatus.StillSufficient:
                    IsLowOnFreeSpace = false;
                    IsOutOfFreeSpace = false;
                    return;
                case FreeSpaceStatus.Recovered:
                    IsLowOnFreeSpace = false;
                    IsOutOfFreeSpace = false;
                    break;
                case FreeSpaceStatus.Low:
                    IsLowOnFreeSpace = true;
                    IsOutOfFreeSpace = false;
                    break;
                case FreeSpaceStatus.Out:
                    IsLowOnFreeSpace = true;
                    IsOutOfFreeSpace = true;
                    break;
                default:
                    break;
            }

            OnFreeSpaceChanged (result);
        }

        public bool IsLowOnFreeSpace { get; private set; }
        public bool IsOutOfFreeSpace { get; private set; }
        public virtual bool IsConfigurable { get { return true; } }
        public abstract string RootPath { get; }
        public abstract long AvailableFreeSpace { get; }

        #region Has/Delete/GetFileNames/DirectoryExists/CreateDirectory

        /// <summary>
        /// Returns the path unchanged when there is no root or the path already starts with
        /// RootPath, and otherwise joins it to the root. With RootPath "/data", "u1" becomes
        /// "/data/u1" while "/data/u1/pics" stays as is. The check is a plain string prefix test.
        /// </summary>
        private string GetFullPath (string path)
        {
            if (RootPath == null || path.StartsWith (RootPath)) {
                return path;
            }

            return Path.Combine (RootPath, path);
        }

        public bool FileExists (string path)
        {
            if (!IsAvailable) {
                return false;
            }

            var full = GetFullPath (path);
            return System.IO.File.Exists (full);
        }

        public void DeleteFile (string path)
        {
            if (!IsAvailable) {
                return;
            }
            

            try {
                System.IO.File.Delete (GetFullPath (path));
            } catch(UnauthorizedAccessException e) {
                OnUnauthorizedAccess(e);
            }
        }

        /// <summary>
        /// Lists files directly in RootPath. It returns null when the provider is unavailable or
        /// the enumeration fails to start.
        /// </summary>
        public IEnumerable<string> GetFileNames ()
        {
            if (!IsAvailable) {
                return null;
            }

            IEnumerable<string> files = null;

            try {
                files = Directory.EnumerateFiles (RootPath);
            } catch (UnauthorizedAccessException e) {
                OnUnauthorizedAccess(e);
            } catch (IOException e) {
                Log.Error (TAG, "Tried to GetFiles() threw: {0}", e);
            }

            return files;
        }

        public IEnumerable<string> GetFileNames (string pattern)
        {
            if (!IsAvailable) {
                return null;
            }

            var path = GetFullPath (pattern);
            var directory = Path.GetDirectoryName (path);
            var search = Path.GetFileName (path);

            try {
                return String.IsNullOrEmpty (search) ? Directory.GetFiles (directory) : Directory.GetFiles (directory, search);
            } catch (UnauthorizedAccessException e) {
                OnUnauthorizedAccess(e);
            } catch (IOException e) {
                Log.Error (TAG, "Tried to GetFiles({0}) threw: {1}", pattern, e);
            }

            return new string[0];
        }

        public bool DirectoryExists (string path)
        {
            if (!IsAvailable) {
                return false;
            }

            return Directory.Exists (GetFullPath (path));
        }

        public void CreateDirectory (string path)
        {
            if (!IsAvailable) {
                return;
            }

            try {
                Directory.CreateDirectory (GetFullPath (path));
            } catch (UnauthorizedAccessException e) {
                OnUnauthorizedAccess (e);
            } catch (IOException e) {
                // An IOException here also makes the provider unavailable, not only an access
                // error.
                IsAvailable = false;
                Log.Error (TAG, e, "Filestore may be full");
            }
        }

        public void DeleteDirectory (string path)
        {
            if (!IsAvailable) {
                return;
            }

            var fullpath = GetFullPath (path);
            // Sanity check to make sure we never delete somewhere we shouldn't
            if (!fullpath.Contains((string) Session.CurrentUser.ObjectKey)) {
                Log.Wtf (TAG, "Tried to delete a directory that didn't contain the current user key in the path! Path = {0}", fullpath);
                return;
            }

            // Deletes recursively, including every file and subdirectory under the path.
            try {
                Directory.Delete (fullpath, true);
            } catch (UnauthorizedAccessException e) {
                OnUnauthorizedAccess (e);
            } catch (IOException e) {
                Log.Error (TAG, e, "Error deleting directory!");
            }
        }
        #endregion

        /// <summary>
        /// Returns null when the provider is unavailable or access is denied. Other exceptions,
        /// such as a sharing violation, reach the caller, and FileStorage.GetStream retries on
        /// them.
        /// </summary>
        public FileStream GetFileStream (string path, FileMode mode, FileAccess access, FileShare sharing)
        {
            if (!IsAvailable) {
                return null;
            }

            FileStream stream = null;

            try {
                stream = System.IO.File.Open (GetFullPath (path), mode, access, sharing);
            } catch (UnauthorizedAccessException e) {
                OnUnauthorizedAccess (e);
            }

            return stream;
        }
    }

    /// <summary>
    /// Free-space thresholds and classification shared by all providers.
    /// </summary>
    public static class FileStorageProviderExtensions
    {
        // specify a 500MB margin of free space
        // bad: consumes a lot -- but this is a strong measure against
        // people trying to download podcast mp3s as their phone gets out of
        // space.
        private static readonly long REMAINING_BYTE_SIZE_WARNING = 500 * 1024 * 1024;

        // specify a 350MB margin of free space that if reached, will
        // stop network transfers into the isolated store -- also
        // https://isolatedstoragesim.codeplex.com/discussions/398366
        // states that writes of less than 350MB can cause isolated
        // storage corruption
        private static readonly long REMAINING_BYTE_SIZE_OUTOFSPACE = 350 * 1024 * 1024;

        /// <summary>
        /// Checks for available free space on an <see cref="IStorageProvider"/>.
        /// </summary>
        /// <param name="provider">The <see cref="IStorageProvider"/> to check for free space.</param>
        /// <returns>The resulting <see cref="FreeSpaceStatus"/>.</returns>
        public static FreeSpaceStatus CheckAvailableSpace (IStorageProvider provider)
        {
            if (provider == null) {
                throw new ArgumentNullException ("provider");
            }

            // The provider's runtime type name is used as the log tag.
            var storageType = provider.GetType().Name;
            var loggingPrefix = "[FileStorageProviderExtensions.CheckStorageSpace] ";
            var availableFreeSpace = provider.AvailableFreeSpace;

            // Tests run from most to least severe. With 400 MB free, the first test fails (above
            // 350 MB) and the second passes, giving Low. Above 500 MB the result is Recovered only
            // if a flag is still set from an earlier check, and StillSufficient otherwise.
            if (availableFreeSpace <= REMAINING_BYTE_SIZE_OUTOFSPACE) {
                Log.Warning (storageType, loggingPrefix + "out of storage space");
                return FreeSpaceStatus.Out;
            } else if (availableFreeSpace <= REMAINING_BYTE_SIZE_WARNING) {
                Log.Warning (storageType, loggingPrefix + "nearly out of storage space");
                return FreeSpaceStatus.Low;
            } else if (provider.IsLowOnFreeSpace || provider.IsOutOfFreeSpace) {
                Log.Info(storageType, loggingPrefix + "found some free space again");
                return FreeSpaceStatus.Recovered;
            }

            return FreeSpaceStatus.StillSufficient;
        }
    }
}
