/*
 * Runs the music player as an Android service in its own process, doing its setup only once a
 * player backend implementation has been registered. It subscribes to status, track, error and ad
 * events from the on-demand backend, the live backend, the ad player and the shared playback
 * control proxy. It turns those events into outgoing broadcasts, a foreground notification,
 * home-screen widget updates and wake/wifi lock changes. Commands arrive as start intents, a
 * player-control broadcast, the becoming-noisy broadcast, call-state or audio-focus changes, and
 * IPC or pub/sub messages, and most are forwarded to the proxy. While playing, the service binds
 * to itself to keep the process alive, and it releases that binding and the locks after playback
 * stops, immediately or after a 30-second deferral.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Android;
using Android.App;
using Android.Content;
using Android.Media;
using Android.Net;
using Android.Net.Wifi;
using Android.OS;
using Android.Runtime;
using Android.Telephony;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;

using Selbevio.Android.Extensions;
using Selbevio.Android.Ipc;
using Selbevio.Android.Player;
using Selbevio.Android.Widget;

namespace Selbevio.Android.Services {
    /// <summary>
    /// Runs in a separate process named ":remote" and is not exported, so components of other apps
    /// cannot start or bind it.
    /// </summary>
    [Service (Process = ":remote", Exported = false)]
    public class PlayerService : Service {
        /// <summary>
        /// Also used as the Sender of messages this service creates, and OnIpcMessagesAvailable
        /// skips messages whose Sender equals it.
        /// </summary>
        private const string TAG = "PlayerService";

        /// <summary>
        /// Action that player_control_receiver is registered for; the actual command travels in the
        /// PLAYER_CONTROL_KEY extra as one of the PLAYER_CONTROL_* values below.
        /// </summary>
        public const string PLAYER_CONTROL_BROADCAST = "selbevio.android.action.playercontrol";
        public const string PLAYER_CONTROL_KEY = "com.selbevio.android.playercontrolkey";
        private const string PLAYER_CONTROL_BASE = "selbevio.android.action.playercontrol.";
        /// <summary>
        /// Each value is PLAYER_CONTROL_BASE plus a suffix and is matched by the switch in
        /// PlayerControlReceiver.OnReceive.
        /// </summary>
        public const string PLAYER_CONTROL_TOGGLE = PLAYER_CONTROL_BASE + "toggle";
        public const string PLAYER_CONTROL_PLAY = PLAYER_CONTROL_BASE + "play";
        public const string PLAYER_CONTROL_PAUSE = PLAYER_CONTROL_BASE + "pause";
        public const string PLAYER_CONTROL_SKIP_FORWARD = PLAYER_CONTROL_BASE + "skipforward";
        public const string PLAYER_CONTROL_SKIP_BACKWARD = PLAYER_CONTROL_BASE + "skipbackward";

        // These are the Intent actions that we are sending out
        private const string METADATA_CHANGED_BROADCAST = "com.selbevio.android.metachanged";
        /// <summary>
        /// Both actions are sent by SendPlayerBroadcast: the metadata one on track changes and live
        /// data changes, the play-state one on backend status changes.
        /// </summary>
        private const string PLAYBACK_STATE_CHANGED_BROADCAST = "com.selbevio.android.playstatechanged";

        // The "probability" of collision for these PIs is fairly low, to
        // allow for future expansion
        public const int PLAYER_PENDING_INTENT_REQUEST_CODE_BASE = 5000;

        // "working" notification
        public static int PLAYER_NOTIFICATION_ID = 50;

        // "failure" notification
        public static int PLAYER_ERROR_NOTIFICATION_ID = PLAYER_NOTIFICATION_ID >> 1;

        /// Extra of this service that are used to give this service commands
        private const string PLAYER_SERVICE_EXTRA_BASE = "selbevio.playerservice.command";
        /// <summary>
        /// Extras read by OnStartCommand for the generic command branch; both are read as ints and
        /// default to 0 when absent.
        /// </summary>
        public const string PLAYER_SERVICE_EXTRA_COMMAND_KEY = PLAYER_SERVICE_EXTRA_BASE + ".key";
        public const string PLAYER_SERVICE_EXTRA_VALUE_KEY = PLAYER_SERVICE_EXTRA_BASE + ".value";
        /// <summary>
        /// Holds the source key string for a load request; its presence selects the load branch in
        /// OnStartCommand, and CreatePlayerLoadIntent writes it together with
        /// PLAYER_SERVICE_SHUFFLE_KEY.
        /// </summary>
        public const string PLAYER_SERVICE_LOAD_COMMAND = PLAYER_SERVICE_EXTRA_BASE + ".loadCommand";
        public const string PLAYER_SERVICE_SHUFFLE_KEY = PLAYER_SERVICE_EXTRA_BASE + ".shuffle";

        /// <summary>
        /// Null until InternalOnCreate runs; OnDestroy and the handlers dereference it without
        /// checks, so they rely on setup having happened.
        /// </summary>
        AndroidPlayerBackend backend_player;
        /// <summary>
        /// Taken from the live backend singleton in InternalOnCreate; CurrentBackend returns it
        /// while the proxy controls the live backend.
        /// </summary>
        AndroidLivePlayerBackend live_backend_player;

        /// <summary>
        /// Ad player singleton whose state drives UpdateRemoteViewsForAd and, for ad segments,
        /// GetRemoteViewsData.
        /// </summary>
        Syroza.Selbevio.AdPlayer.AdPlayerBackend ad_player;

        // Platform services
        NotificationManager notification_manager;

        // Managing state for backend events
        LivePlayerWidgetState live_states = new LivePlayerWidgetState ();

        // Broadcast Receivers for media controls and broadcasting
        BroadcastReceiver noisy_receiver;
        /// <summary>
        /// Registered for PLAYER_CONTROL_BROADCAST in InternalOnCreate and unregistered in
        /// OnDestroy.
        /// </summary>
        PlayerControlReceiver player_control_receiver;
        /// <summary>
        /// Created only when the backend's remote controls do not support audio focus; otherwise
        /// audio focus events are used instead.
        /// </summary>
        PhoneStateListener phone_state_listener;

        // Wifi and Wake Locks to stay awake / have wifi while playing
        WifiManager.WifiLock wifi_lock;
        /// <summary>
        /// Both locks are created non-reference-counted, so UpdateLocks may call Acquire on every
        /// status update and a single Release still frees them.
        /// </summary>
        PowerManager.WakeLock wake_lock;

        //Bound items are used to block the process from being killed while anything
        //is bound to it with BIND_AUTO_CREATE. Intended to block the process while
        //a notification is being handled. It is separate from wake_lock and wifi_lock,
        //which are used to keep the CPU and radio from sleeping while audio is being
        //played.
        volatile bool lock_update_deferred;
        /// <summary>
        /// How long UpdateLocks waits after playback stops before releasing locks and the
        /// self-binding when not asked to act immediately.
        /// </summary>
        static readonly TimeSpan LOCK_UPDATE_DELAY = TimeSpan.FromSeconds (30);
        /// <summary>
        /// Set true only by PlayerServiceConnection.OnServiceConnected and cleared by
        /// UnbindFromService or OnServiceDisconnected.
        /// </summary>
        bool is_bound = false;
        /// <summary>
        /// Created at the end of InternalOnCreate and reused for every BindService/UnbindService
        /// pair.
        /// </summary>
        PlayerServiceConnection service_connection;

        // Notifications/Remote Control Views
        Notification player_notification;
        /// <summary>
        /// Remembers the last notification icon mapping; it is passed to
        /// PlayerNotificationHelper.UpdateNotification and replaced through that call's callback.
        /// </summary>
        KeyValuePair<System.Uri, global::Android.Net.Uri> last_icon_path;

        /// <summary>
        /// Shared proxy that tracks which backend (on-demand, live or ad) is being controlled and
        /// performs play/pause/skip commands on it.
        /// </summary>
        Syroza.Selbevio.Player.BackendPlaybackControlProxy playback_proxy = Syroza.Selbevio.Player.BackendPlaybackControlProxy.Instance;

        /// <summary>
        /// Resolves to live_backend_player while the proxy controls the live backend, otherwise to
        /// backend_player.
        /// </summary>
        SelbevioPlayerBackend CurrentBackend {
            get {
                SelbevioPlayerBackend backend;

                if (playback_proxy.IsControllingLiveBackend)
                    backend = live_backend_player;
                else
                    backend = backend_player;

                return backend;
            }
        }

        /// <summary>
        /// Same flag as used by CurrentBackend, exposed as a bool.
        /// </summary>
        bool IsLive {
            get {
                return playback_proxy.IsControllingLiveBackend;
            }
        }

        #region Service Life-Cycle
        /// <summary>
        /// Actual setup waits for the backend implementation; InternalOnCreate runs when
        /// ImplementationReady fires.
        /// </summary>
        public override void OnCreate ()
        {
            Log.Info (TAG, "OnCreate");

            // The handler removes itself first thing, so setup runs at most once per subscription.
            ImplementationContainer<SelbevioPlayerBackend>.ImplementationReady += InternalOnCreate;
        }

        /// <summary>
        /// This sets up all the necessary delegates and observers in order for us to actually
        /// have the service do things like respond to platform intents for media buttons and
        /// broadcast that it has changed music, etc.
        /// </summary>
        private void InternalOnCreate ()
        {
            Log.Info (TAG, "InternalOnCreate");

            // Unsubscribing here prevents a second ImplementationReady from wiring every event
            // handler twice.
            ImplementationContainer<SelbevioPlayerBackend>.ImplementationReady -= InternalOnCreate;

            // Setup/Cancellations
            notification_manager = (NotificationManager)GetSystemService (Context.NotificationService);
            // When the manager is missing, only the leftover-notification cancel is skipped here.
            if (notification_manager == null) {
                Log.Error (TAG, "Failed to get NotificationManager instance.");
            } else {
                // notifications should only exist when we are playing or loading a track
                // in case the player was killed between tracks, cancel anything that's there for us
                notification_manager.Cancel (PLAYER_NOTIFICATION_ID);
            }

            // The "as" cast yields null for any other backend type, and the rest of this method
            // dereferences backend_player directly.
            backend_player = ImplementationContainer<SelbevioPlayerBackend>.Implementation as AndroidPlayerBackend;
            live_backend_player = SelbevioPlayerBackendLive.Instance as AndroidLivePlayerBackend;

            // On devices that need it, a local HTTP proxy serves audio streams; it is configured
            // from the backend's stream settings before Start.
            if (Selbevio.Android.Util.DeviceHelper.RequiresHttpProxy) {
                var proxy = AudioStreamHttpProxy.Instance;
                proxy.SendChunked = backend_player.UsesOneStream;
                proxy.StreamManager = backend_player.StreamManager;
                proxy.Start ();
            }

            // Proxy status events are split by sender in OnPlaybackProxyStatusChanged into
            // on-demand and ad handlers.
            playback_proxy.StatusChanged += OnPlaybackProxyStatusChanged;

            // Live status and live ad status are subscribed separately; both handlers ignore
            // senders other than live_backend_player.
            live_backend_player.StatusChanged += OnLiveBackendStatusChanged;
            live_backend_player.LiveAdPlayerStatusChanged += OnLiveAdPlayerStatusChanged;

            // Both backends share OnPlayerError, but only the on-demand backend reports end of
            // source, track and playback mode changes here.
            live_backend_player.PlaybackError += OnPlayerError;
            backend_player.PlaybackError += OnPlayerError;
            backend_player.EndOfSource += OnPlayerEndOfSource;
            backend_player.CurrentTrackChanged += OnPlayerTrackChanged;
            backend_player.PlaybackModeChanged += OnPlaybackModeChanged;

            ad_player = Syroza.Selbevio.AdPlayer.AdPlayerBackend.Instance;
            // Ad changes update media controls, notification and widget through
            // UpdateRemoteViewsForAd.
            ad_player.CurrentAdChanged += OnAdPlayerAdChanged;

            // IPC messages can request widget refreshes or carry live track data for live_states.
            Session.MessageBus.MessagesAvailable += OnIpcMessagesAvailable;
            PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;

            // Make sure the widget isn't confused during PlayerService restart
            try {
                // Refreshes the widget with the current view data so it does not show stale state
                // after a service restart; failures are only logged.
                PlayerWidgetBase.UpdatePlayerWidget (this, GetRemoteViewsData ());
            } catch (Exception e) {
                Log.Info (TAG, e, "UpdatePlayerWidget() failed");
            }

            // Setup the player control key receiver
            player_control_receiver = new PlayerControlReceiver (playback_proxy);
            // The receiver forwards commands to playback_proxy, so broadcasts work for whichever
            // backend the proxy is controlling.
            RegisterReceiver (player_control_receiver, new IntentFilter (PLAYER_CONTROL_BROADCAST));

            // Creates the player's "noisy" broadcast receiver
            noisy_receiver = new NoisyBroadcastReceiver (playback_proxy);
            // ACTION_AUDIO_BECOMING_NOISY is sent when audio output is about to move to the device
            // speaker, for example when headphones are unplugged.
            var filter = new IntentFilter (AudioManager.ActionAudioBecomingNoisy);
            RegisterReceiver (noisy_receiver, filter);

            // We let Android figure out who should route to us for media keys
            // For backends that don't take audio focus, we then need a phone
            // state listener to figure out when to pause/resume.
            if (!backend_player.RemoteControls.SupportsAudioFocus) {
                // Without audio focus, call state is the only signal to pause during a phone call
                // and resume afterwards.
                phone_state_listener = new PlayerControlPhoneStateListener (playback_proxy);
                var manager = (TelephonyManager)GetSystemService (Context.TelephonyService);
                if (manager == null) {
                    Log.Warning (TAG, "Failed to get TelephonyManager instance.");
                } else {
                    // CallState flag limits callbacks to OnCallStateChanged.
                    manager.Listen (phone_state_listener, PhoneStateListenerFlags.CallState);
                }
            } else {
                // With audio focus, focus changes are handled by HandleAudioFocusChange instead of
                // the phone listener.
                backend_player.RemoteControls.AudioFocusChange += HandleAudioFocusChange;
            }

            // Wake Lock - not considered acquired yet
            var power_manager = (PowerManager)GetSystemService (Context.PowerService);
            if (power_manager == null) {
                Log.Warning (TAG, "Failed to get PowerManager instance.");
            } else {
                // A partial wake lock keeps the CPU running while the screen is off; it is
                // acquired later, in UpdateLocks.
                wake_lock = power_manager.NewWakeLock (WakeLockFlags.Partial, "PlayerService-wake");
                // Non-reference-counted, so one Release frees it no matter how many Acquire calls
                // were made.
                wake_lock.SetReferenceCounted (false);
            }

            //Wi-fi Lock - based on api level. Not considered acquired yet
            var wifi_manager = (WifiManager)GetSystemService (Context.WifiService);
            if (wifi_manager == null) {
                Log.Warning (TAG, "Failed to get WifiManager instance.");
            } else {
                // Lock mode comes from the application class; like the wake lock it is only
                // acquired in UpdateLocks.
                wifi_lock = wifi_manager.CreateWifiLock (global::Selbevio.Android.Application.WifiLockMode, "PlayerService-wifi");
                wifi_lock.SetReferenceCounted (false);
            }

            // Passed to BindService/UnbindService; it only records the bound state back into
            // is_bound.
            service_connection = new PlayerServiceConnection (this);
        }

        /// <summary>
        /// Removes every subscription made in InternalOnCreate, clears the notification and
        /// releases any remaining locks before calling the base.
        /// </summary>
        public override void OnDestroy ()
        {
            Log.Info (TAG, "OnDestroy — cleaning up");

            playback_proxy.StatusChanged -= OnPlaybackProxyStatusChanged;

            live_backend_player.StatusChanged -= OnLiveBackendStatusChanged;
            live_backend_player.LiveAdPlayerStatusChanged -= OnLiveAdPlayerStatusChanged;

            live_backend_player.PlaybackError -= OnPlayerError;
            backend_player.EndOfSource -= OnPlayerEndOfSource;
            backend_player.PlaybackError -= OnPlayerError;
            backend_player.CurrentTrackChanged -= OnPlayerTrackChanged;
            backend_player.PlaybackModeChanged -= OnPlaybackModeChanged;

            Session.MessageBus.MessagesAvailable -= OnIpcMessagesAvailable;
            PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;

            // Removing a handler that was never added is a no-op, so this is harmless when the
            // phone-state listener path was used instead.
            backend_player.RemoteControls.AudioFocusChange -= HandleAudioFocusChange;

            ad_player.CurrentAdChanged -= OnAdPlayerAdChanged;

            // Clears live state, widget and notification, and releases locks and the self-binding
            // at once unless the proxy still reports playing.
            ClearNotification (true, true);

            if (Selbevio.Android.Util.DeviceHelper.RequiresHttpProxy) {
                // Stops the proxy started in InternalOnCreate under the same device condition.
                AudioStreamHttpProxy.Instance.Stop ();
            }

            // Receivers registered in InternalOnCreate must be unregistered here, before the
            // service context goes away.
            UnregisterReceiver (noisy_receiver);
            UnregisterReceiver (player_control_receiver);

            // make sure locks have been released (they should've been released in our handling of ClearNotification
            if (wifi_lock.IsHeld) {
                // ClearNotification already tried to release, but it skips releasing when the
                // proxy still reports playing, so the locks are checked again here.
                Log.Info (TAG, "Releasing wifi lock");
                wifi_lock.Release ();
            }
            if (wake_lock.IsHeld) {
                Log.Info (TAG, "Releasing wake lock");
                wake_lock.Release ();
            }

            // Base call comes last, after all resources owned by this service are released.
            base.OnDestroy ();
        }

        // This gets called by other code and can return an IBindable in order to communicate with this Service.
        public override IBinder OnBind (Intent intent)
        {
            // Clients binding to the service, including the self-binding in BindToService, receive
            // the binder of the message bus's inbound messenger.
            return (Session.MessageBus as AndroidMessageBus).InboundMessenger.Binder;
        }

        /// <summary>
        /// Handles two command forms sharing one action: a load request (with
        /// PLAYER_SERVICE_LOAD_COMMAND) and a generic player command.
        /// </summary>
        public override StartCommandResult OnStartCommand (Intent intent, StartCommandFlags flags, int startId)
        {
            // A null intent is returned for a sticky restart; nothing is executed and the service
            // stays sticky.
            if (intent == null) {
                return StartCommandResult.StickyCompatibility;
            }

            // The load branch is checked first because both branches share the same action string.
            if (intent.Action == "com.selbevio.android.ui.playerservice.command" &&
                intent.HasExtra (PLAYER_SERVICE_LOAD_COMMAND)) {
                string objectKey = intent.GetStringExtra (PLAYER_SERVICE_LOAD_COMMAND);

                // Shuffle is set before loading so the load request uses it; a missing extra means
                // no shuffle.
                backend_player.Shuffle = intent.GetBooleanExtra (PLAYER_SERVICE_SHUFFLE_KEY, false);
                // Makes this backend the master and loads the given source key with Sender TAG,
                // track index -1, manual play and synced-only scope.
                backend_player.BecomeMasterAndLoadSource (new SourceLoadRequestMessage (TAG) {
                    SourceKey = (ObjectKey)objectKey,
                    TrackIndex = -1,
                    IsSyncedOnlyScope = true,
                    IsManualPlay = true,
                });

                var metadata = new Dictionary<string, string> (2);
                metadata ["sourceKey"] = objectKey;
                metadata ["shuffled"] = backend_player.Shuffle.ToString ();
            } else if (intent.Action == "com.selbevio.android.ui.playerservice.command") {
                // Missing command or value extras both become 0.
                var cmd = (PlayerCommand)intent.GetIntExtra (PLAYER_SERVICE_EXTRA_COMMAND_KEY, 0);
                var val = intent.GetIntExtra (PLAYER_SERVICE_EXTRA_VALUE_KEY, 0);

                // Play with the STOP_PLAYBACK value is the one combination that stops the service;
                // every other pair goes to the proxy.
                if (cmd == PlayerCommand.Play && val == PlayerNotificationHelper.STOP_PLAYBACK) {
                    // StopSelf only requests the stop, so the backend Stop call right after still
                    // runs on the live service.
                    StopSelf ();
                    CurrentBackend.Stop ();
                } else {
                    // Proxy applies the command to whichever backend it is controlling.
                    playback_proxy.PerformPlayerCommand (cmd, val);
                }
            }

            // we want the service to stay running until we call stopSelf() (i.e. stop playback)
            return StartCommandResult.StickyCompatibility;
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Caches the live ad state so GetRemoteViewsData can show the ad, then refreshes media
        /// controls, notification, widget and locks.
        /// </summary>
        private void OnLiveAdPlayerStatusChanged (object sender, LiveAdPlayerEventArgs args)
        {
            // Events from any other sender are ignored.
            if (sender == live_backend_player) {
                live_states.CurrentAd = args.CurrentAd;
                live_states.IsAdPlaying = args.IsPlaying;
                // Remote views are updated before the notification so both read the just-stored
                // live_states.
                UpdateLiveRemoteViews ();

                try {
                    UpdateNotificationWidgetAndLocks ();
                } catch (Exception e) {
                    Log.Error (TAG, e, "Failed to update notification and widget for ad");
                }
            }
        }

        /// <summary>
        /// Routes proxy status events by sender; events from any other sender, such as the live
        /// backend, are dropped here because the live backend has its own subscription.
        /// </summary>
        private void OnPlaybackProxyStatusChanged (object sender, EventArgs args)
        {
            if (sender == backend_player) {
                OnPlayerStatusChanged (sender, args);
            } else if (sender == ad_player) {
                OnAdPlayerStatusChanged (sender, args);
            }
        }

        /// <summary>
        /// Filters to the live backend before doing the live status work.
        /// </summary>
        private void OnLiveBackendStatusChanged (object sender, EventArgs args)
        {
            if (sender == live_backend_player) {
                OnLivePlayerStatusChanged (sender, args);
            }
        }

        /// <summary>
        /// Ad changes and ad status changes share the same refresh path.
        /// </summary>
        private void OnAdPlayerAdChanged (object sender, EventArgs args)
        {
            UpdateRemoteViewsForAd ();
        }

        private void OnAdPlayerStatusChanged (object sender, EventArgs args)
        {
            UpdateRemoteViewsForAd ();
        }

        /// <summary>
        /// Points media buttons and remote controls at this player during an ad, reflects ad
        /// play/pause state and view data, then refreshes the notification, widget and locks.
        /// </summary>
        private void UpdateRemoteViewsForAd ()
        {
            // Requesting focus and registering media buttons first makes the hardware and
            // lock-screen controls act on the ad session.
            backend_player.RemoteControls.RequestFocus ();
            backend_player.RemoteControls.RegisterMediaButtons (true);

            // Only two states are shown: Playing when the ad is playing, Paused for everything
            // else.
            backend_player.RemoteControls.SetStatus (ad_player.IsPlaying ? PlayerStatus.Playing : PlayerStatus.Paused);
            backend_player.RemoteControls.SetCurrentViewData (new RemoteViewsData (ad_player));

            try {
                // Notification errors are logged so an ad update never propagates an exception to
                // the ad player's event.
                UpdateNotificationWidgetAndLocks ();
            } catch (Exception e) {
                Log.Error (TAG, e, "Failed to update notification and widget for ad");
            }
        }

        /* This misses track changes that occur within source changes (in the live player it will 
         * re-initialize) and this event fires though track has not changed */
        private void OnPlayerTrackChanged (object sender, EventArgs e)
        {
            // Listeners receive the current track's metadata in the extras built by
            // SendPlayerBroadcast.
            SendPlayerBroadcast (METADATA_CHANGED_BROADCAST);
        }

        /* This misses track changes that occur within source changes (in the live player it will 
         * re-initialize) but this event DOES fire when the track has not changed */
        private void OnPlayerStatusChanged (object sender, EventArgs e)
        {
            // Sent for every status change before the notification logic below.
            SendPlayerBroadcast (PLAYBACK_STATE_CHANGED_BROADCAST);

            // Stopped means nothing is left to play, so the notification is removed rather than
            // updated.
            if (backend_player.CurrentStatus == PlayerStatus.Stopped) {
                // we get this when the Playlist is done loading.
                // This situation means there's nothing more to play
                // so we cancel the notification
                ThreadAssist.ProxyToMain (() => {
                    // Run on the main thread; clearing with immediate lock update releases the
                    // locks right away unless the proxy still reports playing.
                    ClearNotification (true, true);
                    // Since we're forcibly removing the Notification, we also need
                    // to leave the foreground state.
                    StopForeground (true);
                });
            } else if (backend_player.IsPlaying || backend_player.IsPaused) {
                /* If there is no track, we cannot show them a notification */
                if (backend_player.CurrentTrack != null) {
                    // Only reached with a current track, because a notification cannot be built
                    // without one.
                    try {
                        UpdateNotificationWidgetAndLocks ();
                    } catch (Exception ex) {
                        Log.Error (TAG, ex, "OnPlayerStatusChanged: Caught exception when updating notification");
                    }
                }
            }
        }

        /* This misses track changes that occur within source changes (in the live player it will 
         * re-initialize) and this event fires though track has not changed */
        private void OnLivePlayerStatusChanged (object sender, System.EventArgs e)
        {
            // Live equivalent of OnPlayerStatusChanged, with the difference that no current-track
            // check guards the notification update.
            SendPlayerBroadcast (PLAYBACK_STATE_CHANGED_BROADCAST);

            // A stopped live backend clears the notification and leaves the foreground state like
            // the on-demand path.
            if (live_backend_player.CurrentStatus == PlayerStatus.Stopped) {
                // happens when the Playlist is done loading.
                // This situation means there's nothing more to play so we cancel the notification
                ThreadAssist.ProxyToMain (() => {
                    // Marshalled to the main thread like the on-demand stopped case.
                    ClearNotification (true, true);
                    // Since we're forcibly removing the Notification, we also need
                    // to leave the foreground state.
                    StopForeground (true);
                });
            } else if (live_backend_player.IsPlaying || live_backend_player.IsPaused) {
                // Live view data can come from the ad, the unknown state or the cached track, so
                // no track check is needed before updating.
                try {
                    UpdateNotificationWidgetAndLocks ();
                } catch (Exception ex) {
                    Log.Error (TAG, ex, "OnPlayerStatusChanged: Caught exception when updating notification");
                }
            }
        }

        private void OnPlaybackModeChanged (object sender, EventArgs e)
        {
            try {
                // Mode changes only touch the widget; the overload without view data is used here.
                PlayerWidgetBase.UpdatePlayerWidget (this);
            } catch (Exception ex) {
                Log.Error (TAG, ex, "OnPlaybackModeChanged: Caught exception when updating notification/widget");
            }
        }

        /// <summary>
        /// Builds an intent for the given action with track metadata from the cached live state or
        /// the on-demand backend, the current source key and play/pause flags, then broadcasts it.
        /// </summary>
        private void SendPlayerBroadcast (string action)
        {
            var isLive = playback_proxy.IsControllingLiveBackend;
            // In live mode the track comes from live_states and is null when no live track is
            // cached; in that case the track extras are left out.
            var track = isLive ? GetTrackFromLiveState () : backend_player.CurrentTrack;
            var intent = new Intent (action);

            if (track != null) {
                // Track extras are only added when a track exists, so receivers must treat them as
                // optional.
                intent.PutExtra ("selbevioTrackKey", (string)track.ObjectKey);
                intent.PutExtra ("album", track.AlbumName);
                intent.PutExtra ("albumArtist", track.AlbumArtistName);
                intent.PutExtra ("track", track.Name);
                intent.PutExtra ("artist", track.ArtistName);
                // Live playback reports 0 for both duration and position; on-demand values are in
                // milliseconds as doubles.
                intent.PutExtra ("duration", isLive ? 0 : backend_player.Duration.TotalMilliseconds);
                intent.PutExtra ("position", isLive ? 0 : backend_player.Position.TotalMilliseconds);
            }

            // Source key is added independently of the track, so an intent may carry a source key
            // without track metadata.
            if (CurrentBackend.CurrentSourceKey != null) {
                intent.PutExtra ("selbevioSourceKey", (string)CurrentBackend.CurrentSourceKey);
            }

            // The play/pause flags are always present and come from CurrentBackend, not from the
            // proxy.
            intent.PutExtra ("isPlaying", CurrentBackend.IsPlaying);
            intent.PutExtra ("isPaused", CurrentBackend.IsPaused);

            SendBroadcast (intent);
        }

        /// <summary>
        /// Pushes play/pause state and the current view data to the live backend's remote controls.
        /// </summary>
        private void UpdateLiveRemoteViews ()
        {
            live_backend_player.RemoteControls.SetStatus (live_backend_player.IsPlaying ? PlayerStatus.Playing : PlayerStatus.Paused);
            live_backend_player.RemoteControls.SetCurrentViewData (GetRemoteViewsData ());
        }

        /// <summary>
        /// Returns null for the empty marker, otherwise converts the cached TrackInfo to a
        /// JsonObject to build a Track.
        /// </summary>
        private Track GetTrackFromLiveState ()
        {
            if (live_states.CurrentTrack.Equals (TrackInfo.Empty)) {
                return null;
            }

            return new Track ((JsonObject)live_states.CurrentTrack);
        }

        /// <summary>
        /// Calls to this method are omitted unless the DEBUG symbol is defined.
        /// </summary>
        [Conditional ("DEBUG")]
        private void DebugDumpBroadcast (string action, Intent intent)
        {
            var b = intent.Extras;
            foreach (var key in b.KeySet ()) {
            }
        }

        /// <summary>
        /// Handles only TrackPlaybackErrorMessage; other error types are ignored.
        /// </summary>
        private void OnPlayerError (ErrorMessage error)
        {
            var specificError = error as TrackPlaybackErrorMessage;
            if (specificError != null) {
                var errorType = specificError.PlaybackInfoError;

                // NotAllowed also posts an error notification under PLAYER_ERROR_NOTIFICATION_ID,
                // 50 >> 1 = 25, so canceling the player notification (50) leaves it visible.
                if (errorType == TrackPlaybackInfoError.NotAllowed) {
                    Log.Warning (TAG, "Stopping playback due to fatal error: {0}", errorType);
                    var notification = PlayerNotificationHelper.GetErrorNotification (this);
                    notification_manager.SafeNotify (PLAYER_ERROR_NOTIFICATION_ID, notification);
                }

                // Any track playback error clears the player notification and updates locks
                // immediately.
                ClearNotification (true, true);
            }
        }

        /// <summary>
        /// End of source clears the notification just like a stopped status.
        /// </summary>
        private void OnPlayerEndOfSource (object sender, EventArgs e)
        {
            ClearNotification (true, true);
        }

        /// <summary>
        /// Skips messages sent by this service (Sender equals TAG) and handles widget refresh and
        /// live data messages.
        /// </summary>
        private void OnIpcMessagesAvailable (object sender, MessagesAvailableEventArgs e)
        {
            foreach (Syroza.Selbevio.Ipc.Messages.Message message in e) {
                if (message.Sender == TAG) {
                    continue;
                }

                // A refresh request redraws the widget with freshly computed view data.
                if (message is PlayerWidgetRefreshMessage) {
                    PlayerWidgetBase.UpdatePlayerWidget (this, GetRemoteViewsData ());
                } else if (message is LiveWidgetPlayerDataChangedMessage) {
                    HandleLiveWidgetPlayerDataChanged ((LiveWidgetPlayerDataChangedMessage)message);
                }
            }
        }

        /// <summary>
        /// Stores the new live track and unknown state, then broadcasts metadata and refreshes
        /// views, notification and locks.
        /// </summary>
        private void HandleLiveWidgetPlayerDataChanged (LiveWidgetPlayerDataChangedMessage message)
        {
            // Both fields must be stored before the calls below, because each of them reads
            // live_states.
            live_states.CurrentTrack = message.TrackInfo;
            live_states.CurrentUnknownState = message.UnknownState;
            SendPlayerBroadcast (METADATA_CHANGED_BROADCAST);
            UpdateLiveRemoteViews ();
            UpdateNotificationWidgetAndLocks ();
        }
        #endregion

        #region Locks and Notifications
        /// <summary>
        /// Rebuilds the notification from the current view data, enters or leaves the foreground
        /// state, refreshes the widget and updates the locks.
        /// </summary>
        private void UpdateNotificationWidgetAndLocks ()
        {
            var remoteViewsData = GetRemoteViewsData ();

            // The helper receives the previous notification and icon mapping and hands a new icon
            // mapping back through the callback.
            player_notification = PlayerNotificationHelper.UpdateNotification (
                this, remoteViewsData, last_icon_path, player_notification, 
                iconPath => last_icon_path = iconPath);

            // Without internal PendingIntent support and while not playing, foreground state and
            // the notification are dropped instead of shown.
            if (!PlayerNotificationHelper.SupportsInternalPIs && !playback_proxy.IsPlaying) {
                // On older versions of the OS, notifications can only execute shared PIs (ours are not)
                StopForeground (true);
            } else if (player_notification == null) {
                Log.Error (TAG, "UpdateNotificationWidgetAndLocks: PlayerNotificationHelper returned null notification!");
            } else {
                // Foreground with the notification keeps the service from being treated as a
                // background service during playback.
                StartForeground (PLAYER_NOTIFICATION_ID, player_notification);
            }

            // Widget gets the same view data as the notification so both show the same state.
            PlayerWidgetBase.UpdatePlayerWidget (this, remoteViewsData);
            // Locks follow the proxy's play state; when not playing, the release is deferred
            // rather than immediate.
            UpdateLocks (playback_proxy.IsPlaying);
        }

        /// <summary>
        /// Picks what the notification and widget show: in live mode an ad, the unknown state or
        /// the cached track, in that order; otherwise an ad segment in progress or the on-demand
        /// backend.
        /// </summary>
        private RemoteViewsData GetRemoteViewsData ()
        {
            if (playback_proxy.IsControllingLiveBackend) {
                if (live_states.IsAdPlaying) {
                    return new RemoteViewsData (live_states.CurrentAd, live_backend_player, true);
                } else if (live_states.CurrentTrack.Equals (TrackInfo.Empty)) {
                    return new RemoteViewsData (live_states.CurrentUnknownState, live_backend_player);
                } else {
                    return new RemoteViewsData (live_states.CurrentTrack, live_backend_player);
                }
            } else if (Syroza.Selbevio.AdPlayer.AdPlayerBackend.Instance.IsAdSegmentInProgress) {
                return new RemoteViewsData (Syroza.Selbevio.AdPlayer.AdPlayerBackend.Instance, true);
            } else {
                return new RemoteViewsData (backend_player);
            }
        }

        /// <summary>
        /// Resets the live cache so GetTrackFromLiveState returns null and GetRemoteViewsData falls
        /// back to the unknown-state branch with a null state.
        /// </summary>
        void ClearLiveStates ()
        {
            live_states.CurrentAd = null;
            live_states.CurrentTrack = TrackInfo.Empty;
            live_states.CurrentUnknownState = null;
        }

        /// <summary>
        /// Resets live state, redraws the widget, cancels the player notification and updates
        /// locks, immediately or deferred according to updateLocksImmediately.
        /// </summary>
        private void ClearNotification (bool clearWidget, bool updateLocksImmediately = false)
        {
            // Clearing live state first makes the widget update below show the empty state.
            ClearLiveStates ();

            PlayerWidgetBase.UpdatePlayerWidget (this, GetRemoteViewsData ());

            // Only the player notification is canceled; the error notification keeps its own id.
            notification_manager.Cancel (PLAYER_NOTIFICATION_ID);
            player_notification = null;

            UpdateLocks (updateLocksImmediately);
        }

        /// <summary>
        /// Acquires locks and binds while playing; otherwise releases them now or after
        /// LOCK_UPDATE_DELAY. Example: playback stops at 0 s with immediately false, so a timer
        /// runs UpdateLocks(true) at 30 s, which acquires again if playing resumed meanwhile, or
        /// releases otherwise.
        /// </summary>
        private void UpdateLocks (bool immediately = false)
        {
            if (playback_proxy.IsPlaying) {
                Log.Info (TAG, "Acquiring wake and wifi locks");
                // Repeated Acquire calls on each status update are fine because the locks are not
                // reference-counted.
                wake_lock.Acquire ();
                wifi_lock.Acquire ();

                // The self-binding keeps the process alive while a notification is being handled.
                BindToService ();
            } else if (immediately) {
                // IsHeld checks keep Release from being called on a lock that is not held.
                if (wifi_lock.IsHeld) {
                    Hyena.Log.Info (TAG, "Releasing wifi lock");
                    wifi_lock.Release ();
                }
                if (wake_lock.IsHeld) {
                    Hyena.Log.Info (TAG, "Releasing wake lock");
                    wake_lock.Release ();
                }

                UnbindFromService ();
            } else if (!lock_update_deferred) {
                // Only one deferred update is pending at a time; further calls during the wait do
                // nothing until the timer fires.
                Log.Info (TAG, "Deferring lock update for a while");
                // The flag is set before scheduling so a call arriving before the timer starts
                // does not schedule a second one.
                lock_update_deferred = true;

                // Callback is run through ThreadAssist.ProxyToMain, so the delayed update happens
                // on the main thread.
                Future.ScheduleOnce (LOCK_UPDATE_DELAY, () => {
                    Log.Info (TAG, "Updating locks after delay");
                    UpdateLocks (true);
                    // Cleared only after the update, so calls while it runs do not schedule
                    // another delay.
                    lock_update_deferred = false;
                }, ThreadAssist.ProxyToMain);
            }
        }

        /// <summary>
        /// Binds with auto-create when not bound; is_bound turns true only when OnServiceConnected
        /// arrives.
        /// </summary>
        private void BindToService ()
        {
            if (!is_bound) {
                try {
                    // BIND_AUTO_CREATE keeps the service alive for as long as this binding exists.
                    BindService (new Intent (this, typeof (PlayerService)), service_connection, Bind.AutoCreate);
                } catch (Exception e) {
                    Log.Error (TAG, e, "Binding to service failed");
                }
            }
        }

        /// <summary>
        /// Clears is_bound before unbinding, so it stays false even when UnbindService throws.
        /// </summary>
        private void UnbindFromService ()
        {
            if (is_bound) {
                is_bound = false;
                try {
                    UnbindService (service_connection);
                } catch (Exception e) {
                    Log.Error (TAG, e, "Unbinding from service failed");
                }
            }
        }

        /// a simple connection class that does nothing but allow us to bind to our own service
        /// as a way of keeping the os from killing us when an android Notification is in progress
        /// even if you run startForeground, it still gets killed while a notification is being shown
        /// without an OnServiceConnected handler
        private class PlayerServiceConnection : Java.Lang.Object, IServiceConnection {
            /// <summary>
            /// Null when the runtime built this object through the JNI handle constructor, so both
            /// callbacks check it first.
            /// </summary>
            private PlayerService player_service;

            /// <summary>
            /// Constructor used by the runtime to wrap an existing Java object; it leaves
            /// player_service null.
            /// </summary>
            public PlayerServiceConnection (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
            {
            }

            public PlayerServiceConnection (PlayerService playerService)
            {
                player_service = playerService;
            }

            public void OnServiceConnected (ComponentName name, IBinder service)
            {
                if (player_service == null) {
                    return;
                }

                Log.Info(TAG, "Bound to PlayerService");
                // Marks the self-binding active, which stops BindToService from binding again.
                player_service.is_bound = true;
            }

            public void OnServiceDisconnected (ComponentName name)
            {
                if (player_service == null) {
                    return;
                }

                // A lost connection clears the flag so the next UpdateLocks while playing can bind
                // again.
                player_service.is_bound = false;
            }
        }
        #endregion

        #region Inner Receiver Classes
        /// <summary>
        /// Turns PLAYER_CONTROL_BROADCAST intents into play, pause, toggle and skip calls on the
        /// proxy.
        /// </summary>
        private class PlayerControlReceiver : BroadcastReceiver {
            public BackendPlaybackControlProxy player;

            public PlayerControlReceiver (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
            {
            }

            public PlayerControlReceiver (BackendPlaybackControlProxy player)
            {
                this.player = player;
            }

            public override void OnReceive (Context context, Intent intent)
            {
                // Intents without PLAYER_CONTROL_KEY are ignored, and values that match no case
                // fall through the switch and do nothing.
                if (player != null && intent != null && intent.HasExtra (PLAYER_CONTROL_KEY)) {
                    switch (intent.GetStringExtra (PLAYER_CONTROL_KEY)) {
                    case PLAYER_CONTROL_TOGGLE:
                        player.TogglePlay ();
                        break;
                    case PLAYER_CONTROL_PLAY:
                        player.Play ();
                        break;
                    case PLAYER_CONTROL_PAUSE:
                        player.Pause ();
                        break;
                    case PLAYER_CONTROL_SKIP_FORWARD:
                        player.SkipNext ();
                        break;
                    case PLAYER_CONTROL_SKIP_BACKWARD:
                        player.SkipPrevious ();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Pauses playback when the system reports audio becoming noisy.
        /// </summary>
        private class NoisyBroadcastReceiver : BroadcastReceiver
        {
            BackendPlaybackControlProxy player;

            public NoisyBroadcastReceiver (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
            {
            }

            public NoisyBroadcastReceiver (BackendPlaybackControlProxy player)
            {
                this.player = player;
            }

            /// <summary>
            /// Pauses on any intent it receives, because it is only registered for the
            /// becoming-noisy action.
            /// </summary>
            public override void OnReceive (Context context, Intent intent)
            {
                if (player == null) {
                    return;
                }

                Log.Info(TAG, "About to get noisy... pausing.");
                player.Pause ();
            }
        }

        /// <summary>
        /// Pauses for calls and resumes afterwards for backends without audio focus support.
        /// </summary>
        private class PlayerControlPhoneStateListener : PhoneStateListener {
            BackendPlaybackControlProxy player;
            /// <summary>
            /// True when this listener paused playback for a call and may resume it.
            /// </summary>
            bool    needsResume;

            public PlayerControlPhoneStateListener (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
            {
            }

            public PlayerControlPhoneStateListener (BackendPlaybackControlProxy player)
            {
                this.player = player;
            }

            /// <summary>
            /// Example: playing, then Ringing pauses and sets needsResume, and Idle then resumes.
            /// For Ringing, Offhook, Idle, the Offhook event arrives while paused, takes the inner
            /// else and resets needsResume, so Idle does not resume.
            /// </summary>
            public override void OnCallStateChanged (CallState state, string incomingNumber)
            {
                if (player == null) {
                    return;
                }

                if (player.IsPlaying) {
                    if (state == CallState.Ringing || state == CallState.Offhook) {
                        player.Pause ();
                        needsResume = true;
                    }
                } else {
                    if (needsResume && !player.IsPlaying && state == CallState.Idle) {
                        player.Play ();
                        needsResume = false;
                    } else {
                        needsResume = false;
                    }
                }
            }
        }
        #endregion

        #region Audio Focus
        /// <summary>
        /// Sends focus changes to the on-demand backend unless the proxy controls an ad; during an
        /// ad only an AndroidUriStreamPlayer receives them, other ad players ignore them.
        /// </summary>
        private void HandleAudioFocusChange (object sender, SelbevioAudioFocusEventArgs e)
        {
            if (!Syroza.Selbevio.Player.BackendPlaybackControlProxy.Instance.IsControllingAd) {
                backend_player.HandleAudioFocus (e.Value);
            } else if (ad_player.Player is Syroza.Selbevio.Player.AndroidUriStreamPlayer) {
                ((Syroza.Selbevio.Player.AndroidUriStreamPlayer)ad_player.Player).HandleAudioFocus (e.Value);
            }
        }
        #endregion

        #region External-Use Methods
        /// <summary>
        /// Builds an explicit intent to this service that OnStartCommand handles as a load request,
        /// with shuffle off by default.
        /// </summary>
        public static Intent CreatePlayerLoadIntent (Context context, string objectKey, bool shuffle = false)
        {
            var playerServiceComponent = new ComponentName (context, Java.Lang.Class.FromType (typeof(PlayerService)));

            var loadServiceIntent = new Intent ("com.selbevio.android.ui.playerservice.command");
            // The explicit component makes the intent reach this service, which is not exported.
            loadServiceIntent.SetComponent (playerServiceComponent);
            loadServiceIntent.PutExtra (PLAYER_SERVICE_LOAD_COMMAND, objectKey);
            loadServiceIntent.PutExtra (PLAYER_SERVICE_SHUFFLE_KEY, shuffle);

            return loadServiceIntent;
        }
        #endregion

        #region Pubsub to clear bans from only the current track
        /// <summary>
        /// Updates the widget's voting controls when a vote event on the user topic targets the
        /// current on-demand track.
        /// </summary>
        private void OnPubSubMessageReceived (string topic, JsonObject message)
        {
            Track track = backend_player.CurrentTrack;

            // With no current track there is nothing to match a vote against.
            if (track == null) {
                return;
            }

            // Messages on any topic other than the user's own topic are ignored.
            if (topic != PubSubConnection.Instance.UserTopic) {
                return;
            }

            // Only "vote" events are handled; every other event value and a missing event fall to
            // default.
            switch (message.GetValueOrDefault<string>("event")) {
            case "vote":
                string vote_track = message.GetValueOrDefault<string>("key");
                // Compared as ObjectKey values, so the vote must name exactly the currently
                // playing track.
                if ((ObjectKey)vote_track == track.ObjectKey) {
                    string vote = message.GetValueOrDefault<string>("vote");
                    switch (vote) {
                    case "favorite":
                    case "skip":
                        // Favorite and skip share a call that maps the string to the matching
                        // VoteState; any unlisted vote value changes nothing.
                        PlayerWidgetBase.UpdateVotingControlsAppearance (false,
                                this, vote == "favorite" ? VoteState.Favorite : VoteState.Skip);
                        break;
                    case "ban":
                        PlayerWidgetBase.UpdateVotingControlsAppearance (false,
                                this, VoteState.Ban);
                        break;
                    }
                }
                break;
            default:
                break;
            }
        }
        #endregion
    }
}
