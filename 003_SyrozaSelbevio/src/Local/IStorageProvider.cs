/*
 * Contract for a file store rooted at RootPath. It reports availability, configurability and free
 * space, raising a separate event when each changes. It also offers file and directory operations
 * by path and raw FileStream access.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Syroza.Selbevio.Local
{
    public interface IStorageProvider
    {
        event EventHandler AvailabilityChanged;
        event EventHandler ConfigurabilityChanged;
        
        bool IsAvailable { get; }        
        bool IsConfigurable { get; }
        string RootPath { get; }
        
        event EventHandler<FreeSpaceEventArgs> FreeSpaceChanged;
        
        long AvailableFreeSpace { get; }
        bool IsLowOnFreeSpace { get; }
        bool IsOutOfFreeSpace { get; }

        void ManuallyRefreshState ();
        void CheckAvailableSpace ();
        
        bool FileExists (string path);
        void DeleteFile (string path);
        IEnumerable<string> GetFileNames ();
        IEnumerable<string> GetFileNames (string pattern);
        bool DirectoryExists (string path);
        void CreateDirectory (string path);
        void DeleteDirectory (string path);
        
        /// <summary>
        /// Takes the standard System.IO FileMode, FileAccess and FileShare, so the caller chooses
        /// how the file is opened and shared.
        /// </summary>
        FileStream GetFileStream (string path, FileMode mode, FileAccess access, FileShare sharing);
    }
}
