/*
 * Contracts for downloading track audio for offline use and reading it back. IOfflineAudio reports
 * readiness and download progress through events, starts or cancels a download by track key, opens
 * a stream for a stored track and keeps sync metadata. OfflineAudioDatabaseLoadResult reports how
 * a database load ended, and SyncSortMeta pairs an added time with an optional sort id.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Syroza.Data;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Local
{
    public enum OfflineAudioDatabaseLoadResult
    {
        Success,
        Error,
        BuildIndex
    }

    public interface IOfflineAudio
    {
        bool IsReady { get; }
        event Action ReadyStateChanged;

        void ManuallyRefreshState ();
        
        double Progress { get; }
        bool IsDownloading { get; }
        ObjectKey? DownloadingTrackKey { get; }
        
        event Action<ObjectKey, double> ProgressChanged;
        event Action<ObjectKey> DownloadCompleted;
        event Action<ObjectKey, bool> DownloadFailed;
            
        void StartDownloadForTrackKey (ObjectKey trackKey);
        void CancelDownload ();
		
        bool CanStreamTrack (ObjectKey trackKey);
        bool CanStreamTrack (ObjectKey trackKey, bool verifyPathOnDisk);
        /// <summary>
        /// Returns the stream and gives length, media type and quality through out parameters, so a
        /// caller gets all four from one call.
        /// </summary>
        Stream GetStreamForTrack (ObjectKey key, out int length, out string mediaType, 
            out StreamQuality mediaQuality, int initialOffset);
        bool RemoveTrack (ObjectKey trackKey);
        void Clear ();

        bool ShouldRefreshModelsForUpgrade ();
        IEnumerable<string> GetSyncKeysWithNoTimestamp ();
        void UpdateSyncedMeta (Dictionary<ObjectKey, SyncSortMeta> keys);

        ObjectKey GetCurrentUserKey ();
        string GetDownloadSetType ();
    }

    /// <summary>
    /// As a struct, a default SyncSortMeta has DateTimeAdded at DateTime.MinValue and SortId null.
    /// </summary>
    public struct SyncSortMeta
    {
        public DateTime DateTimeAdded;
        /// <summary>
        /// Nullable, so an entry can carry an added time with no sort id.
        /// </summary>
        public int? SortId;
    }
}
