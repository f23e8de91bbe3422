/*
 * Contract for a store of collection entries keyed by ObjectKey, held as two parallel sets,
 * favorites and synced. Each set has its own exists, version-update, select, insert-or-replace and
 * delete calls. Entries carry an integer version that can be raised for a whole set, and rows
 * below a given version can be removed.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;

namespace Syroza.Selbevio.Local
{
    public interface ICollectionKeyDatabase
    {
        event EventHandler StateChanged;

        bool IsAvailable { get; }

        bool FavoriteExists (ObjectKey key);
        bool SyncedExists (ObjectKey key);

        void UpdateAllFavoritesToVersion (int version);
        void UpdateAllSyncedToVersion (int version);

        bool SelectFavorite (ObjectKey objectKey, out CollectionEntry outKey);
        bool SelectSynced (ObjectKey objectKey, out CollectionEntry outKey);

        IEnumerable<CollectionEntry> SelectAllFavorites ();
        IEnumerable<CollectionEntry> SelectAllSynced ();

        void InsertOrReplaceFavorite (IEnumerable<CollectionEntry> keys);
        void InsertOrReplaceSynced (IEnumerable<CollectionEntry> keys);

        void DeleteFavorites (IEnumerable<ObjectKey> keys);
        void DeleteAllFavorites ();
        void DeleteSynced (IEnumerable<ObjectKey> keys);
        void DeleteAllSynced ();

        /// <summary>
        /// Takes no set argument, unlike the other version and delete calls, so one threshold
        /// applies to both favorites and synced.
        /// </summary>
        void DeleteAllWithVersionLessThan (int version);
    }
}
