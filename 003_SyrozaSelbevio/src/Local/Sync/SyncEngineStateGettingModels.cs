/*
 * Downloads the models for queued keys in batches of at most 80 and turns them into sources for
 * the sync list. Each batch takes two steps, driven by repeated OnEnter calls. When no batch is in
 * flight, OnEnter starts one: it fetches set contents with metadata, then falls back to per-object
 * loads for keys the first call did not return. Once the batch is stored and reported, the engine
 * re-enters and FinishModelDownloadBatch moves the loaded keys out of keys_to_load and into the
 * SyncList. Keys that never come back are blacklisted and dropped before the next batch. Tracks
 * whose album or playlist has not been loaded are held as orphans, and once the queue empties
 * their parents are queued as well.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Hyena;
using Hyena.Json;

namespace Syroza.Selbevio.Local.Sync
{
    sealed class SyncEngineStateGettingModels : BaseSyncEngineState
    {
        const string TAG = "SyncStateGettingModels";
        /// <summary>
        /// Sets the upper bound on keys per request. The batch is taken from a hash set whose order
        /// is not defined, so which keys go first is arbitrary.
        /// </summary>
        const int BATCH_SIZE = 80;

        /// <summary>
        /// Is the same set instance the SyncEngine owns, so removals here are what UpdateState sees
        /// when it decides whether to stay in this state.
        /// </summary>
        HashSet<ObjectKey> keys_to_load;

        public SyncEngineStateGettingModels (SyncController controller, HashSet<ObjectKey> keysToLoad,
            SyncList list, IObjectModelsInternal objectmodels, IImages images, IOfflineAudio audio,
            SyncEngine.SyncStateCompleteCallback transitionCallback) : base (SyncState.GettingModels, controller, list, objectmodels, images, audio, transitionCallback)
        {
            keys_to_load = keysToLoad;
            track_keys_for_loaded_albums_and_playlists = new HashSet<ObjectKey> (); 
            orphan_tracks = new Dictionary<ObjectKey, Track> ();
            blacklist = new HashSet<ObjectKey> ();
            sort_meta_map = new Dictionary<ObjectKey, SyncSortMeta> ();
            keys_in_batch = new HashSet<ObjectKey> ();
        }

        /// <summary>
        /// Counts models processed across all batches of one run, and UpdateProgress combines it
        /// with the remaining queue.
        /// </summary>
        int loaded_count;
        /// <summary>
        /// Tracks that were loaded without their album or playlist in this run, keyed by track key;
        /// OnExit empties it.
        /// </summary>
        Dictionary<ObjectKey, Track> orphan_tracks;
        /// <summary>
        /// Track keys of every album and playlist loaded in this run, used to tell whether a later
        /// track already belongs to something loaded.
        /// </summary>
        HashSet<ObjectKey> track_keys_for_loaded_albums_and_playlists;
        public override void OnEnter (SyncState previousState)
        {
            Log.Info (TAG, "OnEnter");
            // Re-entry from this same state is the next step of one run, so the counters carry
            // over; any other previous state starts a new run.
            if (previousState != SyncState.GettingModels) {
                loaded_count = 0;
                track_keys_for_loaded_albums_and_playlists.Clear ();
            }
            // Returns without calling Complete, so this call reports no transition.
            if (keys_to_load.Count == 0) {
                Log.Warning (TAG, "OnEnter called at unexpected time.  Bug in UpdateState.");
                return;
            }

            // No batch in flight means the next one starts. An existing batch means its download
            // step has reported, and the batch can now be processed.
            if (loading_batch == null) {
                StartModelDownloadBatch ();
            } else {
                FinishModelDownloadBatch ();
            }
            UpdateProgress ();
        }

        public override void OnExit (SyncState newState)
        {
            orphan_tracks.Clear ();
        }

        void StartModelDownloadBatch ()
        {
            if (loading_batch != null) {
                Log.Info (TAG, "StartModelDownloadBatch ignored, already waiting on a batch");
                return;
            }

            // Remove anything we currently know we can't fetch from Selbevio
            if (blacklist.Count > 0) {
                // Drops blacklisted keys from the shared queue so they can no longer hold the
                // engine in this state. For example, when 2 of 80 keys were blacklisted and the
                // other 78 processed, this empties the queue and Complete(true) follows.
                keys_to_load.RemoveWhere (blacklist.Contains);
            }

            if (keys_to_load.Count > 0) {
                FetchObjects ();
            } else {
                // The queue is empty after filtering, so this reports success and the engine can
                // move on to Syncing or Idle.
                Complete (true);
            }
        }

        /// <summary>
        /// Models gathered for the current batch. Null means no batch is in flight, which is what
        /// OnEnter and StartModelDownloadBatch test.
        /// </summary>
        Data.Models.ListModel<ObjectModel> loading_batch;
        HashSet<ObjectKey> keys_in_batch;
        /// <summary>
        /// Keys that a finished batch did not return; OnExit does not clear this set.
        /// </summary>
        HashSet<ObjectKey> blacklist;
        // Maps object to the date they were added to their containing set, for those objects that
        // were loaded via a sync.
        Dictionary<ObjectKey, SyncSortMeta> sort_meta_map;
        /// <summary>
        /// Extra fields requested by both the set-contents call and the fallback load, so that
        /// albums and playlists carry their track keys, which FinishModelDownloadBatch reads.
        /// </summary>
        const string GETTING_MODELS_EXTRAS = "Album.trackKeys,Album.tracks,Album.duration,Playlist.trackKeys,Playlist.tracks,Playlist.duration";

        private void FetchObjects ()
        {
            // A fresh list for each batch; the set-contents handler and the fallback load both add
            // to it.
            loading_batch = new Data.Models.ListModel<ObjectModel>();
            keys_in_batch = new HashSet<ObjectKey> (keys_to_load.Take (BATCH_SIZE));
            Log.Info (TAG, "Current batch: {0}", string.Join (", ", keys_in_batch));

            // Bail if there's no user key, it'll crash later
            if (Audio != null && Audio.GetCurrentUserKey () != (ObjectKey)null) {
                // The handler fills loading_batch from the response, then works out which batch
                // keys are still missing. If 80 were requested and 75 returned, the other 5 go to
                // FetchObjectModels; with none missing the batch goes straight to FetchComplete.
                SelbevioServices.WebService.GetSetContentsWithMetadata (response => {
                HandleGetSetContentsWithMetadata(response, keys_in_batch);
                HashSet<ObjectKey> missing = new HashSet<ObjectKey>(keys_in_batch);
                missing.ExceptWith(loading_batch.Select(item => item.ObjectKey));
                var needs_fetch = missing.Count > 0;
                if (needs_fetch) {
                    FetchObjectModels(missing);
                } else {
                    FetchComplete();
                }
                }, Audio.GetDownloadSetType(), keys_in_batch, Audio.GetCurrentUserKey(), GETTING_MODELS_EXTRAS);
            } else {
                Log.Warning (TAG, "No audio component or user key, cannot fetch objectmodels");
                // Clearing the batch makes the next OnEnter start over instead of trying to finish
                // a batch that was never sent.
                loading_batch = null;
                Complete (false);
            }
        }

        void FetchComplete() {
                    // Marks the batch as finished loading before the IsLoaded and HasErrors checks
                    // below.
                    loading_batch.DoneLoading (true);
                    // If we didn't get the full batch from Selbevio, mark the missing keys as
                    // blacklisted, and move on
                    if (loading_batch.Count != keys_in_batch.Count) {
                        HashSet<ObjectKey> missing = new HashSet<ObjectKey>(keys_in_batch);
                        missing.ExceptWith(loading_batch.Select(item => item.ObjectKey));
                        // Blacklisted keys stay in keys_to_load until StartModelDownloadBatch
                        // removes them at the start of the next batch.
                        blacklist.UnionWith (missing);
                        Log.Warning (TAG, "Blacklisting {0} keys: {1}", missing.Count, string.Join (", ", missing));
                    }

                    if (loading_batch.IsLoaded && !loading_batch.HasErrors) {
                        // Complete is the store callback, so success is reported only after the
                        // models are saved. The next OnEnter then finds loading_batch set and
                        // calls FinishModelDownloadBatch.
                        ObjectModels.StoreOffline (loading_batch, Complete);

                        // sort_meta_map holds the timestamps and sort ids parsed from the
                        // set-contents response; FinishModelDownloadBatch clears it.
                        if (sort_meta_map.Count > 0) {
                            // Update extra meta-data columns on the album tracks
                            Audio.UpdateSyncedMeta(sort_meta_map);
                        Log.Info(TAG, "Update rows count: {0}", sort_meta_map.Count);
                        }
                    } else {
                        // Reports failure on the main thread, where the engine's callback asserts
                        // it runs. loading_batch is kept, so the next OnEnter goes to
                        // FinishModelDownloadBatch instead of starting a new batch.
                        ThreadAssist.ProxyToMain (() => Complete (false));
                    }

        }

        /// <summary>
        /// Loads the keys the set-contents call did not return, adds the results to loading_batch
        /// when they arrive, and runs FetchComplete at that point.
        /// </summary>
        ListModel<ObjectModel> FetchObjectModels(HashSet<ObjectKey> batch) {
            var remote_result = ObjectModels.GetRemote<ObjectModel>(batch, GETTING_MODELS_EXTRAS);
            // Use a lamda to capture remote_result
            EventHandler<ModelLoadedEventArgs> loaded = null;
            loaded = ((object sender, ModelLoadedEventArgs e)=> {
                // Unsubscribes first, so the batch is finished once even if Loaded fires again.
                remote_result.Loaded -= loaded;
                if (remote_result.Count > 0) {
                    // Any batch keys still absent after this are the ones FetchComplete
                    // blacklists.
                    loading_batch.AddRange(remote_result);
                }
                FetchComplete();
                Log.Info(TAG, "Meta objects count: {0}", remote_result.Count);
            });
            remote_result.Loaded += loaded;
            return remote_result;
        }

        private void FinishModelDownloadBatch ()
        {
            if (loading_batch == null) {
                Log.Warning (TAG, "Unexpected: FinishModelDownloadBatch called with no batch");
                return;
            }

            // Discards a failed batch whole, including models that did load. Those keys remain in
            // keys_to_load and are requested again on the next attempt.
            if (loading_batch.HasErrors) {
                Log.Warning (TAG, "Error trying to download objectmodels");
                loading_batch = null;
                Complete (false);
            } else if (loading_batch.IsLoaded) {
                Log.Info (TAG, "Loaded objectmodels for {0} items: {1}", loading_batch.Count, String.Join (", ", loading_batch.Where (o => !o.HasErrors)));
                using (Log.DebugTimer (TAG, "FinishModelDownloadBatch")) {

                    // Only update indexes if some of the objects in the batch are missing from the DB
                    if (ObjectModels.IsLegacyUpdateIndexesRequired) {
                        ObjectModels.LegacyUpdateIndexes(loading_batch);
                    }

                    var list = new List<Source>(loading_batch.Count);
                    foreach (var remote in loading_batch) {
                        try {
                            // Skips models whose keys left the queue in the meantime, e.g. through
                            // SyncEngine.Remove or Clear, so removed items are not added back to
                            // the sync list.
                            if (!keys_to_load.Contains (remote.ObjectKey)) {
                                Log.Info (TAG, "Ignoring unexpected key {0} in objectmodels loading batch", remote.ObjectKey);
                                continue;
                            }

                            // For albums and playlists, record their track keys, and also make sure to
                            // remove such keys from the orphan list
                            if (remote is Album || remote is Playlist) {
                                var source_track_keys = ((Source)remote).TrackKeys;
                                track_keys_for_loaded_albums_and_playlists.UnionWith (source_track_keys);
                                foreach (var key in source_track_keys) {
                                    orphan_tracks.Remove (key);
                                }
                            } else if (remote is Track) {
                                var track = remote as Track;
                                // A track whose album or playlist was already loaded in this run
                                // is synced through it. Otherwise the track is held as an orphan
                                // until a later album or playlist lists it.
                                if (!track_keys_for_loaded_albums_and_playlists.Contains (track.ObjectKey)) {
                                    orphan_tracks [track.ObjectKey] = track;
                                }
                            } else if (remote is Artist) {
                                // An artist object is loaded.  We want to mark all sources
                                // associated with this artist as playable now that they
                                // are available offline
                                ObjectModels.UpdateSourcePlayableOffline (remote.ObjectKey);
                            }

                            // Removing the key is what lets UpdateState leave this state once
                            // every batch is processed.
                            keys_to_load.Remove (remote.ObjectKey);
                            loaded_count++;
                            ((Source)remote).InvalidateCollectionFlags ();
                            list.Add ((Source)remote);

                            if (keys_to_load.Count == 0 && orphan_tracks.Count > 0) {
                                // If there are actual queued up keys to be loaded, don't start syncing
                                // orphan tracks yet. They may be fetched in another batch, so just skip
                                // this section in that case.
                                while (orphan_tracks.Count > 0) {
                                    // Takes orphans one at a time. A track with known parents
                                    // queues its first parent and stops, since that parent may
                                    // list the other orphans. A track with no parents queues its
                                    // AlbumKey and the loop goes on. Either way keys_to_load
                                    // becomes non-empty, so another batch follows.
                                    var pair = orphan_tracks.Values.First ();
                                    orphan_tracks.Remove (pair.ObjectKey);
                                    var track = pair as Track;
                                    var parents = ObjectModels.GetParentKeysForTrack(track);
                                    if (parents != null && parents.Count() > 0) {
                                        var parent = parents.First();
                                        keys_to_load.Add (parent);
                                        break;
                                    } else {
                                        keys_to_load.Add (track.AlbumKey);
                                    }
                                }
                            }
                        } catch (Exception e) {
                            Log.Error (TAG, e, "Error processing loaded objectmodels for key {0}", remote.ObjectKey);
                        }
                    }
                    try {
                        // Adds the sources in one call after the loop; if this throws, the error
                        // is logged and the batch still completes.
                        this.SyncList.Add(list, true);
                    } catch (Exception e) {
                        Log.Error (TAG, e, "Error adding sources to sync list");
                    }
                }
                // Resets the batch state before Complete(true), so the next OnEnter starts a fresh
                // batch if any keys remain.
                loading_batch = null;
                sort_meta_map.Clear();
                keys_in_batch.Clear();
                UpdateProgress ();
                Complete (true);
            } else if (loading_batch.IsLoading) {
                Log.Info (TAG, "Waiting for objectmodels to load");
                return;
            } else {
                Log.Warning (TAG, "Not sure why FinishModelsDownloadBatch was called");
            }
        }

        // 100% when keys_to_load.Count==0 and we're Downloading State
        void UpdateProgress ()
        {
            if (loaded_count > 0) {
                // Divides processed models by processed plus still queued, so 40 loaded with 120
                // queued gives 40*100/160 = 25.
                Progress = (int)(loaded_count * 100.0 / (loaded_count + keys_to_load.Count));
            } else {
                Progress = 0;
            }
        }

        /// <summary>
        /// Reads a JSON object keyed by object key, where each entry carries the model under
        /// "object", a "timestamp" and an optional "sortId". Keys absent from the response are
        /// skipped here, and the caller then treats them as missing.
        /// </summary>
        void HandleGetSetContentsWithMetadata(Syroza.Selbevio.Net.SelbevioResult<JsonObject> result, HashSet<ObjectKey> batch) {
            if (result == null || result.Result == null) {
                return;
            }
            var results = result.Result;
            if (results == null) { return; }

            foreach (var key in batch) {
                JsonObject r;
                if (results.TryGetValue<JsonObject>(key, out r)) {
                    if (r == null) { continue; }
                    JsonObject o;
                    if (r.TryGetValue<JsonObject>("object", out o)) {
                        // Process object
                        var item = ModelFactory.Load<ObjectModel>(o);
                        // loading_batch is read from the field when the response arrives; if it is
                        // null by then, the item is dropped.
                        if (item != null && loading_batch != null) {
                            // Add to item to loading_batch in case it wasn't among remotes fetched by ObjectModels.GetRemote
                            loading_batch.Add(item);
                            // Parse meta-data about set contents for this object...
                            if (sort_meta_map != null && !sort_meta_map.ContainsKey(item.ObjectKey)) {
                                try {
                                    int sort_id;
                                    var datetimeadded = DateTime.SpecifyKind(r.GetDateTime("timestamp"), DateTimeKind.Utc);
                                    bool has_sort_id = r.TryGetValue<int>("sortId", out sort_id);
                                    int? sort = null;
                                    if (has_sort_id) {
                                        sort = sort_id;
                                    }
                                    sort_meta_map.Add(item.ObjectKey, new SyncSortMeta { DateTimeAdded = datetimeadded, SortId = sort });
                                } catch (Exception e) {
                                    Log.Error(TAG, "Error while parsing set contents meta data: {0}", e.Message);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
