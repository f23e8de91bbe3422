/*
 * Contracts for a local database of object models. IObjectDatabase stores, selects and deletes
 * models by ObjectKey, with reads and inserts reporting through callbacks. It exposes offline-only
 * lookups through Queries and trims itself by an ObjectDatabaseTrimLevel. Its two availability
 * flags each pair with a change event.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// With explicit values 25, 40, 75 and 100, casting a member to int gives those numbers rather
    /// than 0 to 3. Each member also carries a StringValue equal to its name.
    /// </summary>
    public enum ObjectDatabaseTrimLevel
    {
        [StringValue("Low")]
        Low = 25,
        [StringValue("Moderate")]
        Moderate = 40,
        [StringValue("Critical")]
        Critical = 75,
        [StringValue("Complete")]
        Complete = 100,
    }
    
    public interface IObjectModelQueries
    {
        bool AreSupported { get; }
        
        IEnumerable<ObjectKey> GetOfflinePlayableKeys ();
        IEnumerable<ObjectKey> GetOfflinePlayableTrackKeys ();
        IEnumerable<ObjectKey> GetOfflineCollectionPlayableTrackKeys ();
        
        bool HaveSyncedArtist (ObjectKey artistKey);
        
        int SyncedArtistsCount { get; }
        
        int GetSyncedTrackCountForPlaylist (ObjectKey playlistKey);
        
        Data.Models.ListModel<ObjectModel> GetSelectDownloads ();
        Data.Models.ListModel<ObjectModel> GetDownloadedObjects (bool includePlaylists);
        Data.Models.ListModel<Playlist> GetSyncedPlaylists ();
        Data.Models.ListModel<Artist> GetSyncedArtists ();
        Data.Models.ListModel<Album> GetSyncedAlbums ();
        Data.Models.ListModel<Album> GetSyncedAlbumsForArtist (ObjectKey artistKey);
        Data.Models.ListModel<Track> GetSyncedTracksForAlbum (ObjectKey playlistKey);
        Data.Models.ListModel<Track> GetSyncedTracksForPlaylist (ObjectKey playlistKey);
        /// <summary>
        /// types is optional and defaults to null, so callers may pass only the query string; the
        /// four narrower ForQuery methods below take no type list.
        /// </summary>
        Data.Models.ListModel<ObjectModel> GetSyncedObjectsForQuery (string query, string [] types = null);
        Data.Models.ListModel<ObjectModel> GetSyncedTracksForQuery (string query);
        Data.Models.ListModel<ObjectModel> GetSyncedAlbumsForQuery (string query);
        Data.Models.ListModel<ObjectModel> GetSyncedArtistsForQuery (string query);
        Data.Models.ListModel<ObjectModel> GetSyncedPlaylistsForQuery (string query);
    }

    /// <summary>
    /// Internal, so only this assembly sees the extra parent-key lookup; it adds to the public
    /// queries rather than replacing any.
    /// </summary>
    internal interface IObjectModelQueriesInternal : IObjectModelQueries
    {
        IEnumerable<ObjectKey> GetParentKeysForTrack (Track track);
    }
    
    /// <summary>
    /// Select, SelectAll, SelectAllKeys and Insert answer through callbacks, while Exists, Delete,
    /// DeleteAll and TrimDatabase return directly.
    /// </summary>
    public interface IObjectDatabase
    {
        event EventHandler StateChanged;
        event EventHandler OfflineStateChanged;

        bool IsAvailable { get; }
        bool IsOfflineAvailable { get; }

        IObjectModelQueries Queries { get; }
        
        bool CanStoreModelOffline (ObjectModel model);
        
        bool Exists (ObjectKey key);

        void Select (ObjectKey key, Action<ObjectModel, Exception> callback);
        /// <summary>
        /// Its callback takes one ObjectModel, not a list, so results for several keys cannot
        /// arrive in a single call.
        /// </summary>
        void Select (IEnumerable<ObjectKey> keys, Action<ObjectModel, Exception> callback);
        void SelectAll (Action<ObjectModel, Exception> callback);
        /// <summary>
        /// Unlike SelectAll, all keys come back together as one IEnumerable in a single callback.
        /// </summary>
        void SelectAllKeys (Action<IEnumerable<ObjectKey>, Exception> callback);

        void Insert (ObjectModel model, Action<Exception> callback);
        void Insert (IEnumerable<ObjectModel> models, Action<Exception> callback);
        
        void Delete (ObjectKey key);
        void DeleteAll ();
        
        /// <summary>
        /// C# enums accept any underlying value, so a cast integer other than 25, 40, 75 or 100
        /// still compiles here.
        /// </summary>
        int TrimDatabase (ObjectDatabaseTrimLevel level);
    }
}
