/*
 * Contract for the store behind offline audio, holding a version, playback key, media type and
 * stream quality per track key. Load takes a FileStorage and reports an
 * OfflineAudioDatabaseLoadResult through its callback. IsAvailable and StateChanged report
 * availability, and records are selected, inserted and deleted by key.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Local
{
    public interface IOfflineAudioDatabase
    {
        event EventHandler StateChanged;
        
        void Load (FileStorage storage, Action<OfflineAudioDatabaseLoadResult> finishedCallback);
        
        bool IsAvailable { get; }
        
        bool Exists (ObjectKey trackKey);
        
        bool Select (ObjectKey trackKey, out int version);
        /// <summary>
        /// Has the same bool-and-out shape as the version-only Select above, adding playback key,
        /// media type and quality.
        /// </summary>
        bool Select (ObjectKey trackKey, out int version, out byte [] playbackKey, out string mediaType, out StreamQuality mediaQuality);
        IEnumerable<OfflineAudioDatabaseTrack> SelectAll ();
        
        void Insert (IEnumerable<OfflineAudioDatabaseTrack> tracks);

        void Insert (ObjectKey trackKey, int version, byte [] playbackKey, string mediaType, StreamQuality mediaQuality);
        
        bool Delete (ObjectKey trackKey);
        void Delete (IEnumerable<ObjectKey> trackKeys);
        void DeleteAll ();

        bool ShouldRefreshModelsForUpgrade ();
        IEnumerable<string> GetSyncKeysWithNoTimestamp ();
        /// <summary>
        /// Takes CollectionEntry values, whereas IOfflineAudio.UpdateSyncedMeta takes a dictionary
        /// of ObjectKey to SyncSortMeta, so code passing between the two must convert.
        /// </summary>
        void UpdateSyncedMeta (IEnumerable<CollectionEntry> keys);
    }
}
