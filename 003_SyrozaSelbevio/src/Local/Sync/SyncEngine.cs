/*
 * Runs offline sync as a small state machine. Callers queue object keys with Add, Changed or
 * Remove, and UpdateState picks one of five states from the controller's flags and two shared
 * collections: keys_to_load, the keys whose models must still be fetched, and sync_list, the
 * sources waiting to be synced. The GettingModels and Syncing state objects receive those same
 * collection instances, so whatever they add or remove is what UpdateState sees next. A state
 * reports back through OnStateTransitionCallback. On success UpdateState runs again and may
 * re-enter the same state for the next piece of work; on failure the current source moves to the
 * back and a retry is scheduled with a growing delay. All mutation happens on the main thread, and
 * UpdateState proxies itself there when called from elsewhere.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;

using Syroza.Selbevio.Data;
using Syroza.Data;
using Hyena;
using Hyena.Json;

namespace Syroza.Selbevio.Local.Sync
{
    public class SyncEngine : INotifyPropertyChanged
    {
        const string TAG = "SyncEngine";

        public SyncState State { get { return state; } }
        public event SyncStateChangedHandler SyncStateChanged;
        public delegate void SyncStateChangedHandler(SyncState oldState, SyncState newState);
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            var h = PropertyChanged;
            if (h != null) {
                h(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public Source CurrentSource { get { return sync_list.CurrentSource; } }
        public Data.Models.ListModel<Source> SourcesToSync { get { return sync_list.AlbumsAndPlaylists; } }

        // Returns the union of keys that will be downloaded and keys in the sync_list
        public IEnumerable<ObjectKey> AllKeysToSync { get { return sync_list.RemainingKeysToSync.Union(keys_to_load); } }
        /// <summary>
        /// Counts tracks still to sync plus those already synced, so 30 synced and 90 remaining
        /// give 120, and TotalTracksSynced divided by this gives overall completion.
        /// </summary>
        public int TotalTracks { get { return sync_list.TotalTracksToSync + sync_list.TotalTracksSynced; } }
        public int TotalTracksSynced { get { return sync_list.TotalTracksSynced; } }
        /// <summary>
        /// Reads the progress of whichever state object is current, so the value can jump when the
        /// state changes.
        /// </summary>
        public int Progress { get { return states[state].Progress; } }

        public SyncController Controller { get; private set; }

        /// <summary>
        /// Queues keys for model download, and the set ignores keys that are already queued. With
        /// updateBadges the offline-playable flags of the affected sources are refreshed straight
        /// away instead of waiting for the download.
        /// </summary>
        public void Add(IEnumerable<ObjectKey> keys, bool updateBadges = false)
        {
            ThreadAssist.AssertInMainThread();
            keys_to_load.UnionWith(keys);
            if (updateBadges) {
                objectmodels.UpdateSourcePlayableOffline(keys);
            }
            if (keys.Any()) {
                // Our state might need to change in response to these being added.  E.g. If
                // we're idle, and the user has turned on manual sync mode, then this will kick
                // us into downloading objects and syncing them.
                UpdateState();
            }
        }

        /// <summary>
        /// Removes each key from offline audio, offline model storage, the sync list and the
        /// pending-load set, then refreshes the offline-playable flags for all of the keys in one
        /// call.
        /// </summary>
        public void Remove(IEnumerable<ObjectKey> keys)
        {
            ThreadAssist.AssertInMainThread();
            foreach (var key in keys) {
                audio.RemoveTrack (key);
                objectmodels.RemoveOffline(key);
                sync_list.Remove(key);
                keys_to_load.Remove(key);
            }
            objectmodels.UpdateSourcePlayableOffline(keys);
            if (keys.Any()) {
                // Our state might need to change in response to these being removed.  E.g. If
                // we're idle, and the user has turned off manual sync mode, and then removed objects
                // and that'll make us clear the sync list.
                UpdateState();
            }
        }

        /// <summary>
        /// Re-queues keys even if they were already synced, so the GettingModels state fetches
        /// their models again and re-adds the sources to the sync list.
        /// </summary>
        public void Changed(IEnumerable<ObjectKey> keys)
        {
            ThreadAssist.AssertInMainThread();
            foreach (var key in keys) {
                keys_to_load.Add(key);
            }
            objectmodels.UpdateSourcePlayableOffline(keys);
            if (keys.Any()) {
                // Our state might need to change in response to these being added.  E.g. If
                // we're idle, and the user has turned on manual sync mode, then this will kick
                // us into downloading objects and syncing them.
                UpdateState();
            }
        }

        /// <summary>
        /// Empties both collections but, unlike ClearSyncList, does not call UpdateState, so State
        /// and the current state object stay as they are until something else re-evaluates.
        /// </summary>
        public void Clear()
        {
            sync_list.Clear();
            keys_to_load.Clear();
        }

        public bool WillSyncKey(ObjectKey objectKey) {
            ThreadAssist.AssertInMainThread();
            // A key counts as pending while it is waiting for its model or already sits in the
            // sync list.
            return sync_list.Contains(objectKey) || keys_to_load.Contains(objectKey);
        }

        /// <summary>
        /// Leaves keys_to_load alone, so if loads are pending the following UpdateState still
        /// chooses GettingModels or Waiting.
        /// </summary>
        public void ClearSyncList()
        {
            sync_list.Clear();
            UpdateState();
        }

        /// <summary>
        /// Holds one instance per SyncState, built once in the constructor. SetState and Progress
        /// index into it, so every value UpdateState can choose needs an entry.
        /// </summary>
        Dictionary<SyncState, BaseSyncEngineState> states;

        SyncState state;

        void OnStateTransitionCallback(SyncState callingState, bool success)
        {
            ThreadAssist.AssertInMainThread();
            // Drops late reports from a state that is no longer current, so such a report cannot
            // trigger a transition or add to the failure count.
            if (callingState != state) {
                Log.Warning(TAG, "OnStateTransitionCallback called from state {0}, but current state is {1}", callingState, state);
                return;
            }
                
            // Success resets the backoff and re-evaluates. With sync permitted this often
            // re-enters the same state, e.g. GettingModels stays current while keys_to_load still
            // holds another batch.
            if (success) {
                Log.Info(TAG, "Reseting consecutive_failures to 0");
                consecutive_failures = 0;
                UpdateState();
            } else {
                HandleFailure();
            }

            NotifyPropertyChanged("Progress");
        }

        Source last_current_source;
        /// <summary>
        /// Chooses the state by a fixed priority: Unavailable comes first, pending model loads come
        /// before syncing sources, and the engine goes idle only when both are empty. Permission
        /// only decides between the working state and Waiting.
        /// </summary>
        void UpdateState()
        {
            if (!ThreadAssist.InMainThread) {
                Log.Warning(TAG, "UpdateState called off of main thread. Proxying!");
                ThreadAssist.ProxyToMain(UpdateState);
                return;
            }

            // If sync is turned off completely, the SyncEngine should not do anything
            if (!Controller.SyncPossible) {
                SetState(SyncState.Unavailable);
            } else if (keys_to_load.Count > 0) { // State::Downloading
                SetState(Controller.SyncPermitted ? SyncState.GettingModels : SyncState.Waiting);
            } else if (sync_list.CurrentSource != null) { // State::Syncing
                SetState(Controller.SyncPermitted ? SyncState.Syncing : SyncState.Waiting);
            } else { // State::Idle
                if (sync_list.RemainingKeysToSync.Count > 0 || keys_to_load.Count > 0) {
                    // This shouldn't happen
                    Log.Error(TAG, "HandleIdleState called. Keys to sync: {0}. Keys to load {1}.", sync_list.RemainingKeysToSync.Join(", "), keys_to_load.Join(", "));
                }
                SetState(SyncState.Idle);
            }

            // CurrentSource has no setter, so its change notice is raised here by comparing
            // against the source seen on the previous pass.
            if (last_current_source != sync_list.CurrentSource) {
                last_current_source = sync_list.CurrentSource;
                NotifyPropertyChanged("CurrentSource");
            }
        }

        /// <summary>
        /// The events and OnExit run only on a real change, after listeners are told. OnEnter runs
        /// every time, even when the state stays the same, and states rely on this to take the next
        /// step of their work.
        /// </summary>
        void SetState(SyncState newState)
        {
            var old = state;
            state = newState;

            if (state != old) {
                Log.Info(TAG, "Transitioning from {0} to {1}", old, state);
                var h = SyncStateChanged;
                if (h != null) {
                    h(old, state);
                }
                NotifyPropertyChanged("SyncState");
                states[old].OnExit(newState);
            }

            states[newState].OnEnter(old);
        }


        /// <summary>
        /// Caps the backoff. With a squared delay the cap is reached at the 18th consecutive
        /// failure, since 17² is 289 and 18² is 324.
        /// </summary>
        internal static int MAX_RETRY_TIME = 300; // In seconds (5 minutes)
        int consecutive_failures;
        Hyena.ICancelable retry_timer;
        // Handle failures, by moving on to the next item to sync, and (where applicable) backing off and retrying
        void HandleFailure()
        {
            // A failing source is not retried first: it is marked as no longer syncing and sent to
            // the back of the list, so the other sources get a turn.
            if (state == SyncState.Syncing && CurrentSource != null) {
                CurrentSource.IsSyncing = false;
                sync_list.MoveCurrentSourceToEnd();
            }
            // Only one retry is pending at a time, because a new failure cancels the older timer.
            if (retry_timer != null) {
                retry_timer.Cancel();
            }

            // The delay grows with the square of the failure count: 1s, 4s, 9s, 16s and so on, up
            // to MAX_RETRY_TIME. The count is reset only by a success callback.
            int countdown = Math.Min((int)Math.Pow(++consecutive_failures, 2), MAX_RETRY_TIME);
            Log.Info(TAG, "Consecutive Failures: {0}, Retry Time: {1}, Current source Uri: {2}",
                consecutive_failures, countdown, CurrentSource != null ? CurrentSource.ShortUriString : "null");
            if (countdown > 0) {
                Log.Info(TAG, "Failed. Retrying in {0}s.", countdown);
                // The retry runs UpdateState through ThreadAssist.ProxyToMain. It picks the state
                // afresh from the collections and controller at that time and does not resume the
                // failed step.
                retry_timer = Future.ScheduleOnce(TimeSpan.FromSeconds(countdown), () => {
                    Log.Info(TAG, "Retrying...");
                    UpdateState();
            }, ThreadAssist.ProxyToMain);
        } else {
                UpdateState();
            }
        }

        /// <summary>
        /// Ignores progress from a state that is not current, so a stale operation cannot move the
        /// shown value.
        /// </summary>
        void OnStateProgress(SyncState state, int progress)
        {
            if (state == State) {
            NotifyPropertyChanged("Progress");
        }
        }

        internal SyncEngine(SyncController controller, IObjectModelsInternal objectmodels, IOfflineAudio audio, IImages images)
        {
            this.objectmodels = objectmodels;
            this.audio = audio;
            Controller = controller;

            // Every controller update re-runs state selection, so SyncPossible and SyncPermitted
            // are read again.
            controller.Updated += UpdateState;

            // keys_to_load and sync_list are field initializers, so they already exist at this
            // point, and these same instances go to the GettingModels and Syncing states.
            states = new Dictionary<SyncState, BaseSyncEngineState>() {
                { SyncState.Unavailable, new SyncEngineStateUnavailable(OnStateTransitionCallback) },
                { SyncState.Idle, new SyncEngineStateIdle(Controller, OnStateTransitionCallback) },
                { SyncState.Waiting, new SyncEngineStateWaiting(OnStateTransitionCallback) },
                { SyncState.GettingModels, new SyncEngineStateGettingModels(Controller, keys_to_load, sync_list, objectmodels, images, audio, OnStateTransitionCallback) },
                { SyncState.Syncing, new SyncEngineStateSyncing(Controller, sync_list, objectmodels, images, audio, OnStateTransitionCallback) },
            };
            // The engine listens for progress updates from these two states only.
            states[SyncState.GettingModels].OnProgress += OnStateProgress;
            states[SyncState.Syncing].OnProgress += OnStateProgress;

            // Picks the initial state and calls its OnEnter before the constructor returns.
            UpdateState();
        }

        private HashSet<ObjectKey> keys_to_load = new HashSet<ObjectKey> ();
        private SyncList sync_list = new SyncList ();
        private IObjectModelsInternal objectmodels;
        private IOfflineAudio audio;


        /// <summary>
        /// Each state's transitionCallback must match this signature; OnStateTransitionCallback is
        /// the method passed in.
        /// </summary>
        public delegate void SyncStateCompleteCallback(SyncState state, bool success);
    }
}
