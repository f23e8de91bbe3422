/*
 * Keeps a user's favorite keys and offline-synced keys in memory, each set tagged with the server
 * version it came from. On start it loads them from a local key database or asks the web service
 * for them. Server replies are parsed off the main thread and swapped in on the main thread only
 * when their version is newer. The changes are then written back to the database as a diff,
 * CollectionChanged is raised and the collection flags on live Source models are invalidated. Plus
 * subscribers use the "limitedDownloads" and "favorites" sets, while other users use favorites and
 * synced keys. The class also builds favorites and downloads lists, reading offline queries when
 * the service can't be reached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Util;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// Enumerating the collection, or taking Count, covers only favorite keys; synced keys and
	/// pending changes are not included.
	/// </summary>
	public class Collection : IEnumerable<ObjectKey>
	{
		/// <summary>
		/// Holds a Source, a bare key, or both. GetSourceOrKeys fills only Source. Album tracks
		/// from GetSourceListForSource carry only ObjectKey, so the pending helpers skip them.
		/// </summary>
		private struct SourceOrKey
		{
			public Source Source;
			public ObjectKey ObjectKey;
		}

        /// <summary>
        /// Settings entry where SetSyncTracksInSettingsForPlus stores the comma-joined synced keys
        /// for Plus subscribers.
        /// </summary>
        public const string LIMITED_DOWNLOAD_SETTINGS_KEY = "LimitedDownloads";
        
		private const string TAG = "Collection";
		/// <summary>
		/// May be null. The constructor and the cache writers check for that, but several other
		/// members call it without a check.
		/// </summary>
		private ICollectionKeyDatabase key_database;
		
		/// <summary>
		/// Both versions start at -1, meaning not yet known. They are volatile because the cache
		/// loader writes them off the main thread while the Set* methods write them on the main
		/// thread.
		/// </summary>
		private volatile int current_favorite_version;
		private volatile int current_sync_version;
		/// <summary>
		/// Number of key requests still in flight. It is changed only through Interlocked; each
		/// request adds one and its callback removes one.
		/// </summary>
		private long active_get_keys_in_favorites_and_synced_calls;

		/// <summary>
		/// Maps each favorite key to the time it was added. Keys parsed from a server reply all get
		/// the same parse time.
		/// </summary>
		private Dictionary<ObjectKey,DateTime> favorite_keys;
		private Dictionary<ObjectKey,DateTime> sync_keys;
		/// <summary>
		/// Keys with an add or remove request still in flight, mapped to true for an addition. A
		/// key stays here until its Source raises an IsInCollection property change or the request
		/// fails.
		/// </summary>
		private Dictionary<ObjectKey,bool> pending_keys;

        // Protected ctor for Moq
        [Obsolete("Moq",true)]
        protected Collection ()
        {
        }

		/// <summary>
		/// The versions and dictionaries must be set before the branch below, because both paths
		/// may read them at once. The state handler is subscribed first, so a database that becomes
		/// available later still triggers a cache load.
		/// </summary>
		public Collection (ICollectionKeyDatabase keyDatabase, User user)
		{
            User = user;

            current_sync_version = -1;
            current_favorite_version = -1;
            
            sync_keys = new Dictionary<ObjectKey,DateTime>();
            favorite_keys = new Dictionary<ObjectKey,DateTime>();
            pending_keys = new Dictionary<ObjectKey,bool>();

            key_database = keyDatabase;
            if (key_database != null) {
                key_database.StateChanged += OnCacheStateChanged;
            }

            // Only the current user's collection is cached, so other users, or a database that is
            // missing or not ready, go straight to the server.
            if (IsCurrentUser && key_database != null && key_database.IsAvailable) {
                OnCacheStateChanged (keyDatabase, EventArgs.Empty);
            } else {
                RefreshIfNeeded ();
            }

            // Subscribes to whichever user is current at construction time, not to this.User, so
            // later library-version changes of that user force a refresh.
            Session.CurrentUser.PropertyChanged += OnCurrentUserPropertyChanged;
            TryRemoveLegacyCollectionFiles ();
		}

        public User User { get; set; }

        public event EventHandler<CollectionEventArgs> CollectionChanged;

        public int CurrentFavoriteVersion { get { return current_favorite_version; } }
        public int CurrentSyncVersion { get { return current_sync_version; } }
        /// <summary>
        /// Requests send the lower of the two versions, so both sets are re-sent if either is
        /// stale. For example, favorites 4 and sync -1 sends -1.
        /// </summary>
        public int CurrentKnownVersion { get { return Math.Min (CurrentFavoriteVersion, CurrentSyncVersion); } }
		public bool IsReady { get { return CurrentFavoriteVersion != -1 && CurrentSyncVersion != -1; } }

		public bool IsRefreshing {
			get {
				// Interlocked.Read gives an atomic 64-bit read of the counter on any platform.
				long val = System.Threading.Interlocked.Read (ref active_get_keys_in_favorites_and_synced_calls);
				return val > 0;
			}
		}

        public bool IsCurrentUser { get { return Session.CurrentUser == User; } }
        public bool IsOfflineAvailable { get { return IsCurrentUser && Session.ObjectModels.Offline.Queries.AreSupported; } }

        private void OnCurrentUserPropertyChanged (object obj, PropertyChangedEventArgs args)
        {
            // A LibraryVersion change means the server collection moved, so the refresh also drops
            // cached artist responses.
            if (args != null && args.PropertyName == "LibraryVersion") {
                RefreshIfNeeded (true);
            }
        }

        private void TryRemoveLegacyCollectionFiles ()
        {
            // Failures are only logged, so a storage error here never stops construction.
            try {
                var storage = FileStorage.ExternalStorageProvider;
                string legacy_collection_dir = FileStorage.GetStorage ("collection").GetPath (string.Empty);
                if (storage.DirectoryExists (legacy_collection_dir)) {
                    storage.DeleteDirectory (legacy_collection_dir);
                }
            } catch (Exception e) {
                Log.Error (TAG, e, "Exception trying to remove old collection files");
            }
        }

        void OnCacheStateChanged (object sender, EventArgs e)
        {
            if (IsCurrentUser && (key_database.IsAvailable && CurrentFavoriteVersion == -1 || CurrentSyncVersion == -1)) {
                LoadCachedCollectionData ();
            }
        }

        /// <summary>
        /// Each pending Source is handled once: the first IsInCollection change clears its pending
        /// entry and detaches this handler.
        /// </summary>
        void OnPendingSourcePropertyChanged (object sender, PropertyChangedEventArgs e)
        {
            var source = sender as Source;
            if (e.PropertyName == "IsInCollection" && source != null) {
                pending_keys.Remove (source.ObjectKey);
                source.PropertyChanged -= OnPendingSourcePropertyChanged;
            }
        }

		/// <summary>
		/// Requires the current user, and the Conditions.Check guards that. When the database is
		/// not available, it falls back to a server refresh.
		/// </summary>
		private void LoadCachedCollectionData ()
		{
            Conditions.Check (IsCurrentUser, "Cached collection is only available for the current user!");

            if (key_database.IsAvailable) {
                ThreadAssist.InvokeOffMainThread (delegate {
                        Log.Info (TAG, "Loading cached collection");

                        IEnumerable<CollectionEntry> synced_entries = null;
                        IEnumerable<CollectionEntry> favorite_entries = null;

                        try {
                            synced_entries = key_database.SelectAllSynced ();
                            favorite_entries = key_database.SelectAllFavorites ();

                            // The first row's Version is taken as the version of the whole set,
                            // because the cache writers stamp every row with one version. An empty
                            // or null result gives -1.
                            var sync_version = (synced_entries == null || !synced_entries.Any ()) ? -1 : synced_entries.FirstOrDefault ().Version;
                            var favorite_version = (favorite_entries == null || !favorite_entries.Any ()) ? -1 : favorite_entries.FirstOrDefault ().Version;

                            // The cached set replaces the in-memory one only if it is not older.
                            // This keeps a newer server result from being overwritten by a slower
                            // database read.
                            if (sync_version >= current_sync_version) {
                                current_sync_version = sync_version;
                                if (synced_entries == null) {
                                    sync_keys = null;
                                } else {
                                    sync_keys = new Dictionary<ObjectKey,DateTime> (synced_entries.Count ());
                                    foreach (var entry in synced_entries) {
                                        sync_keys.Add (entry.ObjectKey, entry.DateTimeAdded);
                                    }
                                    // Mirrors the freshly loaded synced keys into settings and the
                                    // limited-downloads model for Plus users.
                                    SetSyncTracksInSettingsForPlus ();
                                }
                            }

                            if (favorite_version >= current_favorite_version) {
                                current_favorite_version = favorite_version;
                                if (favorite_entries == null) {
                                    favorite_keys = null;
                                } else {
                                    favorite_keys = new Dictionary<ObjectKey,DateTime> (favorite_entries.Count ());
                                    foreach (var entry in favorite_entries) {
                                        favorite_keys.Add (entry.ObjectKey, entry.DateTimeAdded);
                                    }
                                }
                            }
                        } catch (Exception e) {
                            Log.Error (TAG, e, "Exception loading cached collection");
                        }

                        // Handed over with shouldCache false, because this data just came from the
                        // cache. The refresh afterwards asks the server for anything newer than
                        // the cached version.
                        HandleFavoriteAndSyncedKeys (favorite_keys, sync_keys, false, CurrentKnownVersion, null);
                        RefreshIfNeeded ();
                });
            } else {
                RefreshIfNeeded ();
            }
		}

        /// <summary>
        /// Returns false without touching the request counter when offline or signed out. Otherwise
        /// it counts one request that GetKeysCallback will release, and returns true before any
        /// reply arrives.
        /// </summary>
        public bool RefreshIfNeeded (bool ensureCurrent = false)
        {
            if (!Session.IsAuthenticated || !Session.IsSelbevioServiceAccessible) {
                Log.Info (TAG, "Can't refresh. Currently offline.");
                return false;
            }

            if (Session.CurrentUser == null) {
                return false;
            }

            System.Threading.Interlocked.Increment (ref active_get_keys_in_favorites_and_synced_calls);

            if (ensureCurrent) {
                // With ensureCurrent, cached getArtistsInCollection replies are dropped so artist
                // lists reflect the change.
                SelbevioServices.WebService.RemoveCacheItems ("getArtistsInCollection");
            }

            // Plus subscribers read two named sets; the replies are told apart in
            // HandleFavoriteAndSyncedKeys by the same subscriber check.
            if (Session.CurrentUser.IsPlusSubscriber) {
                SelbevioServices.WebService.GetKeysInSets (GetKeysCallback, new List<string> { "limitedDownloads", "favorites" }, CurrentKnownVersion);
            } else {
                SelbevioServices.WebService.GetKeysInFavoritesAndSynced (GetKeysCallback, CurrentKnownVersion);
            }
            return true;
        }

        /// <summary>
        /// Only the reply to the newest request is applied. For example, with two refreshes in
        /// flight the counter is 2: the first reply sees 2, drops itself and brings the counter to
        /// 1, and the second reply sees 1 and is parsed.
        /// </summary>
        private void GetKeysCallback (SelbevioResult<JsonObject> response)
        {
            if (response != null && response.Result != null) {
                long active_calls = System.Threading.Interlocked.Read (ref active_get_keys_in_favorites_and_synced_calls);
                if (active_calls > 1) {
                    System.Threading.Interlocked.Decrement (ref active_get_keys_in_favorites_and_synced_calls);
                    return;
                }

                // Parsing runs off the main thread. The counter is released only after parsing, so
                // IsRefreshing stays true until then.
                ThreadAssist.InvokeOffMainThread (delegate {
                    HandleFavoriteAndSyncedKeys (response.Result, IsCurrentUser);
                    System.Threading.Interlocked.Decrement (ref active_get_keys_in_favorites_and_synced_calls);
                });
            } else {
                Log.Warning (TAG, "Failed to call getKeysInFavoritesAndSynced");
                System.Threading.Interlocked.Decrement (ref active_get_keys_in_favorites_and_synced_calls);
            }
        }

        /// <summary>
        /// Converts a reply into two key maps. Non-Plus replies carry top-level "favoritesKeys" and
        /// "syncedKeys" arrays, while Plus replies carry "favorites" and "limitedDownloads"
        /// objects, each with a "keys" array.
        /// </summary>
        private void HandleFavoriteAndSyncedKeys (JsonObject data, bool shouldCache, Action callback = null)
        {
            ThreadAssist.AssertNotInMainThread ();

            if (Session.CurrentUser == null) {
                return;
            }

            int version = -1;
            data.TryGetValue<int> ("version", out version);

            var favorites_array = new JsonArray ();
            bool has_favorites = data.TryGetValue<JsonArray> ("favoritesKeys", out favorites_array);
            if (Session.CurrentUser.IsPlusSubscriber) {
                var favorites_set = new JsonObject ();
                data.TryGetValue<JsonObject> ("favorites", out favorites_set);
                if (favorites_set == null) {
                    // The reissued request goes through GetKeysCallback as well, so it takes its
                    // own count on the active-call counter.
                    System.Threading.Interlocked.Increment (ref active_get_keys_in_favorites_and_synced_calls);
                    SelbevioServices.WebService.GetKeysInSets (GetKeysCallback, new List<string> { "limitedDownloads", "favorites" }, CurrentKnownVersion);
                    return;
                }
                has_favorites = favorites_set.TryGetValue<JsonArray> ("keys", out favorites_array);
            }

            var synced_array = new JsonArray ();
            bool has_synced = data.TryGetValue<JsonArray> ("syncedKeys", out synced_array);
            if (Session.CurrentUser.IsPlusSubscriber) {
                var limited_downloads_set = new JsonObject ();
                data.TryGetValue<JsonObject> ("limitedDownloads", out limited_downloads_set);
                if (limited_downloads_set == null) {
                    System.Threading.Interlocked.Increment (ref active_get_keys_in_favorites_and_synced_calls);
                    SelbevioServices.WebService.GetKeysInSets (GetKeysCallback, new List<string> { "limitedDownloads", "favorites" }, CurrentKnownVersion);
                    return;
                }
                has_synced = limited_downloads_set.TryGetValue<JsonArray> ("keys", out synced_array);
            }

            // If either array is missing, nothing changes and only the callback runs, so a partial
            // reply never clears one set.
            if (!has_favorites || !has_synced) {
                if (callback != null) {
                    callback ();
                }
                return;
            }

            var favorites = new Dictionary<ObjectKey,DateTime> (favorites_array.Count);
            var synced = new Dictionary<ObjectKey,DateTime> (synced_array.Count);
            DateTime now = DateTime.UtcNow;

            // Casting each element to string expects a JSON array of key strings. Repeated keys
            // collapse into one entry through the indexer.
            foreach (object key in favorites_array) {
                favorites[new ObjectKey ((string)key)] = now;
            }

            foreach (object key in synced_array) {
                synced[new ObjectKey ((string)key)] = now;
            }

            HandleFavoriteAndSyncedKeys (favorites, synced, shouldCache, version, callback);
        }

        /// <summary>
        /// The reply is dropped only if it is no newer than both current versions. For example,
        /// favorites 5, sync 7 and reply 6 goes ahead: favorites move to 6, and SetNewSyncedKeys
        /// rejects 6 and logs a warning.
        /// </summary>
        private void HandleFavoriteAndSyncedKeys (Dictionary<ObjectKey,DateTime> favorites, Dictionary<ObjectKey,DateTime> synced, bool shouldCache, int newVersion, Action callback = null)
        {
            ThreadAssist.AssertNotInMainThread ();

            if (newVersion <= CurrentSyncVersion && newVersion <= CurrentFavoriteVersion) {
                Log.Info (TAG, "Synced & Favorite cache is up to date");
                if (callback != null) {
                    callback ();
                }
                return;
            }

            // These flags join the two completion delegates, so the caller's callback runs only
            // after both have reported.
            bool favesDone = false;
            bool syncDone = false;

            // The swap runs on the main thread because the setters assert it and CollectionChanged
            // handlers expect it.
            ThreadAssist.ProxyToMain (delegate {
                SetNewFavoriteKeys (newVersion, favorites, shouldCache, delegate {
                    favesDone = true;
                    if (syncDone && callback != null) {
                        callback ();
                    }
                });
                SetNewSyncedKeys (newVersion, synced, shouldCache, delegate {
                    syncDone = true;
                    if (favesDone && callback != null) {
                        callback ();
                    }
                });
            });
        }

        /// <summary>
        /// Writes favorites to the database. With prevPairs it writes only the difference; without
        /// it, it rewrites every row at the current version.
        /// </summary>
        private void CacheFavorites (Dictionary<ObjectKey,DateTime> currentPairs, Dictionary<ObjectKey,DateTime> prevPairs = null)
        {
            ThreadAssist.AssertNotInMainThread ();

            if (!IsCurrentUser) {
                Log.Warning (TAG, "We only cache data for current user.");
                return;
            }

            if (key_database == null || !key_database.IsAvailable) {
                return;
            }

            // The version is captured once so that every row and the version update use the same
            // number, even if the field changes during the write.
            int versionCopy = CurrentFavoriteVersion;

            if (prevPairs != null) {
                // Pairs are compared by key and date together. So "added" holds new keys plus keys
                // whose date changed, and "removed" holds dropped keys plus the old pairs of those
                // changed keys.
                IEnumerable<CollectionEntry> added = currentPairs.Except (prevPairs)
                    .Select (kvp => new CollectionEntry { ObjectKey = kvp.Key, DateTimeAdded = kvp.Value, Version = versionCopy })
                    .Concat (currentPairs.Where (kvp => prevPairs.ContainsKey (kvp.Key) && prevPairs[kvp.Key] != kvp.Value)
                        .Select (kvp => new CollectionEntry { ObjectKey = kvp.Key, DateTimeAdded = kvp.Value, Version = versionCopy }));
                IEnumerable<ObjectKey> removed = prevPairs.Except (currentPairs).Select (kvp => kvp.Key);

                try {
                    // The delete runs before the insert. A key whose date changed is first removed
                    // through its old pair and then inserted again, so it ends up present with the
                    // new date.
                    if (removed.Any ()) {
                        key_database.DeleteFavorites (removed);
                    }
                    if (added.Any ()) {
                        key_database.InsertOrReplaceFavorite (added);
                    }
                    // Rows left unchanged are re-stamped too, so the first-row version read by
                    // LoadCachedCollectionData matches the whole set.
                    key_database.UpdateAllFavoritesToVersion (versionCopy);
                } catch (Exception e) {
                    Log.Error (TAG, e, "Exception trying to update collection cache.");
                }
                return;
            }

            try {
                // Full rewrite: every key is upserted at the new version, and then rows from any
                // older version are deleted.
                IEnumerable<CollectionEntry> entries = currentPairs.Select (pair => new CollectionEntry { Version = versionCopy, DateTimeAdded = pair.Value, ObjectKey = pair.Key });
                key_database.InsertOrReplaceFavorite (entries);
                key_database.DeleteAllWithVersionLessThan (versionCopy);
            } catch (Exception e) {
                Log.Error (TAG, e, "Exception trying to store collection cache");
            }
        }

        /// <summary>
        /// Same diff idea as CacheFavorites, but compares keys only and stamps new rows with the
        /// current time instead of the supplied dates.
        /// </summary>
        private void CacheSynced (Dictionary<ObjectKey,DateTime> currentPairs, Dictionary<ObjectKey,DateTime> prevPairs = null)
        {
            ThreadAssist.AssertNotInMainThread ();

            if (!IsCurrentUser) {
                Log.Warning (TAG, "We only cache data for current user.");
                return;
            }

            if (key_database == null || !key_database.IsAvailable) {
                return;
            }

            // Captured once, for the same reason as in CacheFavorites.
            int versionCopy = CurrentSyncVersion;

            if (prevPairs != null) {
                var current_keys = currentPairs.Keys;
                var prev_keys = prevPairs.Keys;
                IEnumerable<CollectionEntry> added = current_keys.Except (prev_keys)
                    .Select (value => new CollectionEntry { ObjectKey = value, DateTimeAdded = DateTime.UtcNow, Version = versionCopy });
                IEnumerable<ObjectKey> removed = prev_keys.Except (current_keys);

                try {
                    if (removed.Any ()) {
                        key_database.DeleteSynced (removed);
                        // For Plus users a removal with no additions raises CollectionChanged
                        // here. When additions exist, the offline store path raises it after its
                        // metadata arrives.
                        if (!added.Any () && Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                            OnCollectionChanged (null, null, false);
                        }
                    }
                    if (added.Any ()) {
                        if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                            // Plus additions go through the full offline store, which downloads
                            // the models, writes the rows and then fetches sort metadata. Others
                            // only get database rows.
                            StoreCollectionEntriesOffline (added, success => { }, false);
                        } else {
                            key_database.InsertOrReplaceSynced (added);
                        }
                    }
                    // Stamps all synced rows with the version, so LoadCachedCollectionData reads a
                    // consistent version from the first row.
                    key_database.UpdateAllSyncedToVersion (versionCopy);
                } catch (Exception e) {
                    Log.Error (TAG, e, "Exception trying to update sync cache database.");
                }
                return;
            }

            // Without a previous map, only older-version rows are deleted and no new synced rows
            // are written.
            try {
                key_database.DeleteAllWithVersionLessThan (versionCopy);
            } catch (Exception e) {
                Log.Error (TAG, e, "Exception trying to store collection cache");
            }
        }

        /// <summary>
        /// Main-thread only. Versions that are equal or lower are logged and ignored, and the
        /// callback is then never invoked.
        /// </summary>
        private void SetNewFavoriteKeys (int version, Dictionary<ObjectKey,DateTime> keys, bool shouldCache, Action callback = null)
        {
            ThreadAssist.AssertInMainThread ();

            if (version > CurrentFavoriteVersion) {
                Log.Info (TAG, "Now version {0}", version);
                // The old map is kept so the cache write can compute the difference from the newly
                // applied set.
                Dictionary<ObjectKey,DateTime> oldKeys = favorite_keys;
                favorite_keys = keys;
                current_favorite_version = version;
                // The event fires before the cache write, so listeners see the new keys at once
                // even though the database may still be updating.
                OnCollectionChanged (null, null, true);

                // The cache write and the callback go through InvokeOffMainThreadIf with
                // shouldCache, because CacheFavorites asserts it is off the main thread.
                ThreadAssist.InvokeOffMainThreadIf (shouldCache, delegate {
                    CacheFavorites (keys, oldKeys);
                    if (callback != null) {
                        callback ();
                    }
                });
            } else {
                Log.Warning (TAG, "SetNewFavoriteKeys called with version {0}. Current version is {1}", version, CurrentFavoriteVersion);
            }
        }

        private void SetNewSyncedKeys (int version, Dictionary<ObjectKey,DateTime> keys, bool shouldCache, Action callback = null)
        {
            ThreadAssist.AssertInMainThread ();

            if (version > CurrentSyncVersion) {
                Log.Info (TAG, "Now version {0}", version);

                // The previous set comes from the database rather than from sync_keys. The diff
                // therefore reflects what is actually stored; for example, keys added only in
                // memory by SetAvailableOffline count as new.
                IEnumerable<CollectionEntry> synced_entries = key_database != null ? key_database.SelectAllSynced () : Enumerable.Empty<CollectionEntry> ();
                var oldKeys = new Dictionary<ObjectKey,DateTime> ();
                bool has_duplicates = false;
                // Duplicate database rows would make Dictionary.Add throw, so only the first copy
                // of a key is kept and the duplicates are logged.
                foreach (var entry in synced_entries) {
                    if (oldKeys.ContainsKey (entry.ObjectKey)) {
                        has_duplicates = true;
                    } else {
                        oldKeys.Add (entry.ObjectKey, entry.DateTimeAdded);
                    }
                }

                if (has_duplicates) {
                    Log.Wtf (TAG, "CollectionKeyDatabase::SelectAllSynced had duplicate keys! {0}",
                        string.Join<ObjectKey> (", ", synced_entries.Select (entry => entry.ObjectKey)));
                }

                sync_keys = keys;
                current_sync_version = version;

                // At this step only users with HasUnlimited get the change event. Plus users get
                // theirs from CacheSynced or from the metadata step.
                if (Session.CurrentUser != null && Session.CurrentUser.HasUnlimited) {
                    OnCollectionChanged (null, null, false);
                }

                ThreadAssist.InvokeOffMainThreadIf (shouldCache, delegate {
                    CacheSynced (keys, oldKeys);
                    if (callback != null) {
                        callback ();
                    }
                });
            } else {
                Log.Warning (TAG, "SetNewSyncedKeys called with version {0}. Current version is {1}", version, CurrentSyncVersion);
            }

            // Runs even when the version was rejected, so the Plus settings mirror is refreshed on
            // every call.
            SetSyncTracksInSettingsForPlus ();
        }

        private void OnCollectionChanged (IEnumerable<ObjectKey> newOfflineKeys = null, IEnumerable<ObjectKey> removedOfflineKeys = null, bool favoritesChanged = false)
        {
            ThreadAssist.AssertInMainThread ();
            Log.Info (TAG, "OnCollectionChanged");

            // The event is raised through ProxyToMainIfNotNull, so having no subscribers is not an
            // error. Afterwards every live Source recomputes its collection flags.
            ThreadAssist.ProxyToMainIfNotNull (CollectionChanged, h => h (this, new CollectionEventArgs (newOfflineKeys, removedOfflineKeys, favoritesChanged)));

            InvalidateCollectionPropertyOnModels ();
        }

        private static void InvalidateCollectionPropertyOnModels ()
        {
            // Walks every model instance the factory holds; only Source instances have flags to
            // reset.
            List<ObjectModel> models = ModelFactory.GetAllInstances ();
            foreach (ObjectModel model in models) {
                if (model is Source) {
                    ((Source)model).InvalidateCollectionFlags ();
                }
            }
        }

        /// <summary>
        /// Deferred Select: each enumeration makes new wrapper structs, and only the Source field
        /// is filled.
        /// </summary>
        private IEnumerable<SourceOrKey> GetSourceOrKeys (IEnumerable<Source> sources)
        {
            return sources.Select (source => new SourceOrKey { Source = source });
        }

        /// <summary>
        /// Marks keys as pending so that IsInCollection and IsInFavorites report them at once. The
        /// PropertyChanged hook clears the mark once the Source reports its final state.
        /// </summary>
        private void AddPending (IEnumerable<SourceOrKey> sources, bool is_addition)
        {
            foreach (var item in sources) {
                Source source = item.Source;
                if (source == null) {
                    continue;
                }
                // The indexer overwrites any earlier pending entry, so a second request for the
                // same key replaces the direction.
                pending_keys[source.ObjectKey] = is_addition;
                source.InvalidateCollectionFlags ();
                source.PropertyChanged += OnPendingSourcePropertyChanged;
            }
        }

        /// <summary>
        /// Used when a request fails. It drops the pending marks and resets the flags, but leaves
        /// the PropertyChanged handler attached.
        /// </summary>
        private void RemovePending (IEnumerable<SourceOrKey> sources)
        {
            foreach (var item in sources) {
                Source source = item.Source;
                if (source == null) {
                    continue;
                }
                pending_keys.Remove (source.ObjectKey);
                source.InvalidateCollectionFlags ();
            }
        }

        /// <summary>
        /// A key counts if it is pending in either direction, favorited or synced.
        /// </summary>
        private bool IsInCollection (ObjectKey key)
        {
            bool is_addition;
            bool is_pending = pending_keys.TryGetValue (key, out is_addition);
            bool is_favorite = favorite_keys.ContainsKey (key);
            bool is_synced = sync_keys.ContainsKey (key);
            return is_pending || is_favorite || is_synced;
        }

        public bool IsInFavorites (ObjectKey key)
        {
            return favorite_keys.ContainsKey (key) || pending_keys.ContainsKey (key);
        }

        /// <summary>
        /// An album counts if it or any one of its tracks is favorited or pending. For example, an
        /// album with three tracks and one favorite track returns true.
        /// </summary>
        public bool IsInFavorites (Album album)
        {
            if (IsInFavorites (album.ObjectKey)) {
                return true;
            }

            if (album.TrackKeys != null) {
                return album.TrackKeys.Any (IsInFavorites);
            }

            return false;
        }

        /// <summary>
        /// Stricter than IsInFavorites: unless the album key itself is in the collection, every
        /// track must be a favorite. ItemTrackKeys is used before TrackKeys.
        /// </summary>
        public bool IsFullyInFavorites (Album album)
        {
            if (IsInCollection (album.ObjectKey)) {
                return true;
            }

            // The Length checks matter because All returns true on an empty array, which would
            // mark a trackless album as fully favorited.
            if (album.ItemTrackKeys != null && album.ItemTrackKeys.Length > 0) {
                return album.ItemTrackKeys.All (IsInFavorites);
            }

            if (album.TrackKeys != null && album.TrackKeys.Length > 0) {
                return album.TrackKeys.All (IsInFavorites);
            }

            return false;
        }

        public void AddToFavorites (Source source, Action<bool> callback)
        {
            AddToFavorites (new Source[] { source }, callback);
        }

        /// <summary>
        /// The keys are marked pending before the request. On success they stay pending and a
        /// forced refresh fetches the new server version; on failure the pending marks are undone.
        /// </summary>
        public void AddToFavorites (IEnumerable<Source> sources, Action<bool> callback)
        {
            var sourceOrKeys = GetSourceOrKeys (sources);
            var keys = sources.ToKeysEnumerable ();
            AddPending (sourceOrKeys, true);

            SelbevioServices.WebService.AddToFavorites (response => {
                if (response != null && response.Result) {
                    Log.Info (TAG, "Added {0} to favorites", Hyena.StringExtensions.Join (keys, ", "));
                    RefreshIfNeeded (true);
                    callback (true);
                } else {
                    Log.Warning (TAG, "Add to favorites failed");
                    RemovePending (sourceOrKeys);
                    callback (false);
                }
            }, keys);
        }

        public void RemoveFromFavorites (Source source, Action<bool> callback)
        {
            RemoveFromFavorites (new Source[] { source }, callback);
        }

        /// <summary>
        /// Mirrors AddToFavorites. The keys are marked pending with false for the duration of the
        /// request.
        /// </summary>
        public void RemoveFromFavorites (IEnumerable<Source> sources, Action<bool> callback)
        {
            var sourceOrKeys = GetSourceOrKeys (sources);
            var keys = sources.ToKeysEnumerable ();
            AddPending (sourceOrKeys, false);

            SelbevioServices.WebService.RemoveFromFavorites (response => {
                if (response != null && response.Result) {
                    Log.Info (TAG, "Removed {0} from favorites", Hyena.StringExtensions.Join (keys, ", "));
                    RefreshIfNeeded (true);
                    callback (true);
                } else {
                    Log.Warning (TAG, "Remove from favorites failed");
                    RemovePending (sourceOrKeys);
                    callback (false);
                }
            }, keys);
        }

        /// <summary>
        /// The in-memory removal is immediate, while the database delete runs later on the thread
        /// pool. The favorites version is left unchanged.
        /// </summary>
        public void RemoveFromCollectionKeyDatabase (ObjectKey key)
        {
            ThreadAssist.SpawnThreadPool (delegate {
                key_database.DeleteFavorites (new ObjectKey[] { key });
            });
            favorite_keys.Remove (key);
        }

        public int Count {
            get { return favorite_keys.Keys.Count; }
        }

        public IEnumerator<ObjectKey> GetEnumerator ()
        {
            return favorite_keys.Keys.GetEnumerator ();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator ()
        {
            return GetEnumerator ();
        }

        public bool IsSetOffline (Source source)
        {
            return IsSetOffline (source.ObjectKey);
        }

        /// <summary>
        /// Reads only the synced set. Pending favorite changes and favorites do not count.
        /// </summary>
        public bool IsSetOffline (ObjectKey key)
        {
            return sync_keys.ContainsKey (key);
        }

        /// <summary>
        /// Every entry gets the current sync version and one timestamp. clear is true, so the
        /// stored synced rows are replaced by exactly these keys.
        /// </summary>
        private void StoreObjectKeysOffline (IEnumerable<ObjectKey> keys, Action<bool> callback)
        {
            DateTime now = DateTime.UtcNow;
            IEnumerable<CollectionEntry> entries = keys.Select (k => new CollectionEntry { ObjectKey = k, DateTimeAdded = now, Version = CurrentSyncVersion });
            StoreCollectionEntriesOffline (entries, callback, true);
        }

        /// <summary>
        /// Asks the service for the limitedDownloads set contents with a timestamp and optional
        /// sortId for each key. It feeds them to offline audio and then announces every synced key
        /// as newly offline.
        /// </summary>
        private void StoreCollectionEntriesMetadata (IEnumerable<CollectionEntry> keys, Action<bool> callback)
        {
            IEnumerable<ObjectKey> objectKeys = keys.Select (k => k.ObjectKey);
            IOfflineAudio audio = Session.OfflineAudio;
            string extras = "-Album.*,-Playlist.*,-Track.*";

            SelbevioServices.WebService.GetSetContentsWithMetadata (response => {
                // A null reply returns here without calling the callback.
                if (response == null) {
                    return;
                }

                Log.Info (TAG, "GetSetContentsWithMetadata: Meta data returned");
                try {
                    var meta = new Dictionary<ObjectKey,SyncSortMeta> ();
                    JsonObject result = response.Result;
                    if (result != null) {
                        foreach (ObjectKey key in objectKeys) {
                            JsonObject item;
                            // Keys the reply omits, or maps to null, get no metadata entry and are
                            // skipped.
                            if (result.TryGetValue<JsonObject> ((string)key, out item)) {
                                if (item == null) {
                                    continue;
                                }

                                // The timestamp is marked as UTC so that sorting against the
                                // UtcNow values used elsewhere is consistent.
                                DateTime added = DateTime.SpecifyKind (item.GetDateTime ("timestamp"), DateTimeKind.Utc);
                                int sort_id_value;
                                bool has_sort_id = item.TryGetValue<int> ("sortId", out sort_id_value);
                                int? sort_id = null;
                                if (has_sort_id) {
                                    sort_id = sort_id_value;
                                }
                                meta.Add (key, new SyncSortMeta { DateTimeAdded = added, SortId = sort_id });
                            }
                        }

                        if (audio != null) {
                            audio.UpdateSyncedMeta (meta);
                        }

                        // The callback and the event run only when the reply carried a result
                        // object; a parse error is logged and the callback is not called.
                        callback (true);
                        OnCollectionChanged (new List<ObjectKey> (sync_keys.Keys), null, false);
                    }
                } catch (Exception e) {
                    Log.Wtf (TAG, e, "Error parsing metadata", e.Message);
                }
            }, "limitedDownloads", objectKeys, Session.CurrentUser.ObjectKey, extras);
        }

        /// <summary>
        /// Chain: load remote models, store them offline, write rows on the thread pool, then fetch
        /// metadata on the main thread. The callback receives false only if storing offline fails.
        /// </summary>
        private void StoreCollectionEntriesOffline (IEnumerable<CollectionEntry> keys, Action<bool> callback, bool clear)
        {
            ListModel<ObjectModel> list = Session.ObjectModels.GetRemote<ObjectModel> (keys.Select (r => r.ObjectKey), null);

            EventHandler<ModelLoadedEventArgs> loaded = null;
            // The handler removes itself first, so it runs once per call even if the list raises
            // Loaded again.
            loaded = (sender, e) => {
                list.Loaded -= loaded;
                Session.ObjectModels.StoreOffline ((IEnumerable<ObjectModel>)list, success => {
                    if (success) {
                        ThreadAssist.SpawnThreadPool (delegate {
                            // With clear, all synced rows are deleted before the insert, so the
                            // table then holds exactly these entries.
                            if (clear) {
                                key_database.DeleteAllSynced ();
                            }
                            key_database.InsertOrReplaceSynced (keys);
                            ThreadAssist.ProxyToMain (delegate {
                                StoreCollectionEntriesMetadata (keys, callback);
                            });
                        });
                    } else {
                        ThreadAssist.ProxyToMain (delegate {
                            callback (false);
                        });
                    }
                });
            };
            list.Loaded += loaded;
        }

        /// <summary>
        /// Wraps a single source so it goes through the same batch path.
        /// </summary>
        public void SetAvailableOffline (Source source, bool offline, Action<bool> callback, Action<bool, bool, int> onSelectCallbackSuccess = null)
        {
            SetAvailableOffline (new Source[] { source }, offline, callback, onSelectCallbackSuccess);
        }

        [ConsoleClientCommand]
        public void SetAvailableOffline (IEnumerable<Source> sources, bool offline, Action<bool> callback, Action<bool, bool, int> onSelectCallbackSuccess = null)
        {
            // Albums are expanded to their track keys (capped for Plus users), while playlists and
            // tracks stay as single keys.
            List<SourceOrKey> track_list = GetTrackList (sources);
            IEnumerable<ObjectKey> keys = track_list.Select (s => s.ObjectKey);
            DateTime now = DateTime.UtcNow;
            // keys_db wraps the expanded keys at this point. Reassigning keys below does not
            // change it, because Select already holds the original sequence.
            IEnumerable<CollectionEntry> keys_db = keys.Select (k => new CollectionEntry { ObjectKey = k, DateTimeAdded = now, Version = CurrentSyncVersion });

            // Non-Plus result: updates the database and memory directly, without changing the sync
            // version, and then reports which keys became or stopped being offline.
            SelbevioResultCallback<bool> synced_callback = response => {
                if (response != null && response.Result) {
                    Log.Info (TAG, "Set {{{0}}} {1}available offline",
                        string.Join<ObjectKey> (", ", keys), offline ? string.Empty : "un");
                    callback (true);

                    if (!Session.CurrentUser.IsPlusSubscriber) {
                        if (offline) {
                            ThreadAssist.SpawnThreadPool (delegate {
                                key_database.InsertOrReplaceSynced (keys_db);
                            });
                            foreach (ObjectKey key in keys) {
                                sync_keys[key] = now;
                            }
                        } else {
                            // Un-syncing removes keys from memory only; the database rows are left
                            // for the next versioned refresh to reconcile.
                            foreach (ObjectKey key in keys) {
                                if (sync_keys.ContainsKey (key)) {
                                    sync_keys.Remove (key);
                                }
                            }
                        }

                        if (offline) {
                            OnCollectionChanged (keys, null, false);
                        } else {
                            OnCollectionChanged (null, keys, false);
                        }
                    } else {
                        Log.Wtf (TAG, "Select subscriber called AddToSynced");
                    }
                } else {
                    Log.Warning (TAG, "addToSynced or removeFromSynced failed");
                    callback (false);
                }
            };

            // Plus result: reads the daily-limit fields from the reply, then fetches the whole
            // limitedDownloads set and treats it as the new truth for sync_keys.
            SelbevioResultCallback<JsonObject> limited_downloads_callback = response => {
                if (response != null && response.Result != null) {
                    Log.Info (TAG, "Set {{{0}}} {1}available offline",
                        string.Join<ObjectKey> (", ", keys), offline ? string.Empty : "un");

                    JsonObject result = response.Result;
                    bool is_first_day = false;
                    bool daily_limit_reached = false;
                    int tracks_downloaded_count = 0;
                    result.TryGetValue<bool> ("isFirstDay", out is_first_day);
                    result.TryGetValue<bool> ("dailyLimitReached", out daily_limit_reached);
                    result.TryGetValue<int> ("tracksDownloadedCount", out tracks_downloaded_count);

                    if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                        SelbevioServices.WebService.GetKeysInSet (ldResponse => {
                            if (ldResponse == null || ldResponse.Result == null) {
                                Log.Info (TAG, "GetKeysInSet returned a null result for LimitedDownloads set, when there should have been keys.");
                                callback (false);
                                return;
                            }

                            // sync_keys is cleared before the key check. A reply without keys
                            // therefore leaves the local synced set empty and still reports
                            // success.
                            sync_keys.Clear ();

                            if (!ldResponse.Result.ContainsKey ("keys")) {
                                callback (true);
                                return;
                            }

                            JsonArray ld_keys;
                            ldResponse.Result.TryGetValue<JsonArray> ("keys", out ld_keys);
                            if (ld_keys == null || ld_keys.Count == 0) {
                                callback (true);
                                return;
                            }

                            // Every returned key gets the same timestamp, taken when
                            // SetAvailableOffline was called.
                            foreach (string key in ld_keys) {
                                sync_keys[new ObjectKey (key)] = now;
                            }

                            // The offline store runs with clear set, so the database matches the
                            // fetched set. The sync engine is reset, and the settings mirror is
                            // updated.
                            StoreObjectKeysOffline (sync_keys.Keys, callback);
                            Session.OfflineSync.SyncEngine.Clear ();
                            SetSyncTracksInSettingsForPlus ();
                        }, "limitedDownloads", null);

                        // Runs right after the set request is sent, without waiting for the reply,
                        // and passes on the limit values read from the first reply.
                        if (onSelectCallbackSuccess != null) {
                            onSelectCallbackSuccess (is_first_day, daily_limit_reached, tracks_downloaded_count);
                        }
                    } else {
                        Log.Wtf (TAG, "Non-Select Subscriber called AddToLimitedDownloads.");
                        callback (false);
                    }
                } else {
                    Log.Warning (TAG, "addToLimitedDownloads failed");
                    callback (false);
                }
            };

            if (offline) {
                if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                    // Plus requests send the keys of the sources themselves, not the expanded
                    // track keys. The lambdas above capture the variable, so their log lines also
                    // show these keys.
                    keys = sources.Select (s => s.ObjectKey);
                    SelbevioServices.WebService.AddToLimitedDownloads (limited_downloads_callback, keys);
                } else {
                    SelbevioServices.WebService.AddToSynced (synced_callback, keys);
                }
            } else if (Session.CurrentUser != null && !Session.CurrentUser.IsPlusSubscriber) {
                SelbevioServices.WebService.RemoveFromSynced (synced_callback, keys);
            }
        }

        public void ResetDownloads ()
        {
            User user = Session.CurrentUser;
            if (user != null) {
                // Plus users reset the "limitedDownloads" set and HasUnlimited users reset
                // "synced"; anyone else gets no request.
                if (user.IsPlusSubscriber || user.HasUnlimited) {
                    SelbevioServices.WebService.ResetSet (result => {
                        if (result != null && result.Result) {
                            // The keys are copied before Clear so that the event can still report
                            // which ones went away.
                            var removed_keys = new List<ObjectKey> (sync_keys.Keys);
                            sync_keys.Clear ();
                            Session.OfflineSync.SyncEngine.Clear ();
                            OnCollectionChanged (null, removed_keys, false);
                            SetSyncTracksInSettingsForPlus ();
                        }
                    }, user.IsPlusSubscriber ? "limitedDownloads" : "synced");
                }
            }
        }

        public ListModel<ObjectModel> GetFavorites (SelbevioResultCallback<ListModel<ObjectModel>> callback, GetFavorites_Types? type = null, GetFavorites_Sort? sort = null, int? start = null, int? count = null, bool useCache = false)
        {
            // Extras start with "-dominantColor" and grow with the requested type. For example,
            // Artists yields three extras: the base one plus Artist.albumCount and
            // Artist.twitterName.
            var extras = new JsonArray { "-dominantColor" };

            // A null type means all types: every extras block is added and an empty types list is
            // sent.
            bool all_types = !type.HasValue;
            bool artists = type == GetFavorites_Types.Artists;
            bool playlists = type == GetFavorites_Types.Playlists;
            bool stations = type == GetFavorites_Types.Stations;

            if (all_types) {
                extras.Add ("Album.artistTwitterName");
                extras.Add ("Track.artistTwitterName");
            }

            if (all_types || artists) {
                extras.Add ("Artist.albumCount");
                extras.Add ("Artist.twitterName");
            }

            // Nested extras objects limit the sub-object fields returned for playlist owners and
            // station artists.
            if (all_types || playlists) {
                extras.Add (new JsonObject {
                    { "field", "owner" },
                    { "extras", new JsonArray { "-*", "type", "key", "firstName", "lastName" } }
                });
            }

            if (all_types || stations) {
                extras.Add (new JsonObject {
                    { "field", "artists" },
                    { "extras", new JsonArray { "-*", "type", "key", "name" } }
                });
                extras.Add ("Station.description");
            }

            var types = new List<GetFavorites_Types> ();
            if (type.HasValue) {
                types.Add (type.Value);
            }

            // The User is cast to ObjectKey to name whose favorites are fetched.
            return SelbevioServices.WebService.GetFavorites (callback, (ObjectKey)User, types, sort, start, count, extras, useCache);
        }

        public ListModel<ObjectModel> GetArtistsFromFavoriteTracks (SelbevioResultCallback<ListModel<ObjectModel>> callback, GetArtistsFromFavoriteTracks_Sort? sort = null, int? start = null, int? count = null, bool useCache = false)
        {
            string extras = "-*,type,key,name";
            return SelbevioServices.WebService.GetArtistsFromFavoriteTracks (callback, (ObjectKey)User, null, sort, start, count, extras, useCache);
        }

        /// <summary>
        /// Runs the local offline query, marks the list done and calls the callback before
        /// returning, so the callback runs synchronously.
        /// </summary>
        public ListModel<ObjectModel> GetSelectDownloads (SelbevioResultCallback<ListModel<ObjectModel>> callback)
        {
            ListModel<ObjectModel> list = Session.ObjectModels.Offline.Queries.GetSelectDownloads ();
            list.DoneLoading (true);
            var result = new SelbevioResult<ListModel<ObjectModel>> { Result = list };
            if (callback != null) {
                callback (result);
            }
            return list;
        }

        /// <summary>
        /// Picks a local query by type: null gives the overview with playlists, and any other
        /// unlisted type gives an empty finished list. The callback is invoked without a null
        /// check.
        /// </summary>
        public ListModel<ObjectModel> GetDownloads (SelbevioResultCallback<ListModel<ObjectModel>> callback, GetSynced_Type? type = null)
        {
            ListModel<ObjectModel> list;
            if (!type.HasValue) {
                list = GetDownloadsOverview (true);
            } else if (type == GetSynced_Type.Playlists) {
                list = GetDownloadedPlaylists ();
            } else if (type == GetSynced_Type.TracksAndAlbums) {
                list = GetArtistsFromDownloadedTracks ();
            } else {
                list = GetEmptyListModel<ObjectModel> (true);
            }

            list.DoneLoading (true);
            var result = new SelbevioResult<ListModel<ObjectModel>> { Result = list };
            callback (result);
            return list;
        }

        public ListModel<ObjectModel> GetDownloadsOverview (bool includePlaylists = true)
        {
            return Session.ObjectModels.Offline.Queries.GetDownloadedObjects (includePlaylists);
        }

        public ListModel<ObjectModel> GetArtistsFromDownloadedTracks ()
        {
            ListModel<Artist> artists = Session.ObjectModels.Offline.Queries.GetSyncedArtists ();
            return new ListModel<ObjectModel> (artists.Cast<ObjectModel> ());
        }

        public ListModel<ObjectModel> GetDownloadedByArtist (ObjectKey artistKey)
        {
            ListModel<Album> albums = Session.ObjectModels.Offline.Queries.GetSyncedAlbumsForArtist (artistKey);
            return new ListModel<ObjectModel> (albums.Cast<ObjectModel> ());
        }

        public ListModel<ObjectModel> GetDownloadedPlaylists ()
        {
            ListModel<Playlist> playlists = Session.ObjectModels.Offline.Queries.GetSyncedPlaylists ();
            return new ListModel<ObjectModel> (playlists.Cast<ObjectModel> ());
        }

        /// <summary>
        /// When the service is reachable, the returned list is the online one. If that request
        /// fails and offline queries work, the same list is refilled with synced artists once they
        /// load.
        /// </summary>
        public ListModel<Artist> GetArtistsForAnyUser ()
        {
            if (Session.IsSelbevioServiceAccessible) {
                ListModel<Artist> model = null;
                model = SelbevioServices.WebService.GetArtistsInCollection (response => {
                    if (!response.Success && IsOfflineAvailable) {
                        ListModel<Artist> offline = GetSyncedArtists ();
                        offline.NotifyOnLoaded ((o, e) => {
                            model.StartLoading ();
                            model.AddRange (offline);
                            model.DoneLoading (e.Success);
                        });
                    }
                }, User.ObjectKey, null, null, null, null, null, false);
                return model;
            }

            // When the service is unreachable, the offline list or an empty finished list is
            // returned directly.
            if (IsOfflineAvailable) {
                return GetSyncedArtists ();
            }

            Log.Warning (TAG, "GetArtistsForAnyUser() is returning an empty list.");
            return GetEmptyListModel<Artist> (true);
        }

        public ListModel<ObjectModel> GetDownloadedAlbumsForArtist (ObjectKey artistKey, int? start = null, int? count = null, GetSyncedByArtist_Sort? sort = null)
        {
            ListModel<Album> albums = GetSyncedAlbumsForArtist (artistKey);
            var list = new ListModel<ObjectModel> ();
            list.AddRange (albums);
            return list;
        }

        /// <summary>
        /// Always returns an empty finished list.
        /// </summary>
        public ListModel<ObjectModel> GetDownloadedStations ()
        {
            return GetEmptyListModel<ObjectModel> (true);
        }

        public ListModel<Artist> GetArtists (SelbevioResultCallback<ListModel<Artist>> callback, bool useCache = false, bool syncedOnly = false, int? start = null, int? count = null)
        {
            // Online unless syncedOnly is set, in which case the online branch is skipped even
            // when the service is reachable.
            if (Session.IsSelbevioServiceAccessible && !syncedOnly) {
                return SelbevioServices.WebService.GetArtistsInCollection (callback, null, start, count, null, null, "-length", useCache);
            }

            ListModel<Artist> artists;
            // Offline queries aren't paged, so only the first page (start null or 0) returns
            // synced artists; later pages get an empty list marked as not done.
            if (Session.ObjectModels.Offline.Queries.AreSupported && (!start.HasValue || start.Value == 0)) {
                artists = Session.ObjectModels.Offline.Queries.GetSyncedArtists ();
            } else {
                Log.Warning (TAG, "GetArtists() is returning an empty list.");
                artists = new ListModel<Artist> ();
                artists.DoneLoading (false);
            }

            var result = new SelbevioResult<ListModel<Artist>> ();
            result.Result = artists;
            // The callback is queued to the main thread, so the list is returned before the
            // callback runs.
            ThreadAssist.ProxyToMain (delegate {
                callback (result);
            });
            return artists;
        }

        public ListModel<Album> GetAlbumsForArtist (ObjectKey artistKey, int? start = null, int? count = null, GetAlbumsInCollection_Sort? sort = null)
        {
            if (Session.IsSelbevioServiceAccessible) {
                // The list is returned at once and the web service fills it in, so the result
                // callback does nothing. A null User sends a null key.
                return SelbevioServices.WebService.GetAlbumsInCollection (result => { },
                    User == null ? (ObjectKey)(string)null : User.ObjectKey,
                    start, count, sort, null, artistKey, null);
            }

            // Offline results come only for the first page. A null artist key returns every synced
            // album instead of one artist's albums.
            if (IsOfflineAvailable && (!start.HasValue || start.Value == 0)) {
                if (artistKey != (ObjectKey)(string)null) {
                    return GetSyncedAlbumsForArtist (artistKey);
                }
                return Session.ObjectModels.Offline.Queries.GetSyncedAlbums ();
            }

            Log.Warning (TAG, "GetAlbumsForArtist() is returning an empty list.");
            return GetEmptyListModel<Album> (true);
        }

        private List<SourceOrKey> GetTrackList (IEnumerable<Source> sources)
        {
            var list = new List<SourceOrKey> ();
            foreach (Source source in sources) {
                list.AddRange (GetSourceListForSource (source));
            }
            return list;
        }

        /// <summary>
        /// Insert(0) puts the entries in reverse order. For a Plus user with limit 2 and tracks a,
        /// b, c, Take keeps a and b and the list becomes b, a.
        /// </summary>
        private List<SourceOrKey> GetSourceListForSource (Source source)
        {
            var list = new List<SourceOrKey> ();
            if (source is Playlist || source is Track) {
                list.Insert (0, new SourceOrKey { Source = source, ObjectKey = source.ObjectKey });
            } else if (source != null && source.TrackKeys != null && source is Album) {
                // Plus users may download only the first SelectDownloadLimits tracks of an album;
                // other users get every track.
                if (Session.CurrentUser.IsPlusSubscriber) {
                    foreach (ObjectKey key in source.TrackKeys.Take (Session.SelectDownloadLimits)) {
                        list.Insert (0, new SourceOrKey { ObjectKey = key });
                    }
                } else {
                    foreach (ObjectKey key in source.TrackKeys) {
                        list.Insert (0, new SourceOrKey { ObjectKey = key });
                    }
                }
            } else if (source != null) {
                Log.Warning (TAG, "Failed to extract sources list from source: {0} of type {1}", source, source.GetType ());
            } else if (source == null) {
                Log.Warning (TAG, "Failed to extract sources list from null source");
            }
            return list;
        }

        /// <summary>
        /// For Plus users it persists the synced keys to settings. If the user has a
        /// limited-downloads key, it also invalidates that model across the message bus and
        /// locally, refetches it with its tracks, and stores it offline.
        /// </summary>
        private void SetSyncTracksInSettingsForPlus ()
        {
            if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber && sync_keys != null) {
                // ToArray takes a snapshot of the keys, so the join does not enumerate the live
                // dictionary.
                Services.Settings.Set<string> (LIMITED_DOWNLOAD_SETTINGS_KEY, string.Join<ObjectKey> (",", sync_keys.Keys.ToArray ()));

                if (Session.CurrentUser.LimitedDownloadsKey != (ObjectKey)(string)null) {
                    Session.MessageBus.Send (new Message[] { new InvalidateModelMessage (TAG) { Key = Session.CurrentUser.LimitedDownloadsKey } });

                    string[] extras = new string[] { "trackKeys", "tracks" };
                    // Pairs the user's limited-downloads key with the "ld" object type, so the
                    // typed request loads it as a LimitedDownloads model.
                    var limited_downloads_key = new TypedObjectKey {
                        Key = Session.CurrentUser.LimitedDownloadsKey,
                        Type = (ObjectType)"ld"
                    };

                    Session.ObjectModels.InvalidateModel ((ObjectKey)limited_downloads_key);
                    Session.ObjectModels.GetWithExtras<LimitedDownloads> (limited_downloads_key, extras, source => {
                        Session.ObjectModels.StoreOffline ((ObjectModel)source, null);
                    });
                }
            }
        }

        private ListModel<Artist> GetSyncedArtists ()
        {
            return QueryOfflineList<Artist> (Session.ObjectModels.Offline.Queries.GetSyncedArtists);
        }

        private ListModel<Album> GetSyncedAlbumsForArtist (ObjectKey artistKey)
        {
            return QueryOfflineList<Album> (artistKey, Session.ObjectModels.Offline.Queries.GetSyncedAlbumsForArtist);
        }

        private ListModel<TModel> QueryOfflineList<TModel> (ObjectKey key, Func<ObjectKey, ListModel<TModel>> query) where TModel : ObjectModel
        {
            return QueryOfflineList<TModel> (() => query (key));
        }

        /// <summary>
        /// Guard shared by offline lookups: when offline queries can't be used, it logs and returns
        /// an empty finished list instead of running the query.
        /// </summary>
        private ListModel<TModel> QueryOfflineList<TModel> (Func<ListModel<TModel>> query) where TModel : ObjectModel
        {
            if (!IsOfflineAvailable) {
                Log.Wtf (TAG, "QueryOfflineList should never be called when IsOfflineAvailable == false!");
                return GetEmptyListModel<TModel> (true);
            }
            return query ();
        }

        /// <summary>
        /// Returns a new empty list already marked as loaded, with success defaulting to true.
        /// </summary>
        private static ListModel<T> GetEmptyListModel<T> (bool done = true) where T : ObjectModel
        {
            return new ListModel<T> ().DoneLoading (done);
        }
	}
}
