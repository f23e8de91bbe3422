/*
 * ObjectModels sits between callers, an offline object database and the web service, and hands out
 * object models by key. A single-key load checks the set of invalidated keys, then the in-memory
 * ModelFactory instance, then the offline database, and falls back to the web service. Web
 * requests go into a batch queue, and OnProcessKeys drains it into one service call per batch, so
 * many keys cost one round trip. Models loaded online are removed from the invalidated set and
 * written back offline. The invalidated set and the root-key cache are shared across threads and
 * are only touched under locks.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Hyena;
using Syroza.Data;
using Syroza.Util;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Local.Bson;

namespace Syroza.Selbevio.Local
{
    /// <summary>
    /// Implements both the public and the internal object-model interfaces over one IObjectDatabase
    /// given at construction; every offline operation first checks that database's availability and
    /// degrades to a null, false or empty result when it is missing.
    /// </summary>
    public class ObjectModels : IObjectModelsInternal, IObjectModels
    {
        private const string TAG = "ObjectModels";

        /// <summary>
        /// Pending online requests, one per key asked for; the ItemsAdded handler wired in the
        /// constructor drains them in batches on a background thread.
        /// </summary>
        private Hyena.Collections.ThreadsafeBatchQueue<QueuedObjectRequestParams> key_processing_queue;
        /// <summary>
        /// Maps a model's RootObjectKey to its ObjectKey whenever the two differ; written by
        /// CacheKeyToCollectionKey under a lock on this dictionary.
        /// </summary>
        private Dictionary<ObjectKey, ObjectKey> keys_to_collection_keys_cache;
        /// <summary>
        /// Keys whose models must be fetched again from the web service; InvalidateModel adds to
        /// it, a successful online load removes from it, and every access locks the set itself.
        /// </summary>
        private HashSet<ObjectKey> invalidated_keys = new HashSet<ObjectKey> ();
        private IObjectDatabase object_database;
        /// <summary>
        /// Handle of the pending debounced re-run of OnProcessKeys, replaced only under
        /// on_process_keys_lock so two batches cannot both schedule a run.
        /// </summary>
        private ICancelable on_process_keys_debounced;
        private readonly object on_process_keys_lock = new object();

        public ObjectModels (IObjectDatabase objectDatabase)
        {
            object_database = objectDatabase;

            // The dispatcher argument makes the queue raise ItemsAdded off the main thread, so the
            // blocking work in OnProcessKeys never runs on the UI thread.
            key_processing_queue = new Hyena.Collections.ThreadsafeBatchQueue<QueuedObjectRequestParams> (ThreadAssist.InvokeOffMainThread, 50);
            key_processing_queue.ItemsAdded += OnProcessKeys;

            keys_to_collection_keys_cache = new Dictionary<ObjectKey,ObjectKey> ();
        }

        public virtual IObjectDatabase Offline {
            get { return object_database; }
        }

        public bool OfflineAvailable {
            get { return object_database.IsOfflineAvailable; }
        }

        public virtual event EventHandler OfflineStateChanged {
            add { object_database.OfflineStateChanged += value; }
            remove { object_database.OfflineStateChanged -= value; }
        }

        /// <summary>
        /// Runs the callback at once when offline storage is already available; otherwise it waits
        /// for the first OfflineStateChanged after which it is available, so the callback runs at
        /// most once.
        /// </summary>
        public void NotifyWhenOfflineAvailable(Action callback)
        {
            Conditions.CheckNotNull(callback, "callback");

            if (OfflineAvailable) {
                callback();
                return;
            }

            // Declared as null first so the lambda can refer to itself and unsubscribe, leaving no
            // handler attached after the callback has run.
            EventHandler subscribedHandler = null;
            subscribedHandler = (object o, EventArgs e) => {
                if (!OfflineAvailable) {
                    return;
                }
                OfflineStateChanged -= subscribedHandler;
                callback();
            };

            OfflineStateChanged += subscribedHandler;
        }

        public virtual void RemoveAllData ()
        {
            object_database.DeleteAll ();
        }

        /// <summary>
        /// Turns the callback-based SelectAllKeys into a synchronous call by blocking the calling
        /// thread on a ManualResetEvent until the callback sets it.
        /// </summary>
        public virtual IEnumerable<ObjectKey> GetOfflineKeys ()
        {
            if (!object_database.IsAvailable) {
                return Enumerable.Empty<ObjectKey> ();
            }

            IEnumerable<ObjectKey> out_keys = null;
            Exception out_exception = null;
            var wait = new System.Threading.ManualResetEvent (false);

            object_database.SelectAllKeys ((keys, exception) => {
                out_keys = keys;
                out_exception = exception;
                wait.Set ();
            });

            wait.WaitOne ();

            // On failure the error is only logged and whatever keys the callback passed are
            // returned, which may be null instead of an empty sequence.
            if (out_exception != null) {
                Log.Error (TAG, out_exception, "ObjectDatabase.SelectAllKeys threw an exception");
            }

            return out_keys;
        }

        /// <summary>
        /// The callback is always sent to the main thread through ProxyToMain, and it receives null
        /// when the database is unavailable or Select fails, so callers treat null as a cache miss.
        /// </summary>
        public virtual void GetFromOffline (ObjectKey key, Action<ObjectModel> callback)
        {
            Conditions.CheckNotNull (callback, "callback");

            if (!object_database.IsAvailable) {
                ThreadAssist.ProxyToMain (() => callback(null));
                return;
            }

            ThreadAssist.InvokeOffMainThread (() => {
                object_database.Select (key, (model, exception) => {
                    if (exception != null) {
                        Log.Error (TAG, exception, "ObjectDatabase.Select({0}) threw an exception", key);
                        ThreadAssist.ProxyToMain (() => callback (null));
                        return;
                    }

                    // Every model read from disk also refreshes the root-key cache, keeping it in
                    // step with what the database holds.
                    CacheKeyToCollectionKey (model);

                    ThreadAssist.ProxyToMain (() => callback (model));
                });
            });
        }

        public virtual void StoreOffline (ObjectModel model, Action<bool> completedCallback = null)
        {
            StoreOffline (new ObjectModel[] { model }, completedCallback);
        }

        /// <summary>
        /// Completes with false when the database is unavailable or any model cannot be stored, and
        /// otherwise with true only when Insert reports no exception.
        /// </summary>
        public virtual void StoreOffline (IEnumerable<ObjectModel> models, Action<bool> completedCallback = null)
        {
            Conditions.CheckNotNull (models, "models");

            if (!object_database.IsAvailable) {
                ThreadAssist.ProxyToMainIfNotNull (completedCallback, callback => callback(false));
                return;
            }

            foreach (ObjectModel model in models) {
                CacheKeyToCollectionKey (model);
            }

            var toBeInserted = new List<ObjectModel>(models);

            // Track is excluded even though it is a Source, so only container sources such as
            // albums or playlists add their tracks to the insert.
            var sources = models.Where (model => model is Source && !(model is Track)).Cast<Source> ();
            foreach (var source in sources) {
                // Tracks are stored with their source only when they are loaded, error-free and
                // fully inflated, so a partly loaded track list is never written.
                if (!source.HasLoadedTracks || source.Tracks.HasErrors || !source.Tracks.IsFullyInflated) {
                    continue;
                }

                toBeInserted.AddRange (source.Tracks.Cast<ObjectModel> ());
            }

            // All-or-nothing check: for an album plus 12 tracks where one track cannot be stored
            // offline, nothing is inserted and the callback gets false.
            if (toBeInserted.Any (model => !object_database.CanStoreModelOffline (model))) {
                ThreadAssist.ProxyToMainIfNotNull (completedCallback, callback => callback (false));
                return;
            }

            ThreadAssist.InvokeOffMainThread (() => {
                object_database.Insert (toBeInserted, exception => {
                    if (exception != null) {
                        Log.Error (TAG, exception, "IObjectDatabase.Insert<IEnumerable> threw an exception");
                    }

                    ThreadAssist.ProxyToMainIfNotNull (completedCallback, callback => callback (exception == null));
                });
            });
        }

        /// <summary>
        /// Deletes synchronously on the calling thread; exceptions are logged and swallowed, so
        /// callers cannot tell a failed delete from a successful one.
        /// </summary>
        public virtual void RemoveOffline (ObjectKey key)
        {
            if (!object_database.IsAvailable) {
                return;
            }

            try {
                object_database.Delete (key);
            } catch (Exception e) {
                Log.Error (TAG, e, "ObjectDatabase.Delete({0}) threw an exception", key);
            }
        }

        /// <summary>
        /// Returns false both when the key is absent and when the database is unavailable or
        /// throws.
        /// </summary>
        public virtual bool HaveOffline (ObjectKey key)
        {
            try {
                return object_database.IsAvailable && object_database.Exists (key);
            } catch (Exception e) {
                Log.Error (TAG, e, "ObjectDatabase.Exists({0}) threw an exception", key);
                return false;
            }
        }

        public virtual void UpdateSourcePlayableOffline (ObjectKey key)
        {
            UpdateSourcePlayableOffline(new ObjectKey[] { key });
        }

        /// <summary>
        /// Loads the sources with PreferCache first, so the playable update only runs on the
        /// in-memory or offline copies once every key loaded without errors.
        /// </summary>
        public virtual void UpdateSourcePlayableOffline (IEnumerable<ObjectKey> keys)
        {
            Get<Source> (keys, list => {
                if (list != null && !list.HasErrors) {
                    UpdateSourcePlayableOffline (list);
                } else {
                    Log.Warning (TAG, "Get failed to load keys {0}", String.Join (", ", keys));
                }
            }, ObjectModelLoadBehavior.PreferCache);
        }

        public virtual void UpdateSourcePlayableOffline (Source source)
        {
            UpdateSourcePlayableOffline (new Source[] { source });
        }

        /// <summary>
        /// For each source: clear its playable flag, update the legacy indexes, clear the flag on
        /// its in-memory root object, then spread the change to the parent album or to the current
        /// user's playlists.
        /// </summary>
        public virtual void UpdateSourcePlayableOffline (IEnumerable<Source> sources)
        {
            foreach (Source source in sources) {
                // Invalidate the playable flag, the database will set it again clientside
                source.InvalidateOfflinePlayable ();

                // Index when we marked the source playable
                LegacyUpdateIndexes(source);

                // If the source is a collection object, try to find its root in case
                // we have a playable version of it downloaded (tracks will only be
                // populated in the version with the most tracks)
                if (source is AlbumFromCollection || source is ArtistFromCollection) {
                    // Only a root instance already held by ModelFactory is touched; nothing is
                    // loaded here for the root key.
                    var type_source_key = ModelFactory.GetInstance<Source> (source.RootObjectKey);
                    if (type_source_key != null) {
                        type_source_key.InvalidateOfflinePlayable ();
                    }
                }

                if (source is Track) {
                    var track = source as Track;
                    var album_key = track.AlbumKey;
                    if (album_key != ObjectKey.Empty) {
                        // Goes through the key overload, so the album is loaded asynchronously and
                        // refreshed after this loop returns.
                        UpdateSourcePlayableOffline (album_key);
                    }
                } else if (source is Playlist) {
                    var user = Session.CurrentUser;
                    if (user != null) {
                        user.Playlists.Invalidate ();
                    }
                }
            }
        }

        /// <summary>
        /// Chooses one load path in order: an invalidated key with the service reachable goes
        /// online whatever the behavior; a loaded, error-free in-memory model is returned unless
        /// OnlineOnly; any other non-OnlineOnly request tries offline first; OnlineOnly goes
        /// online.
        /// </summary>
        private void Get<T>(ObjectKey key, Action<ErrorReason, T> callback, ObjectModelLoadBehavior behavior = ObjectModelLoadBehavior.PreferCache)
            where T : ObjectModel
        {
            Conditions.CheckNotNull (callback, "callback");

            // An empty key is rejected with InvalidArguments before any lookup, and in that case
            // no metric is recorded.
            if (String.IsNullOrEmpty ((string) key)) {
                Log.Error (TAG, "Get was called with an empty or null key!");
                ThreadAssist.ProxyToMain (() => callback (ErrorReason.InvalidArguments, null));
                return;
            }

            bool cachedModelLoaded = false;
            bool hasInstance = false;
            bool modelInvalidated = false;

            modelInvalidated = !IsModelValid (key);

            T model = ModelFactory.GetInstance<T> (key);

            if (model != null) {
                hasInstance = true;
                cachedModelLoaded = (model.IsLoaded && !model.HasErrors);
                // StartLoading marks an existing instance as loading before the path is chosen; in
                // the cached branch DoneLoading ends it on the main thread.
                model.StartLoading ();
            }

            // Regardless of user's ModelLoadBehaviour, is we know we've been invalidated,
            // we don't have a choice but to attempt (or queue it up)
            if (modelInvalidated && Session.IsSelbevioServiceAccessible) {
                TryLoadFromOnline (key, callback);
            }

            // If the instance in memory is already loaded, use it and early out
            else if (cachedModelLoaded && behavior != ObjectModelLoadBehavior.OnlineOnly) {
                ThreadAssist.ProxyToMain (() => {
                    if (hasInstance) {
                        model.DoneLoading (!model.HasErrors);
                    }
                    callback (ErrorReason.None, model);
                });
            }

            // Otherwise we're going to attempt to load the offline object,
            // falling back to online unless the load is OfflineOnly
            else if (behavior != ObjectModelLoadBehavior.OnlineOnly) {
                TryLoadFromOffline (key, callback, behavior);
            }

            // Or, if they specified in the behaviour that it should ONLY be loaded online, or we don't have it offline.
            else if (behavior == ObjectModelLoadBehavior.OnlineOnly) {
                TryLoadFromOnline (key, callback);
            }

            // Still couldn't load the model? That's an error!
            else {
                Log.Error (TAG, "Could not load {0}", key);
                ThreadAssist.ProxyToMain (() => callback(ErrorReason.NotInCache, null));
            }

            // Recorded when the load is started, not when it finishes, since every branch above
            // completes asynchronously.
            Session.Metrics.ModelRequested (key);
        }

        /// <summary>
        /// A stored model of another type than T counts as a miss; the call falls back online
        /// unless the behavior is OfflineOnly, in which case the callback gets Database and null.
        /// </summary>
        private void TryLoadFromOffline<T>(ObjectKey key, Action<ErrorReason, T> callback, ObjectModelLoadBehavior behavior) where T : ObjectModel
        {
            GetFromOffline (key, (o) => {
                ThreadAssist.AssertInMainThread ();

                T model = o as T;
                if (model != null) {
                    Session.Metrics.CacheHitOnModel (key);
                    callback (ErrorReason.None, model);
                    return;
                }

                if (behavior != ObjectModelLoadBehavior.OfflineOnly) {
                    TryLoadFromOnline (key, callback);
                    return;
                }

                callback (ErrorReason.Database, null);
            });
        }

        /// <summary>
        /// On success the key is cleared from the invalidated set and the model is written offline
        /// before the caller is called back; on failure the callback still runs, with the error and
        /// whatever model came back.
        /// </summary>
        private void TryLoadFromOnline<T>(ObjectKey key, Action<ErrorReason, T> callback) where T : ObjectModel
        {
            GetRemote<T>(key, (ErrorReason error, T o) => {
                T model = o;

                if (error == ErrorReason.None && model != null) {
                    lock (invalidated_keys) {
                        // Mark this model as no longer being in an invalid state
                        invalidated_keys.Remove(key);
                    }

                    // Store it in the cache
                    StoreOffline (model);
                }

                callback (error, model);
            });
        }

        // New version which calls the callback even if an error has occured
        public virtual void Get<T> (ObjectKey key, Action<T> callback, ObjectModelLoadBehavior behavior = ObjectModelLoadBehavior.PreferCache)
            where T : ObjectModel
        {
            Conditions.CheckNotNull (callback, "callback");

            Action<ErrorReason, T> callback_wrapper = (ErrorReason success, T model) => callback(model);
            Get<T>(key, callback_wrapper, behavior);
        }

        /// <summary>
        /// One queued online request: the key and the callback that OnProcessKeys calls for it.
        /// </summary>
        private struct QueuedObjectRequestParams
        {
            public ObjectKey ObjectKey { get; set; }

            public Action<ErrorReason, ObjectModel> CompleteCallback { get; set; }
        }

        /// <summary>
        /// Returns the ListModel at once and fills it in the background; the Loaded handler removes
        /// itself, so the optional callback runs only once.
        /// </summary>
        [ConsoleClientCommand]
        public virtual ListModel<T> Get<T>(IEnumerable<ObjectKey> keys, Action<ListModel<T>> callback = null, ObjectModelLoadBehavior behavior = ObjectModelLoadBehavior.PreferCache)
            where T : ObjectModel
        {
            ListModel<T> model = new ListModel<T> (keys);
            EventHandler<ModelLoadedEventArgs> loaded = null;
            loaded = (o, e) => {
                model.Loaded -= loaded;

                if (callback != null) {
                    callback(model);
                }
            };

            model.Loaded += loaded;

            // Empty key lists and OnlineOnly finish without loading any key, reporting success
            // only as far as the list is already fully inflated.
            if (model.Count == 0 || behavior == ObjectModelLoadBehavior.OnlineOnly) {
                ThreadAssist.ProxyToMainAlways(() => model.DoneLoading(model.IsFullyInflated));
                return model;
            }

            if (model.IsFullyInflated && behavior != ObjectModelLoadBehavior.OnlineOnly) {
                ThreadAssist.ProxyToMainAlways(() => model.DoneLoading(true));
                return model;
            }

            // Each key is loaded through the single-key Get on a thread-pool thread; the counters
            // below are updated from the per-key callbacks.
            ThreadAssist.SpawnThreadPool (() => {
                var keys_from_list = keys.ToList ();

                bool any_model_has_errors = false;
                int models_loaded = 0;
                // Counts down from the number of keys, duplicates included, so DoneLoading runs
                // once, after the last callback.
                int processed_count = keys_from_list.Count;
                ErrorReason all_errors = ErrorReason.None;

                foreach (var k in keys_from_list) {
                    Get<T> (k, (error, o) => {
                        processed_count--;

                        if (o != null) {
                            any_model_has_errors |= o.HasErrors;
                            models_loaded++;
                        }

                        all_errors |= error;

                        // Success rule traced: with 3 keys where 2 load and 1 gives NotInCache,
                        // the first test passes because models_loaded is 2 and success stays true;
                        // if all 3 give NotInCache with null it is false; any Database or
                        // WebService flag, or any model with errors, also makes it false.
                        if (processed_count == 0) {
                            bool success = true;

                            if (models_loaded == 0 && all_errors.HasFlag(ErrorReason.NotInCache)) {
                                success = false;
                            }

                            if (success) {
                                if (all_errors.HasFlag(ErrorReason.Database) || all_errors.HasFlag(ErrorReason.WebService)) {
                                    success = false;
                                }
                            }

                            if (any_model_has_errors) {
                                success = false;
                            }

                            ThreadAssist.ProxyToMainAlways(() => model.DoneLoading(success));
                        }
                    }, behavior);
                }
            });
            return model;
        }

        /// <summary>
        /// Returns the web service's list directly; unlike the single-key paths it neither stores
        /// results offline nor clears invalidated keys.
        /// </summary>
        public virtual ListModel<T> GetRemote<T>(IEnumerable<ObjectKey> keys, string extras) where T : ObjectModel
        {
            return SelbevioServices.WebService.Get<T> (keys, extras, null);
        }

        /// <summary>
        /// Stores and clears invalidation only on a successful non-null result, but always calls
        /// resultCallback, passing null or a partial result on failure.
        /// </summary>
        public virtual void GetRemoteWithExtras<T>(TypedObjectKey tk, Hyena.Json.JsonArray extras, Action<T> resultCallback) where T : ObjectModel
        {
            SelbevioServices.WebService.GetWithJsonExtras<T>(tk.Type, tk.Key, extras, (SelbevioResult<T> result) => {
                if (result.Success && result.Result != null) {
                    lock (invalidated_keys) {
                        // Mark this model as no longer being in an invalid state
                        invalidated_keys.Remove(tk.Key);
                    }

                    // Store it in the offline cache
                    StoreOffline(result.Result);
                }

                resultCallback(result.Result);
            });
        }

        /// <summary>
        /// The wrapped callback casts to T, so a model of another type arrives as null with the
        /// original error reason.
        /// </summary>
        private void GetRemote<T>(ObjectKey key, Action<ErrorReason, T> callback) where T : ObjectModel
        {
            var request = new QueuedObjectRequestParams ();
            request.ObjectKey = key;
            request.CompleteCallback = (success, o) => callback(success, o as T);
            key_processing_queue.Enqueue (request);
        }

        /// <summary>
        /// Flags values, so the list loader can OR the reasons from many keys together, for example
        /// Database and WebService combine to 9.
        /// </summary>
        [Flags]
        private enum ErrorReason
        {
            None = 0,
            Database = 1 << 0,
            InvalidArguments = 1 << 1,
            NotInCache = 1 << 2,
            WebService = 1 << 3
        }

        // If the Action resultCallback is null, count as fire-and-forget
        public void GetWithExtras<T>(TypedObjectKey key, Hyena.Json.JsonArray extras, Action<T> resultCallback) where T : ObjectModel
        {
            Action<T> wrappedCallback = (T result) => {
                if (resultCallback != null) {
                    resultCallback(result);
                }

                if (result != null) {
                    StoreOffline(result);
                }
            };

            // We're gonna try to do this in a kind of dirty way since we don't have or use enough metadata here
            // to throw it at the DB abstraction, first we'll check if we have the object in the cache
            Get<T>(key.Key, (errorReason, requestedModel) => {
                // If we don't have the object, make the request, if no error, cache it
                if (requestedModel == null) {
                    ModelFactory.LoadWithJsonExtras<T>(key.Type, key.Key, extras, wrappedCallback);
                }

                // if we DO have the object, only request the extra infos and store it again
                else {
                    ModelFactory.LoadAdditionalExtras<T>(key, extras, wrappedCallback);
                }
            }, ObjectModelLoadBehavior.OfflineOnly);
        }

        /// <summary>
        /// Converts each extra name into its JSON object with SelbevioService.GetExtraJsonObject
        /// and defers to the JsonArray overload.
        /// </summary>
        public void GetWithExtras<T>(TypedObjectKey key, IEnumerable<string> extras, Action<T> resultCallback) where T : ObjectModel
        {
            var extras_array = new Hyena.Json.JsonArray ();
            foreach (string extra in extras) {
                extras_array.Add (SelbevioService.GetExtraJsonObject(extra));
            }

            GetWithExtras<T>(key, extras_array, resultCallback);
        }

        /// <summary>
        /// Drains one batch from the queue and answers every request in it with a single web
        /// service call; a null batch means there is nothing to do.
        /// </summary>
        private void OnProcessKeys(object sender)
        {
            var batch = key_processing_queue.DequeueBatch ();
            if (batch == null) {
                return;
            }

            Dictionary<ObjectKey, Action<ErrorReason, ObjectModel>> callback_map = new Dictionary<ObjectKey,Action<ErrorReason,ObjectModel>> ();
            foreach (var request in batch) {
                // Duplicate keys in one batch combine their callbacks, so every caller asking
                // for the same key in the same batch is called back.
                Action<ErrorReason, ObjectModel> existing_callback;
                // When the key is new, TryGetValue leaves existing_callback null, and adding a
                // delegate to null yields that delegate alone.
                callback_map.TryGetValue (request.ObjectKey, out existing_callback);
                callback_map[request.ObjectKey] = existing_callback + request.CompleteCallback;
            }

            // Make the request
            SelbevioServices.WebService.Get<ObjectModel> (callback_map.Keys, null, result => {
                if (result.Success) {
                    foreach (ObjectKey key in callback_map.Keys) {
                        ObjectModel cache_model = ModelFactory.GetInstance<ObjectModel> (key);

                        if (cache_model != null) {
                            callback_map[key](ErrorReason.None, cache_model);
                        } else {
                            Log.Error (TAG, "Unable to store {0}. No instance in the modelfactory cache.", key);
                            if (callback_map.ContainsKey(key)) {
                                callback_map[key](ErrorReason.NotInCache, null);
                            }
                        }
                    }

                // Failure, fire all of the callbacks with null
                } else {
                    Log.Warning (TAG, result.Exception, "Failed to load models");
                    foreach (ObjectKey key in callback_map.Keys) {
                        callback_map[key](ErrorReason.WebService, null);
                    }
                }
            });

            // If requests remain after this batch, another pass is scheduled off the main thread
            // after a 50 ms debounce; passing the previous handle to Debounce leaves only one pass
            // pending.
            if (key_processing_queue.Count > 0) {
                lock (on_process_keys_lock) {
                    on_process_keys_debounced = Future.Debounce (on_process_keys_debounced, TimeSpan.FromMilliseconds (50), () => {
                        // The handle is cleared before the re-run so that pass can schedule the
                        // next one.
                        on_process_keys_debounced = null;
                        OnProcessKeys (sender);
                    }, ThreadAssist.InvokeOffMainThread);
                }
            }
        }

        /// <summary>
        /// Calls back only after the source's track list has finished loading; tries the in-memory
        /// instance when allowCached is set, then the offline copy, then the web service, and gives
        /// null when none yields a source.
        /// </summary>
        public virtual void GetSource<T>(ObjectKey key, Action<T> callback, bool allowCached = false) where T : Source
        {
            Action<T> loadTracks = source => {
                if (source == null || source.Tracks == null) {
                    callback(source);
                    return;
                }

                source.Tracks.NotifyOnLoaded((o, e) => callback(source));
            };

            bool invalidated = false;

            // invalidated is only computed here, so with allowCached false it stays false and the
            // offline copy is read even for an invalidated key.
            if (allowCached) {
                T source_from_gmf = ModelFactory.GetInstance<T>(key);
                if (source_from_gmf != null) {
                    lock (invalidated_keys) {
                        invalidated = invalidated_keys.Contains(key);
                    }
                }

                // A cached instance without TrackKeys is not used, since its tracks could not be
                // loaded.
                if (source_from_gmf != null && source_from_gmf.TrackKeys != null && !invalidated) {
                    loadTracks(source_from_gmf);
                    return;
                }
            }

            Action get_source_online_if_possible = () => {
                if (Session.IsSelbevioServiceAccessible) {
                    SelbevioServices.WebService.GetSource(key, (SelbevioResult<Syroza.Selbevio.Data.Source> result) => {
                        if (result.Success && result.Result != null) {
                            // A source of another type than T becomes null through the cast, and
                            // loadTracks then calls back with null.
                            loadTracks(result.Result as T);
                        } else {
                            callback(null);
                        }
                    });
                } else {
                    callback(null);
                }
            };

            if (!invalidated) {
                // An invalidated key skips the offline copy and goes straight online, since the
                // stored copy is known to be stale.
                GetFromOffline(key, (offline_model) => {
                    var src = offline_model as T;

                    if (src != null && src.TrackKeys != null) {
                        // If we have it offline, great! Use tracks from the offline copy if we have them
                        loadTracks (src);
                    } else {
                        // Try and get it online too, only do this if we don't have it on the db... otherwise we're going online to get data that already exists.
                        // This could happen on a playlist for example, where the offline copy doesn't have tracks, but the online one would.  But!
                        // We already have the playlist offline with the tracks, so no need.
                        get_source_online_if_possible();
                    }
                });
            } else {
                get_source_online_if_possible();
            }
        }

        /// <summary>
        /// Plain ModelFactory lookup with no loading; returns null when no instance is held in
        /// memory.
        /// </summary>
        public T GetWeakInstance<T>(ObjectKey key) where T : ObjectModel
        {
            return Syroza.Selbevio.Data.Models.ModelFactory.GetInstance<T>(key);
        }

        /// <summary>
        /// Like GetWeakInstance, but an instance with errors is reported as null.
        /// </summary>
        public T GetCheckedInstance<T>(ObjectKey key) where T : ObjectModel
        {
            T weak_ref = GetWeakInstance<T>(key);
            return (weak_ref != null && !weak_ref.HasErrors) ? weak_ref : null;
        }

        /// <summary>
        /// Returns an empty list without a database, throws when its Queries lacks the internal
        /// query interface, and falls back to the track's album key alone when no parent is found.
        /// </summary>
        IEnumerable<ObjectKey> IObjectModelsInternal.GetParentKeysForTrack(Track track)
        {
            if (!object_database.IsAvailable) {
                return new List<ObjectKey>();
            }

            // This shouldn't ever occur in practice, but we want to make it an
            // error to at least enticate bug hunters
            var invariant_object_database = object_database.Queries as IObjectModelQueriesInternal;
            if (invariant_object_database == null) {
                throw new NotSupportedException ("object_database.Queries does not implement IObjectModelQueriesInternal");
            }

            var parent_keys = invariant_object_database.GetParentKeysForTrack (track);
            // Count() enumerates the whole query result just to test for emptiness.
            if (parent_keys.Count () == 0) {
                return new List<ObjectKey> { track.AlbumKey };
            }

            return parent_keys;
        }

        /// <summary>
        /// Marks the key so the next Get goes online first; adding a key twice is harmless since
        /// the set ignores duplicates.
        /// </summary>
        public void InvalidateModel(ObjectKey key)
        {
            lock (invalidated_keys) {
                invalidated_keys.Add(key);
            }
        }

        /// <summary>
        /// Takes the same lock as every other access to the set, so it never reads it while another
        /// thread is changing it.
        /// </summary>
        public bool IsModelValid (ObjectKey key)
        {
            lock (invalidated_keys) {
                return !invalidated_keys.Contains (key);
            }
        }

        /*
         * Whenever the ObjectDatabase stores an object, there's a possibility to
         * use the provided model's object key to store the object under a different
         * key.  This allows you to ensure a given object key can only have
         * a single object (happens with Albums now that the web service returns
         * slightly different objects when you query for A1234 vs 1234)
         */
        private void CacheKeyToCollectionKey(IEnumerable<ObjectModel> models)
        {
            // Monitor locks are reentrant, so the single-model overload taking the same lock
            // inside this loop does not deadlock.
            lock (keys_to_collection_keys_cache) {
                foreach (var model in models) {
                    CacheKeyToCollectionKey (model);
                }
            }
        }

        /// <summary>
        /// A later model with the same RootObjectKey overwrites the earlier mapping, so the cache
        /// keeps the last ObjectKey seen for each root.
        /// </summary>
        private void CacheKeyToCollectionKey (ObjectModel model)
        {
            // Null models won't go into the cache, there's no key to store with,
            // and if the key for the object matches the object key, no point in
            // caching it
            if (model == null || model.ObjectKey == model.RootObjectKey) {
                return;
            }

            lock (keys_to_collection_keys_cache) {
                keys_to_collection_keys_cache[model.RootObjectKey] = model.ObjectKey;
            }
        }

        #region BSON ObjectDatabase Index Hack

        /// <summary>
        /// The type check against BsonObjectDatabase runs once and is cached in the fields below,
        /// while Indexes is read again on every call.
        /// </summary>
        public bool IsLegacyUpdateIndexesRequired {
            get {
                if (!checked_for_bson_db) {
                    bson_db = object_database as BsonObjectDatabase;
                    checked_for_bson_db = true;
                }

                return bson_db != null && bson_db.Indexes != null;
            }
        }

        /// <summary>
        /// Assumes bson_db is non-null, so callers must check IsLegacyUpdateIndexesRequired first;
        /// a failure is logged per model, so one bad model does not stop a batch.
        /// </summary>
        private void LegacyUpdateIndexesUnchecked(ObjectModel model)
        {
            if (model != null) {
                try {
                    bson_db.Indexes.UpdateAll(model);
                } catch (Exception ex) {
                    Hyena.Log.Error ("ObjectModels", ex, "Error updating indexes with loaded object model {0}", model.ObjectKey);
                }
            } else {
                Hyena.Log.Warning ("ObjectModels", "Not updating indexes due to unexpected null model");
            }
        }

        public void LegacyUpdateIndexes(ObjectModel model)
        {
            if (!IsLegacyUpdateIndexesRequired) {
                return;
            }

            LegacyUpdateIndexesUnchecked(model);
        }

        public void LegacyUpdateIndexes(IEnumerable<ObjectModel> models)
        {
            if (!IsLegacyUpdateIndexesRequired) {
                return;
            }

            foreach (var model in models) {
                LegacyUpdateIndexesUnchecked(model);
            }
        }

        /// <summary>
        /// Filled in lazily by IsLegacyUpdateIndexesRequired on its first read.
        /// </summary>
        private bool checked_for_bson_db;
        private BsonObjectDatabase bson_db;

        #endregion
    }
}
