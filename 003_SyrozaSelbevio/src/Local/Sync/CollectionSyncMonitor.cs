/*
 * Works out which object keys should be synced offline by comparing a key list from the server
 * with the keys already synced locally, and reports additions, removals and changes through
 * SyncStateChanged. Check picks the web call by subscription: plus subscribers request the
 * "limitedDownloads" set, and everyone else refreshes the collection if needed and requests the
 * offline keys. Both calls pass the last server timestamp. The shared result handler gets the
 * local keys through the injected callback and computes the diff on a thread-pool thread. The new
 * timestamp and the event are then handed to the main thread. DeferCheck debounces requests over
 * 30 seconds and gathers their completion callbacks so they run together.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.Local.Sync
{
    public class CollectionSyncMonitor
    {
        const string TAG = "CollectionSyncMonitor";

        /// <summary>
        /// Debounce window for DeferCheck, so a burst of calls leads to one Check.
        /// </summary>
        static readonly TimeSpan CHECK_DEFERRAL_TIME = TimeSpan.FromSeconds (30);

        public delegate void SyncMonitorHandler (IEnumerable<ObjectKey> added, IEnumerable<ObjectKey> removed, IEnumerable<ObjectKey> changed);
        
        /// <summary>
        /// Provided by the owner and called with a continuation that receives the keys currently
        /// synced; the continuation queues its work to the thread pool rather than running on the
        /// caller's thread.
        /// </summary>
        Action<Action<IEnumerable<ObjectKey>>> get_already_synced;

        /// <summary>
        /// Server timestamp sent with every request; each successful response replaces it with its
        /// "timestamp" field, or 0 when that field is absent.
        /// </summary>
        long last_sync_timestamp;
        /// <summary>
        /// Local wall-clock time of the last successful check, seeded from the session's
        /// seconds-since-epoch value and converted to local time.
        /// </summary>
        DateTime last_sync_check_time;
        
        ICancelable deferred_check_timer;
        /// <summary>
        /// Completion callbacks from DeferCheck build up here until the debounced check finishes;
        /// then each one gets the same outcome and the list is emptied.
        /// </summary>
        List<Action<bool>> deferred_check_callbacks;

        public CollectionSyncMonitor (Action<Action<IEnumerable<ObjectKey>>> getAlreadySyncedKeys)
        {               
            get_already_synced = getAlreadySyncedKeys;

            last_sync_timestamp = Session.LastSyncTimestamp;
            last_sync_check_time = Session.LastSyncCheckTimestamp.FromSecondsSinceEpoch ().ToLocalTime ();

            deferred_check_callbacks = new List<Action<bool>> ();
        }

        public event SyncMonitorHandler SyncStateChanged;

        public DateTime LastSyncTime {
            get { return last_sync_check_time; }
        }

        public long LastSyncServerTimestamp {
            get { return last_sync_timestamp; }
        }

        public void OnCollectionChanged ()
        {
        }

        public void DeferCheck (Action<bool> completeCallback = null)
        {
            if (completeCallback != null) {
              deferred_check_callbacks.Add (completeCallback);
            }

            // The previous timer is passed back to Future.Debounce along with the window, and the
            // check is dispatched through ThreadAssist.ProxyToMain.
            deferred_check_timer = Future.Debounce (deferred_check_timer, CHECK_DEFERRAL_TIME, () => {
                Check (OnDeferredCheckCallback);
            }, ThreadAssist.ProxyToMain);
        }

        /// <summary>
        /// Runs every queued callback with the check's outcome, then clears the list and the timer
        /// reference so the next DeferCheck starts fresh.
        /// </summary>
        void OnDeferredCheckCallback (bool state)
        {
            foreach (var action in deferred_check_callbacks) {
              action (state);
            }
            deferred_check_callbacks.Clear ();
            deferred_check_timer = null;
        }

        public void Check (Action<bool> completeCallback = null)
        {
            // Used by both web calls; a null Result counts as failure and reports false to the
            // callback.
            var callback = new SelbevioResultCallback<JsonObject> (result => {
                var data = result.Result;
                    
                if (data != null) {
                    get_already_synced (synced_keys => {
                        ThreadPool.QueueUserWorkItem (state => {
                            var synced = new HashSet<ObjectKey> (synced_keys);
                            var synctoo = new HashSet<ObjectKey> ();
                            // Plus subscribers take the target set from the "keys" array and
                            // everyone else from "offline".
                            if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                                foreach (string key in (JsonArray)data["keys"]) {
                                    synctoo.Add (new ObjectKey (key));
                                }
                            } else {
                                foreach (string key in (JsonArray)data["offline"]) {
                                    synctoo.Add (new ObjectKey (key));
                                }
                            }
                            
                            // The copy must happen before synctoo is reduced. Example: synced
                            // {A,B} and server {B,C} give unsyncs {A} and synctoo {C}.
                            var unsyncs = new HashSet<ObjectKey> (synced);
                            unsyncs.ExceptWith (synctoo);
                            synctoo.ExceptWith (synced);

                            var changed = new List<ObjectKey> ();
                            // Signed-in non-subscribers take changed from the server's "changed"
                            // array; otherwise changed is just the newly added keys.
                            if (Session.CurrentUser != null && !Session.CurrentUser.IsPlusSubscriber) {
                                foreach (string key in (JsonArray)data["changed"]) {
                                    changed.Add (new ObjectKey (key));
                                }
                            } else {
                                foreach (var key in synctoo) {
                                    changed.Add (key);
                                }
                                
                            }

                            // The timestamp is stored before the event is raised, and each step is
                            // posted to the main thread in order.
                            SetLastSynced (data.GetValueOrFallback<long> (0, "timestamp"));

                            Log.Info (TAG, "Should sync: {0}, Unsync: {1}, Changed: {2}",
                                string.Join (", ", synctoo),
                                string.Join (", ", unsyncs),
                                string.Join (", ", changed));

                            OnSyncStateChanged (synctoo, unsyncs, changed);
                            
                            if (completeCallback != null) {
                                ThreadAssist.ProxyToMain (() => {
                                    completeCallback (true);
                                });
                            }
                        });
                    });
                } else {
                    Log.Warning (TAG, "Failed to get offline sync keys");
                    if (completeCallback != null) {
                        ThreadAssist.ProxyToMain (() => {
                            completeCallback (false);
                        });
                    }
                }
            });

            if (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber) {
                Log.Info (TAG, "About to call GetKeysInSet for LimitedDownloads with last_sync_timestamp: {0}", last_sync_timestamp);
                SelbevioServices.WebService.GetKeysInSet (callback, "limitedDownloads", last_sync_timestamp);
            } else {
                // Only non-subscribers refresh the collection before the offline-keys request.
                if (Session.CurrentUser != null) {
                    Session.CurrentUser.Collection.RefreshIfNeeded (false);
                }
                SelbevioServices.WebService.GetOfflineKeysForSync (callback, last_sync_timestamp);
            }
        }

        void SetLastSynced (long timestamp)
        {
            // Calls from other threads re-enter on the main thread, so these fields and
            // Session.LastSyncCheckTimestamp are written only there.
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (() => SetLastSynced (timestamp));
                return;
            }

            Log.Info (TAG, "SetLastSynced: {0}", timestamp);
            last_sync_timestamp = timestamp;
            last_sync_check_time = DateTime.Now;
            // Persisted as seconds since epoch, the same form the constructor reads back.
            Session.LastSyncCheckTimestamp = last_sync_check_time.ToSecondsSinceEpoch ();
        }

        void OnSyncStateChanged (IEnumerable<ObjectKey> added, IEnumerable<ObjectKey> removed, IEnumerable<ObjectKey> changed)
        {
            // Re-posted to the main thread so subscribers always run there; the handler is copied
            // into a local before the null check.
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (() => OnSyncStateChanged (added, removed, changed));
                return;
            }

            var handler = SyncStateChanged;
            if (handler != null) {
                handler (added, removed, changed);
            }
        }

    }
}
