/*
 * Answers offline library queries from the metadata indexes held by `BsonObjectDatabase`. Each
 * query first checks `AreSupported`, meaning the indexes exist, and returns an empty result, 0 or
 * false when they do not. List queries take keys from an index, sorted by sort name, and return a
 * `ListModel` at once. The models are then loaded on the thread pool through the database's
 * `Select`, which drops keys whose record is missing or of the wrong type before marking loading
 * done. Several methods throw `NotSupportedException`, and the text-search methods always return
 * an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

using Syroza.Selbevio.Local.Bson;
using System.Collections;

namespace Syroza.Selbevio.Local.Bson
{
	public class BsonObjectDatabaseQueries : IObjectModelQueriesInternal
	{
		const string TAG = "BsonObjectDatabaseQueries";

		BsonObjectDatabase object_database;

		public BsonObjectDatabaseQueries (BsonObjectDatabase objectDatabase)
		{
			object_database = objectDatabase;
		}

		public ListModel<ObjectModel> GetSelectDownloads(){
			throw new NotSupportedException ();
		}

		public ListModel<ObjectModel> GetDownloadedObjects(bool includePlaylists) {
			throw new NotSupportedException ();
		}

		public IEnumerable<ObjectKey> GetOfflinePlayableKeys() {
			if (!AreSupported) {
				return Enumerable.Empty<ObjectKey> ();
			}

			// The list collects keys from the track, artist, album and playlist indexes, in that
			// order.
			var keys = new List<ObjectKey> ();
				try {
					
					keys.AddRange(from entry in object_database.Indexes.SyncedTracks select entry.Key);
					keys.AddRange(from entry in object_database.Indexes.SyncedArtists select entry.Key);
					keys.AddRange(from entry in object_database.Indexes.SyncedAlbums select entry.Key);
					keys.AddRange(from entry in object_database.Indexes.SyncedPlaylists select entry.Key);
					return keys;
				} catch (Exception ex) {
					Hyena.Log.Wtf (TAG, ex, "GetOfflinePlayableKeys: failed to build list", ex.Message);
					// On any failure the caller gets an empty list, never a partial one.
					keys.Clear ();
					return keys;
				}
		}

		public IEnumerable<ObjectKey> GetOfflinePlayableTrackKeys() {
			if (!AreSupported) {
				return Enumerable.Empty<ObjectKey> ();
			}
			// The index is fixed when this runs, but its entries are only read when the caller
			// enumerates the result.
			return from entry in object_database.Indexes.SyncedTracks select entry.Key;

		}

		public IEnumerable<ObjectKey> GetOfflineCollectionPlayableTrackKeys() {
			throw new NotSupportedException ();
		}

		public IEnumerable<ObjectKey> GetParentKeysForTrack (Track track) {
			// Only the album key is returned as a parent of the track.
			return new List<ObjectKey> { track.AlbumKey };
		}

		public ListModel<Playlist> GetSyncedPlaylists() {
	        if (!AreSupported) {
	            return new ListModel<Playlist> (Enumerable.Empty<ObjectKey> ());
	        }
	        return GetListModelForIndex<Playlist> (object_database.Indexes.SyncedPlaylists);
		}

		public ListModel<Artist> GetSyncedArtists() {
			if (!AreSupported) {
				return new ListModel<Artist> (Enumerable.Empty<ObjectKey> ());
			}
			return GetListModelForIndex<Artist> (object_database.Indexes.SyncedArtists);
		}

		public ListModel<Album> GetSyncedAlbumsForArtist(ObjectKey artistKey) {
			if (!AreSupported) {
				return new ListModel<Album> (Enumerable.Empty<ObjectKey> ());
			}
			// The artist's mapped entries in the artist index are used as that artist's albums.
			return GetListModelForIndex<Album> (object_database.Indexes.SyncedArtists, artistKey);
		}

		public ListModel<Album> GetSyncedAlbums() {
			if (!AreSupported) {
				return new ListModel<Album> (Enumerable.Empty<ObjectKey> ());
			}
			return GetListModelForIndex<Album> (object_database.Indexes.SyncedAlbums);
		}

		public ListModel<Track> GetSyncedTracksForPlaylist(ObjectKey playlistKey) {
			if (!AreSupported) {
				return new ListModel<Track> (Enumerable.Empty<ObjectKey> ());
			}
			return GetListModelForIndex<Track> (object_database.Indexes.SyncedPlaylists, playlistKey);
		}

		public ListModel<Track> GetSyncedTracksForAlbum(ObjectKey albumKey) {
			if (!AreSupported) {
				return new ListModel<Track> (Enumerable.Empty<ObjectKey> ());
			}
			return GetListModelForIndex<Track> (object_database.Indexes.SyncedAlbums, albumKey);
		}

		public bool HaveSyncedArtist(ObjectKey artistKey) {
			if (!AreSupported) {
				return false;
			}
			return object_database.Indexes.SyncedArtists.ContainsKey (artistKey);
		}

		public bool AreSupported {
			// Goes back to the database each time, so this becomes true once `Indexes` is first
			// set.
			get { return object_database.Indexes != null; }
		}

		public int SyncedArtistsCount {
			get {
				if (!AreSupported) {
					return 0;
				}
				return object_database.Indexes.SyncedArtists.Count;
			}
		}

		/// <summary>
		/// Returns -1 when the key is absent, which is different from 0 for an entry that has no
		/// mapped entries. `GetSyncedTrackCountForPlaylist` returns 0 only when indexes are
		/// unsupported.
		/// </summary>
		int GetCountForIndex (MetadataIndex index, ObjectKey key) {
			IndexEntry entry;
			if (!index.TryGetValue (key, out entry)) {
				return -1;
			}

			return entry.MappedEntries.Count;
		}

		public int GetSyncedTrackCountForPlaylist(ObjectKey playlistKey) {
			if (!AreSupported) {
				return 0;
			}
			return GetCountForIndex (object_database.Indexes.SyncedPlaylists, playlistKey);
		}



		ListModel<T> GetListModelForKeys<T>(IEnumerable<ObjectKey> keys) where T : ObjectModel
		{
			// A fixed copy is made so the background thread walks the same keys the model started
			// with, even if `keys` is a lazy query.
			var copied_keys = keys.ToList ();
			var model = new ListModel<T> (copied_keys);

			// Taken before any removals so `DoneLoading` can tell an empty request apart from one
			// that lost every key.
			int expected_count = model.Count;

			ThreadAssist.SpawnThreadPool (() => {
				try {
				    	foreach (var key in copied_keys) {
							object_database.Select (key, (o, exception) => {
								if (exception != null) {
									Log.Error (TAG, exception,
										"ObjectDatabase.Select({0}) threw an exception", key);
							
								}
								// The key is removed when the record is missing, failed to
								// deserialize, or is not a `T`.
								if (o as T == null) {
									model.Remove (key);
								}
							});
				    	}
					// Example: with 3 keys that all turn out missing, this passes false, while
					// with 0 keys it passes true.
					model.DoneLoading (expected_count == 0 || model.Count > 0);
				} catch (Exception e){
					Log.Error(TAG, e, "Failed to get offline models");
				}
			});
			return model;
		}

		ListModel<T> GetListModelForIndex<T> (MetadataIndex index) where T : ObjectModel
		{
			return GetListModelForKeys<T> (
				from entry in index.OrderBy (entry => entry.SortName)
				select entry.Key);
		}

		ListModel<T> GetListModelForIndex<T> (MetadataIndex index, ObjectKey key) where T : ObjectModel
		{
			IndexEntry entry;
			// A missing key or null `MappedEntries` gives a fresh empty `ListModel`, which is
			// returned without starting a background load.
			if (index.TryGetValue (key, out entry) && entry.MappedEntries != null) {
				return GetListModelForKeys<T> (
					from mapped_entry in entry.MappedEntries.OrderBy (mapped_entry => mapped_entry.SortName)
					select mapped_entry.Key);
			}

			return new ListModel<T> ();
		}





		public ListModel<ObjectModel> GetSyncedObjectsForQuery(string query, string[] types)
		{
			// The query and types are ignored, and the result is always empty.
			return new ListModel<ObjectModel>();
		}

		public ListModel<ObjectModel> GetSyncedTracksForQuery(string query)
		{
			return new ListModel<ObjectModel>();
		}

		public ListModel<ObjectModel> GetSyncedAlbumsForQuery(string query)
		{
			return new ListModel<ObjectModel>();
		}

		public ListModel<ObjectModel> GetSyncedArtistsForQuery(string query)
		{
			return new ListModel<ObjectModel>();
		}

		public ListModel<ObjectModel> GetSyncedPlaylistsForQuery(string query)
		{
			return new ListModel<ObjectModel>();
		}
	}
}
