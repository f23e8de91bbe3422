/*
 * Decides whether offline syncing may run by combining session, connectivity, storage, audio
 * readiness, local playback, the auto-sync setting and a manual override into SyncPossible,
 * SyncPermitted and a SyncPreventedReason. The constructor points each source's change event at
 * UpdateState and subscribes to player status once the player implementation reports ready.
 * UpdateState always runs on the main thread. It first decides whether sync is possible, then
 * whether it is permitted, and SetState raises Updated only when one of the three values changes.
 * A player status change that arrives while no implementation exists is re-checked once, 30
 * seconds later, on a timer.
 */
using System;
using System.Threading;

using Hyena;

using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Local.Sync
{
    public class SyncController
    {
        const string TAG = "SyncController";

        /// <summary>
        /// While true, manual_allow_sync can only pause syncing that the settings already permit.
        /// </summary>
        bool manual_mode;
        bool manual_allow_sync;

        /// <summary>
        /// Milliseconds; passed to Timer.Change with a period of -1, so the timer fires once for
        /// each deferral.
        /// </summary>
        const int UPDATE_DEFERRAL_TIME = 30000; // 30 seconds
        Timer deferred_update_timer;

        SessionImplementationBase session;
        IOfflineAudio audio;
        IStorageProvider file_storage;

        /// <summary>
        /// Marked obsolete as an error, so direct calls fail to compile; it leaves every field
        /// null.
        /// </summary>
        [Obsolete ("Moq", true)]
        protected SyncController ()
        {
        }

        public SyncController (SessionImplementationBase session, IOfflineAudio audio, IStorageProvider fileStorage)
        {
            this.session = session;
            this.audio = audio;
            file_storage = fileStorage;

            // Starts as NotReady with both flags false, so the first UpdateState raises Updated
            // whenever its result differs.
            SyncPreventedReason = SyncPreventedReason.NotReady;

            // Created with no due time, so it fires only after DeferUpdateState; the callback runs
            // on a thread-pool thread and UpdateState moves itself to the main thread.
            deferred_update_timer = new Timer (OnDeferredUpdate);
            
            audio.ReadyStateChanged += UpdateState;
            session.SessionStatusChanged += OnSessionStatusChanged;
            session.ConnectionStatusChanged += OnConnectionStatusChanged;
            session.ObjectModels.OfflineStateChanged += (o, e) => UpdateState ();
            session.MigrationStateChanged += (o, e) => UpdateState ();
            session.Images.StoreStateChanged += UpdateState;
            file_storage.FreeSpaceChanged += (o, e) => UpdateState ();

            // Declared null first so the delegate can refer to itself; it unsubscribes on the
            // first ImplementationReady, so StatusChanged is hooked once.
            Action player_ready_handle = null;
            player_ready_handle = delegate {
                SelbevioPlayerFrontend.ImplementationReady -= player_ready_handle;
                SelbevioPlayerFrontend.StatusChanged += OnPlayerStateChanged;
            };
            SelbevioPlayerFrontend.ImplementationReady += player_ready_handle;

            UpdateState ();
        }

        public virtual bool SyncPermitted { get; private set; }
        public virtual bool SyncPossible { get; private set; }
        public virtual SyncPreventedReason SyncPreventedReason { get; private set; }

        public virtual event Action Updated;

        public virtual void SetManualSyncMode (bool shouldSync)
        {
            manual_mode = true;
            manual_allow_sync = shouldSync;
            // Entering manual mode stops local playback when the session cannot sync while
            // playing, whatever shouldSync is.
            if (!session.CanSyncWhilePlaying && SelbevioPlayerFrontend.IsPlayingLocally) {
                SelbevioPlayerFrontend.Stop ();
            }
            UpdateState ();
        }

        public virtual void ClearManualSyncMode ()
        {
            if (manual_mode) {
                manual_mode = false;
                UpdateState ();
            }
        }
        
        public virtual AutoSyncSetting AutoSync {
            get { return session.EnableAutoSyncing; }
            set {
                session.EnableAutoSyncing = value;
                UpdateState ();
            }
        }
        
        void UpdateState ()
        {
            // Events and the timer can arrive on any thread, so the work is re-posted to the main
            // thread.
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (UpdateState);
                return;
            }
            
            var sync_permitted = false;
            var sync_possible = false;
            var reason = SyncPreventedReason.None;

            // The first failing test sets the reason. Migrating wins even when disconnected, and
            // NotReady covers object models unavailable while the image store is available; if
            // both are unavailable the reason is NoStorage.
            if (session.IsMigrating && file_storage.IsAvailable) {
                reason = SyncPreventedReason.Migrating;
            } else if (!session.IsSelbevioServiceAccessible) {
                reason = SyncPreventedReason.NotConnected;
            } else if (!session.ObjectModels.OfflineAvailable && session.Images.StoreAvailable) {
                reason = SyncPreventedReason.NotReady;
            } else if (!session.ObjectModels.OfflineAvailable || !session.Images.StoreAvailable || !audio.IsReady) {
                reason = SyncPreventedReason.NoStorage;
            } else if (file_storage.IsOutOfFreeSpace) {
                reason = SyncPreventedReason.StorageFull;
            } else {
                sync_possible = true;
            }

            if (sync_possible) {
                var auto_sync = session.EnableAutoSyncing;
                if (auto_sync == AutoSyncSetting.Disabled) {
                    reason = SyncPreventedReason.Disabled;
                } else if (!session.CanSyncWhilePlaying && SelbevioPlayerFrontend.IsPlayingLocally) {
                    // Local playback cancels manual mode, so once playback ends the auto-sync
                    // setting decides again.
                    manual_mode = false;
                    reason = SyncPreventedReason.Playing;
                } else if (auto_sync == AutoSyncSetting.Always) {
                    sync_permitted = true;
                } else if (auto_sync == AutoSyncSetting.WifiOnly) {
                    // WifiOnly permits sync only while Wi-Fi is available; otherwise the reason is
                    // NeedsWiFi.
                    sync_permitted = session.IsWifiConnectionAvailable;
                    if (!sync_permitted) {
                        reason = SyncPreventedReason.NeedsWiFi;
                    }
                }

                // Give priority to active state of controller over Settings
                if (sync_permitted && manual_mode) {
                    // Manual mode can only narrow the result: with AutoSync Disabled and
                    // manual_allow_sync true, the reason stays Disabled and sync stays off.
                    if (manual_allow_sync) {
                        sync_permitted = true;
                    } else {
                        sync_permitted = false;
                        reason = SyncPreventedReason.Paused;
                    }
                }
            }

            SetState (sync_possible, sync_permitted, reason);
        }

        void DeferUpdateState ()
        {
            Log.Info (TAG, "Deferring state update");
            deferred_update_timer.Change (UPDATE_DEFERRAL_TIME, -1);
        }

        void OnDeferredUpdate (object state)
        {
            UpdateState ();
        }

        void SetState (bool possible, bool permitted, SyncPreventedReason reason)
        {
            // Updated is raised only on a real change, so repeated events with the same outcome do
            // not notify subscribers.
            if (SyncPossible != possible ||
                SyncPermitted != permitted ||
                SyncPreventedReason != reason) {
                SyncPossible = possible;
                SyncPermitted = permitted;
                SyncPreventedReason = reason;
                Log.Info (TAG,
                    "Permitted: {0}, Possible: {1}, Reason:{2}",
                    SyncPermitted, SyncPossible, SyncPreventedReason);
                var handler = Updated;
                if (handler != null) {
                    handler ();
                }
            }
        }

        void OnPlayerStateChanged (object sender, EventArgs e)
        {
            // Without a player implementation, playback state cannot be read, so the update is
            // retried after the deferral time.
            if (SelbevioPlayerFrontend.HasImplementation) {
                if (!session.CanSyncWhilePlaying && SelbevioPlayerFrontend.IsPlayingLocally) {
                    // Automatically clear manual mode
                    ClearManualSyncMode ();
                }

                UpdateState ();
            } else {
                DeferUpdateState ();
            }
        }

        void OnConnectionStatusChanged (object sender, EventArgs e)
        {
            UpdateState ();
        }

        void OnSessionStatusChanged (object sender, SessionStatusArgs e)
        {
            UpdateState ();
        }
    }
}
