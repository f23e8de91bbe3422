/*
 * Owns a fixed set of named metadata indexes, keeps them current as models change and persists
 * them as BSON files. The constructor defines the indexes, then collects every MetadataIndex-typed
 * property through reflection and sorts them by dependency, so that UpdateAll feeds a model to an
 * index only after the indexes it reads. LoadFromOffline waits for the "indexes" storage, loads
 * each index from its cached stream on a pool thread, and rebuilds everything from offline models
 * if any load fails. Each Changed event marks the index for a debounced flush that writes
 * snapshots of the marked indexes back to storage.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Reflection;

using Hyena;
using Hyena.Data;
using Hyena.Json.Bson;

using Syroza.Selbevio.Data;
using Syroza.Data;

namespace Syroza.Selbevio.Local.Bson {
	public class MetadataIndexes {
		const string TAG = "MetadataIndexes";

		/// <summary>
		/// Guards only the debounce handle. The index list itself is locked on the `indexes`
		/// object.
		/// </summary>
		readonly object index_flush_monitor = new object ();
		List<MetadataIndex> indexes_to_flush = new List<MetadataIndex> ();

		IObjectModels object_models;
		FileStorage file_store;
		/// <summary>
		/// Volatile because it is set on the pool thread that loads indexes and read from other
		/// threads through Loaded.
		/// </summary>
		volatile bool loaded;

		List<MetadataIndex> indexes;

		// Indexing services
		public MetadataIndexes (IObjectModels objectModels)
		{
			object_models = objectModels;
			loaded = false;

			// Definition must come before registration, because RegisterIndexes finds the indexes
			// by reading the properties DefineIndexes sets.
			DefineIndexes ();
			RegisterIndexes ();
		}

		public MetadataIndex Artists {
			get; private set;
		}
		public MetadataIndex AlbumsToArtists {
			get; private set;
		}
		public MetadataIndex SyncedTracks {
			get; private set;
		}
		public MetadataIndex SyncedAlbums {
			get; private set;
		}
		public MetadataIndex SyncedArtists {
			get; private set;
		}
		public MetadataIndex SyncedPlaylists {
			get; private set;
		}
		public MetadataIndex ArtistsToCollectionArtists {
			get; private set;
		}
		public MetadataIndex AlbumsToCollectionAlbums {
			get; private set;
		}
		public bool Loaded {
			get { return loaded; }
		}

		protected virtual void DefineIndexes ()
		{
			AlbumsToArtists = new MetadataIndex<Album> (
				"AlbumsToArtists",
				album => IndexEntry.MapToOne (album, album.ArtistKey)
			);

			Artists = new ArtistToAlbumsIndex (
				"Artists",
				new MetadataIndex [] { AlbumsToArtists },
				(source) => {
					// Rebuilds the whole artist entry from AlbumsToArtists, listing every album
					// whose single target is this artist. This is correct only because the
					// dependency sort updates AlbumsToArtists with the same album first.
					if (source is Album) {
						var artist_key = (source as Album).ArtistKey;
						// FirstOrDefault is safe on stored entries because Update never keeps an
						// entry with an empty mapped list.
						return IndexEntry.MapToMany (artist_key, AlbumsToArtists
							.Where (album => album.MappedEntries.FirstOrDefault (a => true).Key == artist_key)
							.Select (album => new IndexEntry { Key = album.Key, SortName = album.SortName }));
					}
					return IndexEntry.Empty;
				}
			);

			// Keyed by the root object's key, so a lookup by root key finds the collection
			// artist's own key.
			ArtistsToCollectionArtists = new MetadataIndex<Artist> (
				"ArtistsToCollectionArtists",
				artist => (artist is ArtistFromCollection) ? IndexEntry.MapToOne (artist.RootObjectKey, artist.ObjectKey) : IndexEntry.Empty
			);

			AlbumsToCollectionAlbums = new MetadataIndex<Album> (
				"AlbumsToCollectionAlbums",
				album => (album is AlbumFromCollection) ? IndexEntry.MapToOne (album.RootObjectKey, album.ObjectKey) : IndexEntry.Empty
			);

			// Offline

			SyncedTracks = new MetadataIndex<Track> (
				"SyncedTracks",
				track => track.IsOfflinePlayable ? IndexEntry.MapToSelf (track) : IndexEntry.Empty
			);

			// Maps an album to the tracks that offline audio can stream. When there are none, the
			// list is empty and Update removes the album.
			SyncedAlbums = new MetadataIndex<Album> (
				"SyncedAlbums",
				album => IndexEntry.MapToMany (album, album.TrackKeys
					.Where (track_key => Session.OfflineAudio.CanStreamTrack (track_key)))
			);

			// A null TrackKeys is treated as no mapping, so the playlist is removed from this
			// index.
			SyncedPlaylists = new MetadataIndex<Playlist> (
				"SyncedPlaylists",
				playlist => playlist.TrackKeys == null
					? IndexEntry.Empty
					: IndexEntry.MapToMany (playlist, playlist.TrackKeys
						.Where (track_key => Session.OfflineAudio.CanStreamTrack (track_key)))
			);

			SyncedArtists = new ArtistToAlbumsIndex (
				"SyncedArtists",
				new MetadataIndex [] { SyncedAlbums, AlbumsToArtists },
				(source) => {
					// Same as Artists, but an album counts only if SyncedAlbums holds it.
					// SyncedAlbums is listed as a dependency so that it is updated first.
					if (source is Album) {
						var artist_key = (source as Album).ArtistKey;
						return IndexEntry.MapToMany (artist_key, AlbumsToArtists
							.Where (album => album.MappedEntries.FirstOrDefault (a => true).Key == artist_key && SyncedAlbums.ContainsKey (album.Key))
							.Select (album => new IndexEntry { Key = album.Key, SortName = album.SortName }));
					}
					return IndexEntry.Empty;
				}
			);
		}

		void RegisterIndexes ()
		{
			// Properties whose value is still null are skipped, so a subclass that leaves an index
			// undefined in DefineIndexes is simply not registered.
			indexes = new List<MetadataIndex> (
				DependencySorter.Sort (
				GetType ().GetProperties (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.GetProperty)
					.Where (prop => (prop.PropertyType == typeof (MetadataIndex) || prop.PropertyType.IsSubclassOf (typeof (MetadataIndex)))
						&& ((MetadataIndex)prop.GetValue (this, null)) != null)
					.Select (prop => ((MetadataIndex) prop.GetValue (this, null)).DependencyNode)));

			foreach (var index in indexes) {
				index.Changed += OnIndexChanged;
			}
		}

		public void RemoveAll (ObjectKey key)
		{
			// Locking the list serialises updates with loading and snapshots. Changed handlers
			// re-enter the same lock on this thread, which Monitor allows.
			lock (indexes) {
				indexes.ForEach (index => index.RemoveKey (key));
			}
		}

		public void UpdateAll (ObjectModel model)
		{
			lock (indexes) {
				indexes.ForEach (index => index.Update (model));
			}
		}

		/// <summary>
		/// file_store is assigned only in LoadFromOffline, so both cache-removal methods need
		/// LoadFromOffline to have run first.
		/// </summary>
		public void RemoveIndexCache (MetadataIndex index)
		{
			file_store.Remove (index.Name);
			index.Clear ();
		}

		public void RemoveAllIndexCaches ()
		{
			file_store.Clear ();
			indexes.ForEach (index => index.Clear ());
		}

		public void LoadFromOffline (Action loadedCallback)
		{
			file_store = FileStorage.GetStorage ("indexes");
			EventHandler file_store_state_changed = null;
			// Loads at most once per availability event. The handler detaches itself before
			// spawning the pool thread, so later state changes do not trigger another load.
			file_store_state_changed = (o, e) => {
				lock (file_store) {
					if (!file_store.IsAvailable) {
						return;
					}
					file_store.StateChanged -= file_store_state_changed;
					file_store_state_changed = null;
					Hyena.ThreadAssist.SpawnThreadPool (() => {
						LoadIndexes ();
						ThreadAssist.ProxyToMain (loadedCallback);
					});
				}
			};

			file_store.StateChanged += file_store_state_changed;
			// Covers storage that was already available before the handler was attached, since no
			// StateChanged event would then arrive.
			if (file_store.IsAvailable) {
				file_store_state_changed (file_store, EventArgs.Empty);
			}
		}

		void LoadIndexes ()
		{
			lock (indexes) {
				bool should_load_indexes = true;
				bool indexes_loaded = true;
				if (should_load_indexes) {
					using (Log.InfoTimer (TAG, "Loading indexes from cache")) {
						// Indexes are read in dependency order, and the first failure stops the
						// loop because the rebuild replaces every index anyway.
						foreach (var index in indexes) {
							if (!LoadIndexFromCache (index)) {
								indexes_loaded = false;
								break;
							}
						}
					}
				}

				if (!indexes_loaded) {
					using (Log.InfoTimer (TAG, "Rebuilding all indexes from disk")) {
						RebuildAllIndexesFromDisk (object_models);
					}
				}

				// Set while still holding the lock, so Loaded turns true only after the cache load
				// or rebuild has finished.
				loaded = true;
			}
		}

		internal void DebugDump ()
		{
		}

		private void RebuildAllIndexesFromDisk (IObjectModels objectModels)
		{
			// Clear all indexes
			indexes.ForEach (index => index.Clear ());

			// Rebuild each index after loading offline ObjectModels
			foreach (var key in objectModels.GetOfflineKeys ()) {
				// Replays every stored model through UpdateAll. A key whose model cannot be loaded
				// is purged from all indexes and from offline storage.
				objectModels.GetFromOffline (key, o => {
					if (o != null) {
						UpdateAll (o);
					} else {
						Log.Warning (TAG, "Failed to load stored key {0}. Removing.", key);
						RemoveAll (key);
						objectModels.RemoveOffline (key);
					}
				});
			}
			Log.Info (TAG, "Done building indexes");
		}

		/// <summary>
		/// Reads the same field names SnapshotIndexEntry writes and recurses for "mapped-to". An
		/// entry whose key stays ObjectKey.Empty, such as one with no "key" field, comes back as
		/// IndexEntry.Empty.
		/// </summary>
		IndexEntry ReadIndexEntry (BsonElement element)
		{
			var index_entry = new IndexEntry ();
			foreach (BsonElement indexElement in (IEnumerable<BsonElement>)element.Value) {
				switch (indexElement.Name) {
				case "key":
					index_entry.Key = (ObjectKey) indexElement.Value;
					break;
				case "sort-name":
					index_entry.SortName = (string) indexElement.Value;
					break;
				case "mapped-to":
					index_entry.MappedEntries = new LinkedList<IndexEntry> (((IEnumerable<BsonElement>)indexElement.Value)
						.Select (mapped_element => ReadIndexEntry (mapped_element)));
					break;
				}
			}
			return (index_entry.Key != ObjectKey.Empty) ? index_entry : IndexEntry.Empty;
		}

		void ReadIndex (BinaryReader reader, MetadataIndex index)
		{
			int count = -1;
			var fields = new SelbevioBsonSerializer ().Deserialize (reader);
			foreach (BsonElement element in fields) {
				switch (element.Name) {
				case "count":
					count = (int) element.Value;
					break;
				case "data":
					// Order matters: the count is checked against the dictionary size after the
					// data is read. For example, count 3 with one keyless or duplicate entry
					// leaves 2 keys and throws.
					if (count < 0) {
						throw new Exception("count element in BSON stream was not before data element");
					}
					foreach (BsonElement indexElement in (IEnumerable<BsonElement>)element.Value) {
						var index_entry = ReadIndexEntry (indexElement);
						if (!index_entry.Equals (IndexEntry.Empty)) {
							index.RawIndex [index_entry.Key] = index_entry;
						}
					}
					if (index.RawIndex.Count != count) {
						throw new Exception("Number of items read into index does not match expected count");
					}
					break;
				}
			}
		}

		bool LoadIndexFromCache (MetadataIndex index)
		{
			if (!file_store.Has (index.Name)) {
				return false;
			}

			bool success = true;
			// Turns the callback-style stream API into a blocking call. The event is set on both
			// the success and failure paths, so WaitOne returns either way.
			using (var wait = new ManualResetEvent (false)) {
				try {
					file_store.GetReadOnlyStream (index.Name, (key, stream) => {
						try {
							using (var reader = new BinaryReader (stream)) {
								ReadIndex (reader, index);
							}
						} catch (Exception e) {
							// Any read error, including a count mismatch, makes this return false,
							// which makes LoadIndexes rebuild every index.
							success = false;
							Log.Error (TAG, e, "Exception when deserializing index '{0}'", index.Name);
						}
						wait.Set ();
					});
				} catch (Exception e) {
					success = false;
					Log.Error (TAG, e, "Unable to get stream for index '{0}'", index.Name);
					wait.Set ();
				}
				((EventWaitHandle) wait).WaitOne ();
			}
			return success;
		}

		private void OnIndexChanged (object o, EventArgs args)
		{
			var index = (MetadataIndex) o;
			lock (indexes) {
				// Each changed index is queued once, and every change restarts the flush debounce.
				if (!indexes_to_flush.Contains (index)) {
					indexes_to_flush.Add (index);
				}
				QueueFlushIndexes ();
			}
		}

		void QueueFlushIndexes ()
		{
			lock (index_flush_monitor) {
				// The returned handle is kept so the next change passes it back to
				// Future.Debounce. The flush itself runs on the thread pool 15 seconds out.
				debounced_flush = Future.Debounce (debounced_flush,
					TimeSpan.FromSeconds (15),
					FlushIndexes,
					action => { ThreadAssist.SpawnThreadPool (action); });
			}
		}

		ICancelable debounced_flush;

		/// <summary>
		/// Produces plain dictionaries for the serializer. "mapped-to" is omitted when the list is
		/// null or empty, and the sort name is written even when null.
		/// </summary>
		Dictionary<string, object> SnapshotIndexEntry (IndexEntry entry)
		{
			var dict = new Dictionary<string, object> {
				{ "key", entry.Key },
				{ "sort-name", entry.SortName }
			};
			if (entry.MappedEntries != null && entry.MappedEntries.Count > 0) {
				dict.Add ("mapped-to", new List<Dictionary<string, object>> (
					entry.MappedEntries.Select (mapped_entry => SnapshotIndexEntry (mapped_entry))));
			}
			return dict;
		}

		Dictionary<string, List<Dictionary<string, object>>> SnapshotIndexes ()
		{
			// Copies the entries under the lock, so serialisation and file writes in FlushIndexes
			// run without blocking updates.
			lock (indexes) {
				var result = new Dictionary<string, List<Dictionary<string, object>>> ();
				foreach (var index in indexes_to_flush) {
					result.Add (index.Name, new List<Dictionary<string, object>> (
						index.RawIndex.Select (entry => SnapshotIndexEntry (entry.Value))));
				}

				return result;
			}
		}

		void FlushIndexes ()
		{
			foreach (var index in SnapshotIndexes ()) {
				try {
					file_store.GetReadWriteStream (index.Key, (n, stream) => {
						using (var writer = new BinaryWriter (stream)) {
							// "count" is written before "data", which is the order ReadIndex
							// requires. The "name" field is not used on reading.
							new SelbevioBsonSerializer ().Serialize (new object[,] {
								{ "name", index.Key },
								{ "count", index.Value.Count },
								{ "data", index.Value }
							}, writer);
						}
					});
				} catch (Exception e) {
					// Errors are caught for each index, so one failed write does not stop the
					// remaining indexes from being flushed.
					Log.Error (TAG, e, "FlushIndexes() failed to flush index {0}", index.Key);
				}
			}
		}
	}
}
