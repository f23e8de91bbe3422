/*
 * Drives audio playback for one player instance. It turns frontend IPC messages, pubsub events and
 * remote-control JSON into sequencer moves and audio stream loads, and reports status back over
 * the message bus. A static PlayerStateManager shared by every instance holds the source, queue
 * and station, and a Sequencer built on it picks the playback keys. AudioStreamManager produces
 * streams whose ready, progress and error events return here. Master status decides whether this
 * instance acts on commands: a takeover is announced over pubsub and the web service, and
 * announcements from other players demote it. Most stream and status changes happen under lock
 * (sequencer), and abstract members let subclasses drive the platform player.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Hyena;
using Hyena.Json;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.Player
{
    /// <summary>
    /// Abstract base for the platform players. Subclasses supply volume, position, pausing,
    /// seeking, the track transition, the platform reset and stream loading through the abstract
    /// members below. The Implementation object used in HandleSetStation comes from the
    /// ImplementationContainer base.
    /// </summary>
    public abstract class SelbevioPlayerBackend : ImplementationContainer<SelbevioPlayerBackend>, ISelbevioPlayerBackend, IPlaybackControl, IDisposable, ISelbevioPlayerEndpoint
    {
        /// <summary>
        /// Doubles as this backend's sender name on every message it sends and as its pubsub
        /// listener key. OnFrontendMessagesAvailable drops any message whose Sender equals it, so
        /// the backend never reacts to its own broadcasts.
        /// </summary>
        private const string TAG = "SelbevioPlayerBackend";
        /// <summary>
        /// Threshold used by SkipPrevious. At a position of 1.5 s the player moves to the previous
        /// track; at 3 s it restarts the current one (SequenceDirection.None) and reports a seek to
        /// zero instead of a skip.
        /// </summary>
        private static readonly TimeSpan SONG_RESTART_DURATION = TimeSpan.FromSeconds (2);

        // How long to wait between a Play command and actually triggering playback.
        // This is so impatient users don't start something they don't want.
        private static readonly TimeSpan MANUAL_PLAY_DELAY = TimeSpan.FromMilliseconds (150);

        /// <summary>
        /// Once a pause has lasted this long, StartPauseTimeoutFuture publishes masterShutdown,
        /// stops playback and sets master status to Unknown.
        /// </summary>
        private static readonly TimeSpan DEFAULT_PAUSE_TIMEOUT = TimeSpan.FromMinutes (10);

        // How long we should wait for another player to reply to our active player update message
        private static readonly TimeSpan MASTER_TAKEOVER_WAIT_TIME = TimeSpan.FromSeconds (5);

        /// <summary>
        /// Static, so all backend instances and the Sequencer built in the constructor share one
        /// state object. Each instance subscribes to its events in the constructor and unsubscribes
        /// in Dispose.
        /// </summary>
        protected static PlayerStateManager player_state_manager = new PlayerStateManager (false);

        protected abstract Syroza.Selbevio.Reporting.PlaybackEventReporter EventReporter {
            get;
        }

        public abstract double Volume { get; set; }

        public abstract TimeSpan Position { get; }

        public abstract void Pause ();

        public abstract void TransitionTrack (bool manual);

        public abstract void SeekTo (int msec);

        /* Main things we need to do:
         *   - Tell something to play a track
         *   - Stop or Pause the current track
         *   - Handle ending the track naturally
         */
        private ICancelable manual_play_future;
        /// <summary>
        /// Pending callback that ends an idle pause. It is started when the status becomes Paused
        /// and cancelled when playback starts or stops.
        /// </summary>
        private ICancelable pause_timeout_future;
        /// <summary>
        /// Pending callback that raises a buffering or connect timeout. StartBufferingTimeoutFuture
        /// always cancels the previous one first, so at most one is scheduled.
        /// </summary>
        private ICancelable buffering_timeout_future;

        /// <summary>
        /// Default 20 s. OnClientDefaultSettingsChanged replaces it only when the server sends a
        /// positive BufferingTimeoutSeconds.
        /// </summary>
        private TimeSpan buffering_timeout = TimeSpan.FromSeconds (20);
        /// <summary>
        /// Counts BufferingStarted transitions since the last Contacting status or SeekTo command.
        /// With the default limit of 5, the sixth underrun raises ExcessiveBufferingCount.
        /// </summary>
        private int buffer_underrun_count;
        private int buffer_underrun_limit = 5;
        /// <summary>
        /// Set each time PlayTrackFromLoadedSource resolves a track and cleared after one retry.
        /// This limits ExcessiveConnectTime to a single automatic retry per track.
        /// </summary>
        private bool retry_track_on_error;
        /// <summary>
        /// Cleared by PlayTrackInternal and set by HandleReadyStream. LoadStreamForPlayback
        /// therefore runs once per loaded stream, even when readiness arrives both through the
        /// shortcut path and through OnStreamReady.
        /// </summary>
        private bool current_track_is_loaded;
        /// <summary>
        /// Picks playback keys and also serves as the lock object that guards CurrentStream,
        /// NextStream, the status fields and the scheduled futures throughout this class.
        /// </summary>
        private Sequencer sequencer;
        private bool disposed;
        /// <summary>
        /// Records that a user asked to pause. IsPaused reports true while it is set, even before
        /// the platform player reaches the Paused status.
        /// </summary>
        private bool is_pause_locked;

        /// <summary>
        /// Singleton proxy used for remote next, previous and toggle commands, and as a flag for
        /// whether the live backend is in control. LoadSource clears that flag and
        /// SendPlayerStateMessage checks it.
        /// </summary>
        private BackendPlaybackControlProxy playback_control_proxy = BackendPlaybackControlProxy.Instance;

        /// <summary>
        /// Storage area whose "state" entry ClearSavedState removes.
        /// </summary>
        private FileStorage player_store = FileStorage.GetStorage ("player");

        public SelbevioPlayerBackend ()
        {
            Log.Info (TAG, "SelbevioPlayerBackend implementation installed");

            // The same offline audio service feeds both the stream manager and the sequencer, so
            // both see the same set of offline tracks.
            IOfflineAudio offline_audio = Session.OfflineAudio;

            StreamManager = new AudioStreamManager (offline_audio);
            sequencer = new Sequencer (player_state_manager, offline_audio);

            // This calls the backend-specific delegate
            StreamManager.StreamError += OnStreamError;
            // Each handler added here is removed in Dispose. Keep the two lists matched when
            // adding events, or a disposed backend keeps receiving callbacks.
            StreamManager.StreamDownloadProgress += OnStreamDownloadProgress;
            StreamManager.StreamReady += OnStreamReady;
            StreamManager.StreamFullyLoaded += OnStreamFullyLoaded;
            StreamManager.StreamPlaybackInfoReady += OnStreamPlaybackInfoReady;

            Session.MessageBus.MessagesAvailable += OnFrontendMessagesAvailable;
            Session.ConnectionStatusChanged += OnConnectionStatusChanged;
            Session.ClientDefaultSettingsChanged += OnClientDefaultSettingsChanged;

            // The pubsub listener is registered before the offline check. When the service is
            // unreachable, StartMasterTakeover (false) makes this instance master without
            // publishing activePlayer, because nothing could deliver that message.
            StartListeningToPubSub ();
            if (!Session.IsSelbevioServiceAccessible) {
                // They must have force quit the app while offline;
                // in this case we must assume the roll of reachable player
                StartMasterTakeover (false);
            }

            // The state manager is shared. These per-instance handlers are the ones Dispose
            // removes.
            player_state_manager.StateLoadComplete += PlayerStateManager_StateLoadComplete;
            player_state_manager.PropertyChanged += PlayerStateManager_PropertyChanged;

            SleepTimer = new SleepTimer ();
            SleepTimer.Changed += SleepTimerChanged;
        }

        public Syroza.Selbevio.Net.Secret.AudioStreamManager StreamManager { get; private set; }

        /// <summary>
        /// When true, OnStreamFullyLoaded never prebuffers the next track, and OnStreamError stops
        /// playback for any error on the current stream.
        /// </summary>
        public virtual bool UsesOneStream {
            get {
                return true;
            }
        }

        protected SleepTimer SleepTimer { get; set; }

        public void Dispose ()
        {
            Dispose (true);
        }

        /// <summary>
        /// Dispose (false) and repeated calls do nothing because of the disposed flag. The real
        /// work detaches the event handlers added in the constructor and deregisters from pubsub.
        /// </summary>
        protected virtual void Dispose (bool disposing)
        {
            if (!disposing || disposed) {
                return;
            }

            disposed = true;

            StreamManager.StreamError -= OnStreamError;
            StreamManager.StreamDownloadProgress -= OnStreamDownloadProgress;
            StreamManager.StreamReady -= OnStreamReady;
            StreamManager.StreamFullyLoaded -= OnStreamFullyLoaded;
            StreamManager.StreamPlaybackInfoReady -= OnStreamPlaybackInfoReady;
            Session.MessageBus.MessagesAvailable -= OnFrontendMessagesAvailable;
            Session.ConnectionStatusChanged -= OnConnectionStatusChanged;
            Session.ClientDefaultSettingsChanged -= OnClientDefaultSettingsChanged;

            player_state_manager.StateLoadComplete -= PlayerStateManager_StateLoadComplete;
            player_state_manager.PropertyChanged -= PlayerStateManager_PropertyChanged;

            StopListeningToPubSub ();
        }

        protected virtual void OnFrontendMessagesAvailable (object sender, MessagesAvailableEventArgs e)
        {
            // Must run on the main thread. Both deferred TakeOverMasterMessage handling and the
            // status changes made here assume it.
            ThreadAssist.AssertInMainThread ();

            // Collected across the batch so the settings cache is invalidated once, after every
            // message has been handled, rather than once per message.
            bool client_settings_changed = false;
            foreach (Message message in e) {
                if (message.Sender == TAG) {
                    // Cool it, Storm. We got this message from ourselves.
                    continue;
                }

                // Each message has its own try block, so an exception while handling one message
                // is logged and the remaining messages in the batch are still processed.
                try {
                    if (message is TakeOverMasterMessage) {
                        // Make sure not to process these until after the player state has loaded from disk
                        Action load_from_disk_complete = null;
                        // The handler removes itself before processing, so a deferred message runs
                        // exactly once when LoadFromDiskComplete fires. When no load is in
                        // progress it simply runs at once.
                        load_from_disk_complete = () => {
                            player_state_manager.LoadFromDiskComplete -= load_from_disk_complete;
                            ProcessTakeOverMasterMessage (message as TakeOverMasterMessage);
                        };

                        if (player_state_manager.IsLoadingFromDisk) {
                            Log.Info (TAG, "Player state is loading from disk, will process message when complete");
                            player_state_manager.LoadFromDiskComplete += load_from_disk_complete;
                        } else {
                            load_from_disk_complete ();
                        }
                    } else if (message is HelloMessage && sequencer.Count > 0) {
                        Message[] hello_replies;
                        lock (sequencer) {
                            hello_replies = new Message[] {
                                new PlayerStatusMessage (TAG) {
                                    PreviousStatus = this.PreviousStatus,
                                    CurrentStatus = this.CurrentStatus
                                },
                                new DownloadProgressMessage (TAG) { DownloadProgress = this.DownloadProgress },
                                new PlayerStateDataChangedMessage (TAG) { Version = player_state_manager.Version, QueueVersion = player_state_manager.QueueVersion, PlayerState = player_state_manager }
                            };
                        }
                        Session.MessageBus.Send (hello_replies);
                    } else if (message is MasterPlayerChangedMessage) {
                        ProcessMasterPlayerChangedMessage (message as MasterPlayerChangedMessage);
                    } else if (message is PlayerStopMessage) {
                        // Only stop if we actually have a source loaded; otherwise another player
                        // launching will take over active status and cause a Stop and rebase before
                        // sending LoadSource.  Luckily this doesn't really matter because of the
                        // causality above; the other player sends a Stop and then LoadSource, so
                        // the stop is immediately followed by load and so none of the player state
                        // is lost.
                        if (CurrentStatus != PlayerStatus.Stopped) {
                            Stop ();
                        }
                    } else if (message is SettingChangedMessage) {
                        SettingsChanged ((message as SettingChangedMessage).SettingName);
                        client_settings_changed = true;
                    } else if (message is RefreshPlayerStateMessage) {
                        // If the message comes from the player, pull down the new state
                        // as a backup, in case Pubsub doesn't respond in time. If there
                        // is no pubsub, then it must come from the player.
                        if (!PubSubConnection.Instance.IsListenerRegistered (SelbevioPlayerBackend.TAG)) {
                            player_state_manager.CheckIfUpdateNeeded ();
                        }
                    } else if (message is SleepTimerMessage) {
                        var sleepTimerMessage = (SleepTimerMessage)message;
                        HandleSleepTimerMessage(sleepTimerMessage.Enabled, sleepTimerMessage.SecondsRemaining);
                    } else if (message is LivePlayerLoadStreamMessage) {
                        // Another player has taken the live stream. Pausing and then clearing the
                        // current source leaves an empty source in the saved state, so a later
                        // state load will not resume the old source.
                        Pause ();
                        ClearPlayerStateManager ();
                    } else if (message is LivePlayerStatusMessage) {
                        LivePlayerStatusMessage live_message = message as LivePlayerStatusMessage;
                        // The live player's status is copied directly into CurrentStatus, with no
                        // OnStatusChanged call, so no pause or buffering timers start or stop
                        // here.
                        this.CurrentStatus = live_message.CurrentStatus;
                    } else {
                        HandleGenericMessage (message);
                    }
                } catch (Exception e2) {
                    Log.Error (TAG, e2, "Unhandled exception for message '{0}'", message);
                }
            }

            if (client_settings_changed) {
                Services.Settings.InvalidateCache ();
            }
        }

        protected virtual void SettingsChanged (string settingsName)
        {
        }

        protected virtual void HandleGenericMessage (Message message)
        {
        }

        /// <summary>
        /// Requests that need master rights, after the state load from disk has finished. The
        /// station test sits inside the source-load branch, so station requests go to
        /// HandleSetStation and other source loads go to LoadSource.
        /// </summary>
        protected virtual void ProcessTakeOverMasterMessage (TakeOverMasterMessage message)
        {
            if (message is SourceLoadRequestMessage) {
                var source_message = message as SourceLoadRequestMessage;
                if (message is StationLoadRequestMessage) {
                    HandleSetStation (message as StationLoadRequestMessage);
                } else {
                    LoadSource (source_message);
                }
            } else if (message is SourceLoadFromQueueRequestMessage) {
                LoadFromQueue ((message as SourceLoadFromQueueRequestMessage).ItemIndex);
            } else if (message is SetStationMessage) {
                // This is the case where we get a SetStationMessage without the StationLoadRequestMessage that normally comes with it.
                // In this case, just load the source at TrackIndex 0
                HandleSetStation (new StationLoadRequestMessage (SelbevioPlayerBackend.TAG) {
                    SourceKey = (message as SetStationMessage).SourceKey
                });
            } else if (message is PlayerCommandMessage) {
                PlayerCommandMessage command_message = message as PlayerCommandMessage;
                PerformPlayerCommand (command_message.Command, command_message.Value);
            } else if (message is LiveStreamPlayerCommandMessage && (object) this is SelbevioLiveBackendPlayerBase) {
                var command_message = message as LiveStreamPlayerCommandMessage;
                if (command_message.Command == PlayerCommand.Pause) {
                    Pause ();
                }
            } else if (message is AddSourcesToQueueMessage) {
                HandleAddToQueue (message as AddSourcesToQueueMessage);
            } else if (message is RemoveSourcesFromQueueMessage) {
                HandleRemoveFromQueue (message as RemoveSourcesFromQueueMessage);
            } else if (message is StationVoteMessage) {
                StationVoteMessage vote_message = message as StationVoteMessage;
                VoteForTrackOnStation (vote_message.StationKey, vote_message.TrackKey, vote_message.Vote);
            } else if (message is SetStationPresetMessage) {
                ChangeStationPreset(((SetStationPresetMessage)message).PresetIndex);
            }
        }

        /// <summary>
        /// A message that names MasterStatus.Me while this instance is not master makes this
        /// instance become master, with the message's accessibility flag deciding whether
        /// activePlayer is published. Any other differing status is adopted: e.g. Elsewhere
        /// received while Me cancels a pending takeover, reloads the saved state, resets playback
        /// and leaves pubsub.
        /// </summary>
        void ProcessMasterPlayerChangedMessage (MasterPlayerChangedMessage message)
        {
            // See if another player is taking over as master
            if (message.MasterStatus == MasterStatus.Me && MasterStatus != MasterStatus.Me) {
                BecomeMaster (message.IsSelbevioServiceAccessible);
            } else if (MasterStatus != message.MasterStatus) {
                // Another player is alive!
                // This will check for the latest player state if we are online
                Log.Info (TAG, "Becoming {0} from IPC", message.MasterStatus);
                CancelScheduledMasterTakeOver ();
                player_state_manager.LoadStateFromDisk ();
                this.MasterStatus = message.MasterStatus;
                Reset ();
                StopListeningToPubSub ();
            }
        }

        /// <summary>
        /// Does nothing if this instance is already master. While not playing it reloads the disk
        /// state and resets before the takeover, so playback resumes from the saved state.
        /// </summary>
        protected void BecomeMaster (bool sendActivePlayer)
        {
            if (MasterStatus != MasterStatus.Me) {
                if (!IsPlaying) {
                    // If we were playing, we can be almost certain our state is the latest,
                    // because the only way we can be playing is if we were never paused,
                    // which means we never started a state sync either. We don't want to
                    // clobber our own state with our old state in this case.
                    player_state_manager.LoadStateFromDisk ();
                    Reset ();
                }
                Log.Info (TAG, "Starting Master Takeover from IPC");
                StartMasterTakeover (sendActivePlayer);
            }
        }

        /// <summary>
        /// Forwards the error to the frontend, then reports it. The reported name has the form
        /// "&lt;MessageType name&gt;", with ".&lt;TrackPlaybackInfoError name&gt;" appended for
        /// track playback errors. Stop runs last, and only when the message asks for it.
        /// </summary>
        public virtual void NotifyError (ErrorMessage errorMessage)
        {
            Log.Warning (TAG, "NotifyError: {0} {1}", errorMessage.ToString (), errorMessage.Message);
            Session.MessageBus.Send (errorMessage);

            string error_name = Enum.GetName (typeof(MessageType), errorMessage.Type);
            if (errorMessage is TrackPlaybackErrorMessage) {
                error_name += "." + Enum.GetName (typeof(TrackPlaybackInfoError), ((TrackPlaybackErrorMessage)errorMessage).PlaybackInfoError);
            }
            EventReporter.TrackError (error_name, errorMessage.Message);

            if (errorMessage.StopPlayback) {
                Stop ();
            }
        }

        public virtual void NotifyTrackReady ()
        {
            EventReporter.TrackStarted ();
        }

        public virtual void NotifyTrackEnded ()
        {
            EventReporter.TrackEnded ();
        }

        public virtual void NotifyManualPause ()
        {
            EventReporter.TrackPaused ();
        }

        public virtual void NotifyManualResume ()
        {
            EventReporter.TrackResumed ();
        }

        private void OnConnectionStatusChanged (object sender, ConnectionStatusArgs args)
        {
            // Online transition: when the previous status counts as offline, the state manager
            // starts its switch back to online. A master instance downgrades itself to Unknown and
            // registers with pubsub again, so the next Connected event sends a fresh masterQuery.
            if (Session.IsSelbevioServiceAccessible) {
                // We are going from Offline To Online, we want to make sure we are
                // ready to startover again. NOTE: If the player was toggled between
                // modes a lot, we would not want to do this scheduled takeover thing.
                bool wasOffline = (args.PreviousStatus & ConnectionStatus.ManuallyOffline) == ConnectionStatus.ManuallyOffline ||
                    !(16 == ((int)args.PreviousStatus & 16));
                if (wasOffline) {
                    player_state_manager.StartTransitionToOnline ();
                    if (MasterStatus == MasterStatus.Me) {
                        // Its possible that we were unable to send our masterQuery to pubsub
                        // while we were offline, and therefore cannot deduce whether or not
                        // we were already the active player... set it to unknown so we send another
                        // one to ensure that we start up properly again here.
                        Log.Info (TAG, "Coming online, Our master status is unknown");
                        MasterStatus = MasterStatus.Unknown;
                        StartListeningToPubSub ();
                    }
                }
            } else {
                // Send Sleepy Message over ipc
                Log.Info (TAG, "Going offline");
                // Going offline: the state manager switches to offline mode and the pubsub
                // handlers are detached. Master status is left unchanged.
                player_state_manager.GoOffline ();
                StopListeningToPubSub ();
            }
        }

        void OnClientDefaultSettingsChanged (object sender, EventArgs args)
        {
            // Each streaming setting overrides the local value only when it is positive. For
            // example, MaxBufferUnderruns of 0 keeps the limit at 5, and a RingBufferAllocation of
            // 0 leaves the stream manager's memory size as it is.
            if (Session.ClientDefaultSettings != null) {
                var settings = Session.ClientDefaultSettings.StreamingSettings;
                buffer_underrun_limit = settings.MaxBufferUnderruns > 0 ? settings.MaxBufferUnderruns : buffer_underrun_limit;
                buffering_timeout = settings.BufferingTimeoutSeconds > 0 ? TimeSpan.FromSeconds (settings.BufferingTimeoutSeconds) : buffering_timeout;
                if (settings.RingBufferAllocation > 0) {
                    StreamManager.MaxMemorySize = settings.RingBufferAllocation;
                }

                Log.Info (TAG, "ClientDefaultSettings.StreamingSettings updated: buffer_underrun_limit {0}, buffering_timeout {1} MaxRingBufferSize {2}", buffer_underrun_limit, buffering_timeout, settings.RingBufferAllocation);
            }
        }

        /// <summary>
        /// The callback checks IsPaused again because playback may have resumed without the future
        /// being cancelled. masterShutdown is published before MasterStatus becomes Unknown,
        /// because SendMasterShutdown only publishes while the status is Me.
        /// </summary>
        void StartPauseTimeoutFuture ()
        {
            pause_timeout_future = Future.ScheduleOnce (DEFAULT_PAUSE_TIMEOUT, () => {
                Log.Info (TAG, "Stopping player due to inactivity");
                if (IsPaused) {
                    SendMasterShutdown ();
                    Stop ();
                    MasterStatus = MasterStatus.Unknown;
                }
            }, ThreadAssist.ProxyToMain);
        }

        void CancelPauseTimeoutFuture ()
        {
            lock (sequencer) {
                if (pause_timeout_future != null) {
                    Log.Info (TAG, "Cancelling pause timeout future");
                    pause_timeout_future.Cancel ();
                    pause_timeout_future = null;
                }
            }
        }

        /// <summary>
        /// The error is chosen when the timer fires, not when it is scheduled. A stream still in
        /// Contacting yields ExcessiveConnectTime, which OnStreamError retries once; any other
        /// status yields ExcessiveBufferingTime, which skips to the next track.
        /// </summary>
        void StartBufferingTimeoutFuture ()
        {
            CancelBufferingTimeoutFuture ();
            buffering_timeout_future = Future.ScheduleOnce (buffering_timeout, () => {
                TrackPlaybackInfoError error = CurrentStatus ==
                    PlayerStatus.Contacting ? TrackPlaybackInfoError.ExcessiveConnectTime : TrackPlaybackInfoError.ExcessiveBufferingTime;
                    Log.Info (TAG, "Stopping player due to excessive buffering time");
                    OnStreamError (CurrentStream, error, null);
            }, ThreadAssist.ProxyToMain);
        }

        void CancelBufferingTimeoutFuture ()
        {
            lock (sequencer) {
                if (buffering_timeout_future != null) {
                    Log.Info (TAG, "Cancelling buffering timeout future");
                    buffering_timeout_future.Cancel ();
                    buffering_timeout_future = null;
                }
            }
        }

        /// <summary>
        /// Clears the current source and saves immediately. CanSave is set first so the scheduled
        /// save is allowed to write; the save callback ignores the result.
        /// </summary>
        void ClearPlayerStateManager ()
        {
            player_state_manager.SetCurrentSource (null, null, false);
            player_state_manager.CanSave = true;
            player_state_manager.ScheduleSaveState (success => {
            });

        }

        // IPlaybackControl
        public Source CurrentSource {
            get {
                return player_state_manager.CurrentSource;
            }
        }

        public bool OfflineOnly {
            get {
                return player_state_manager.OfflineOnly;
            }
        }

        public List<PlaybackKey> PlaybackKeys {
            get {
                return player_state_manager.PlaybackKeys;
            }
        }

        public List<ObjectKey> Queue {
            get {
                return player_state_manager.Queue;
            }
        }

        public Station Station {
            get {
                return player_state_manager.Station;
            }
        }

        public int PresetIndex {
            get {
                return player_state_manager.PresetIndex;
            }
        }

        public bool IsPlaying {
            get {
                return CurrentStatus.IsPlaying ();
            }
        }

        /// <summary>
        /// A pending LockPause makes this true right away, before the platform player reports
        /// Paused.
        /// </summary>
        public virtual bool IsPaused {
            get {
                // Our public API says paused if we are actually Paused or if a user
                // action has caused is_pause_locked to be set.
                return CurrentStatus == PlayerStatus.Paused || is_pause_locked;
            }
        }

        public bool IsBuffering {
            get {
                return CurrentStatus.IsBuffering ();
            }
        }

        public PlayerStatus PreviousStatus { get; private set; }

        public PlayerStatus CurrentStatus { get; protected set; }

        public double DownloadProgress { get; private set; }

        /// <summary>
        /// The base class ignores showUI and only sets Volume.
        /// </summary>
        public virtual void SetVolume (double volume, bool showUI)
        {
            Volume = volume;
        }

        public virtual TimeSpan Duration {
            get {
                return CurrentTrack != null ? CurrentTrack.Duration : TimeSpan.Zero;
            }
        }

        // If we aren't playing right now, mirror Pause() by unlocking pause
        public virtual void Play ()
        {
            UnlockPause ();
        }

        /* Pause lock state helpers. We always Pause via lock or unlock now, but subclasses such as
         * SelbevioPlayer can either cue themselves to the paused state or to the playing state on
         * prepare, depending on is_pause_locked. If they should be cued to playing state on final
         * prepare, they call UnlockPause before the prepare call.
         */
        protected bool IsPauseLocked {
            get {
                return is_pause_locked;
            }
        }

        /// <summary>
        /// The flag is set before Pause, so a subclass that prepares a stream during Pause sees the
        /// lock and stays in the paused state.
        /// </summary>
        public void LockPause ()
        {
            is_pause_locked = true;
            Pause ();
        }

        public void UnlockPause ()
        {
            is_pause_locked = false;
        }

        public string StreamType {
            get {
                // Reads CurrentStream under the lock, since the stream can be swapped or unloaded
                // on another thread during a transition.
                lock (sequencer) {
                    return CurrentStream != null ? CurrentStream.RequestType : null;
                }
            }
        }

        public bool IsOfflineStream {
            get {
                lock (sequencer) {
                    return CurrentStream != null && CurrentStream.IsOfflineStreamable;
                }
            }
        }

        public Uri StreamUri {
            get {
                lock (sequencer) {
                    return CurrentStream != null ? CurrentStream.StreamUri : null;
                }
            }
        }

        // IPlaybackControl
        public void TogglePlay ()
        {
            if (IsPlaying) {
                if (CurrentSource is LiveRadioStream) {
                    StopLivePlayback ();
                } else {
                    Pause ();
                }
                CurrentStatus = PlayerStatus.Paused;
            } else {
                if (CurrentSource is LiveRadioStream) {
                    StartLivePlayback ();
                } else {
                    Play ();
                }
                CurrentStatus = PlayerStatus.Playing;
            }
        }

        /// <summary>
        /// Subclasses return true to have a restart of the current track drop every loaded stream,
        /// including the prebuffered next one, instead of only the current stream.
        /// </summary>
        protected virtual bool ResetNextStreamOnTrackRestart {
            get {
                return false;
            }
        }

        /// <summary>
        /// The subclass is always told about the transition. Streams are unloaded only for manual
        /// plays; an automatic advance keeps CurrentStream so PlayTrackInternal can unload it and
        /// promote a prebuffered NextStream.
        /// </summary>
        private void PrepareForTrackTransition (bool isManualPlay, bool isRestartingCurrentTrack = false)
        {
            lock (sequencer) {
                TransitionTrack (isManualPlay);
                if (isManualPlay) {
                    if (isRestartingCurrentTrack && ResetNextStreamOnTrackRestart) {
                        StreamManager.UnloadAll ();
                        CurrentStream = null;
                        NextStream = null;
                    } else {
                        StreamManager.Unload (CurrentStream);
                        CurrentStream = null;
                    }
                }
            }
        }

        // IPlaybackControl
        private void Reset ()
        {
            PrepareForTrackTransition (true);

            ResetPlatformPlayer ();
        }

        public virtual void Stop ()
        {
            Log.Info (TAG, "Stop Playback!");
            // Reset runs before leaving pubsub, so a stopped player no longer hears remote
            // commands or masterQuery events.
            Reset ();
            StopListeningToPubSub ();
        }

        // IPlaybackControl
        public void SkipNext ()
        {
            SkipNext (true);
        }

        /// <summary>
        /// Free-radio users on a station spend skips. Skips 1 becomes 0 and the count is broadcast,
        /// while a station with no skips left does nothing at all. Automatic advances (manualPlay
        /// false) never spend skips or report TrackSkipped.
        /// </summary>
        protected void SkipNext (bool manualPlay)
        {
            if (manualPlay) {
                Station station = CurrentSource as Station;
                if (station != null && Session.CurrentUser.IsFreeRadio) {
                    if (station.CanSkip) {
                        station.Skips--;
                        EventReporter.TrackSkipped ();
                        PlayTrackFromLoadedSource(SequenceDirection.Next, manualPlay);
                        Session.MessageBus.Send (new SkipCountChangedMessage (TAG) { SkipCount = station.Skips });
                    }
                } else {
                    EventReporter.TrackSkipped ();
                    PlayTrackFromLoadedSource (SequenceDirection.Next, manualPlay);
                }
            } else {
                PlayTrackFromLoadedSource (SequenceDirection.Next, manualPlay);
            }
        }

        // IPlaybackControl
        public void SkipPrevious ()
        {
            SkipPrevious (true);
        }

        /// <summary>
        /// Free-radio users cannot go back. For others, Position past SONG_RESTART_DURATION turns
        /// the request into a restart, reported as a seek to zero for manual requests.
        /// </summary>
        protected void SkipPrevious (bool manualPlay)
        {
            if (Session.CurrentUser != null && Session.CurrentUser.IsFreeRadio) {
                return;
            }

            bool isRestartSong = Position > SONG_RESTART_DURATION;
            SequenceDirection direction = isRestartSong ?
                SequenceDirection.None : SequenceDirection.Previous;
            if (manualPlay && !isRestartSong) {
                EventReporter.TrackSkipped ();
            } else if (manualPlay) {
                EventReporter.TrackSeek (TimeSpan.Zero);
            }

            PlayTrackFromLoadedSource (direction, manualPlay);
        }

        /// <summary>
        /// Unlike SkipNext, the skip count is broadcast even when the station refuses the skip, so
        /// the frontend sees the unchanged count.
        /// </summary>
        public void SkipToTrackIndex (int index)
        {
            Station currentStation = CurrentSource as Station;
            if (currentStation != null && Session.CurrentUser.IsFreeRadio) {
                if (currentStation.CanSkip) {
                    currentStation.Skips--;
                    EventReporter.TrackSkipped ();
                    PlayTrackFromLoadedSource (index, true);
                }
                Session.MessageBus.Send (new SkipCountChangedMessage (TAG) { SkipCount = currentStation.Skips });
            } else {
                EventReporter.TrackSkipped ();
                PlayTrackFromLoadedSource (index, true);
            }
        }

        // IPlaybackControl
        public bool Shuffle {
            get {
                return sequencer.Shuffle;
            }
            set {
                if (sequencer.Shuffle != value) {
                    sequencer.Shuffle = value;
                    OnPlaybackModeChanged ();
                }
            }
        }

        public bool AutoPlay {
            get {
                return player_state_manager.AutoPlay;
            }
            // After a change CheckAutoPlayState attaches or detaches the autoplay station to match
            // the new flag.
            set {
                if (player_state_manager.AutoPlay != value) {
                    player_state_manager.AutoPlay = value;
                    OnPlaybackModeChanged ();
                    CheckAutoPlayState ();
                }
            }
        }

        // IPlaybackControl
        public RepeatMode Repeat {
            get {
                return sequencer.Repeat;
            }
            set {
                if (sequencer.Repeat != value) {
                    sequencer.Repeat = value;
                    OnPlaybackModeChanged ();
                }
            }
        }

        /// <summary>
        /// The shared state manager itself is returned as the JsonObject, not a copy.
        /// </summary>
        public JsonObject CurrentState {
            get {
                return player_state_manager;
            }
        }

        // IPlaybackControl
        public virtual void PerformPlayerCommand (PlayerCommand command, int value)
        {
            if (player_state_manager.IsLoadingFromDisk) {
                return;
            }

            switch (command) {
            case PlayerCommand.Play:
                Play ();
                SendActivePlayer ();
                OnStatusChanged (PlayerStatus.Playing);
                break;
            case PlayerCommand.Pause:
                Pause ();
                SendActivePlayer ();
                OnStatusChanged (PlayerStatus.Paused);
                break;
            case PlayerCommand.SkipNext:
                SkipNext();
                break;
            case PlayerCommand.SkipPrevious:
                SkipPrevious();
                break;
            case PlayerCommand.SeekTo:
                buffer_underrun_count = 0;
                SeekTo (value);
                break;
            case PlayerCommand.SetRepeatMode:
                Repeat = (RepeatMode)value;
                break;
            case PlayerCommand.SetShuffle:
                Shuffle = Convert.ToBoolean(value);
                break;
            case PlayerCommand.SetAutoPlay:
                AutoPlay = Convert.ToBoolean(value);
                break;
            case PlayerCommand.SkipToTrackIndex:
                SkipToTrackIndex (value);
                break;
            case PlayerCommand.VoteUp:
                VoteForTrackOnStation (CurrentSourceKey, this.CurrentTrack.ObjectKey, StationVote.Favorite);
                break;
            case PlayerCommand.VoteSkip:
                VoteForTrackOnStation (CurrentSourceKey, this.CurrentTrack.ObjectKey, StationVote.Skip);
                break;
            case PlayerCommand.VoteDown:
                VoteForTrackOnStation (CurrentSourceKey, this.CurrentTrack.ObjectKey, StationVote.Ban);
                break;
            default:
                Log.Warning (TAG, "Unknown player command: {0}", command);
                break;
            }
        }

        /// <summary>
        /// Keys are added one at a time, in message order.
        /// </summary>
        private void HandleAddToQueue (AddSourcesToQueueMessage message)
        {
            foreach (ObjectKey key in message.SourceKeys) {
                player_state_manager.AddObjectKeyToQueue (key);
            }
        }

        private void HandleRemoveFromQueue (RemoveSourcesFromQueueMessage message)
        {
            // Both indices and keys are passed so the state manager can match them
            // (SafeRemoveItemsFromQueue).
            player_state_manager.SafeRemoveItemsFromQueue (message.Indices.ToArray (), message.SourceKeys.ToArray ());
        }

        public event EventHandler StatusChanged;
        public event EventHandler PositionChanged;
        public event EventHandler DownloadProgressChanged;
        public event EventHandler CompletedSeek;
        public event EventHandler PlaybackModeChanged;
        public event EventHandler CurrentTrackChanged;
        public event EventHandler EndOfSource;
        public event EventHandler PrepareAds;
        public event EventHandler HighAdDebtError;

        /// <summary>
        /// Returns early when the status is unchanged, so timers and messages react only to real
        /// transitions. Paused starts the idle timer; playing or Stopped cancel it. Contacting
        /// resets the underrun count and BufferingStarted adds one, and both restart the buffering
        /// timer; every other status cancels it. For example, with a limit of 5 the sixth
        /// BufferingStarted since the last Contacting raises ExcessiveBufferingCount. The message
        /// is built under the lock but sent outside it.
        /// </summary>
        protected virtual void OnStatusChanged (PlayerStatus newStatus)
        {
            Message status_message = null;
            lock (sequencer) {
                if (CurrentStatus == newStatus) {
                    return;
                }

                PreviousStatus = CurrentStatus;
                CurrentStatus = newStatus;

                if (CurrentStatus == PlayerStatus.Paused) {
                    StartPauseTimeoutFuture ();
                } else if (CurrentStatus.IsPlaying () || CurrentStatus == PlayerStatus.Stopped) {
                    CancelPauseTimeoutFuture ();
                }

                if (CurrentStatus == PlayerStatus.Contacting || CurrentStatus == PlayerStatus.BufferingStarted) {
                    StartBufferingTimeoutFuture ();

                    if (CurrentStatus == PlayerStatus.Contacting) {
                        buffer_underrun_count = 0;
                    } else {
                        buffer_underrun_count++;
                        Log.Info (TAG, "Buffering event count: {0}", buffer_underrun_count);
                        if (buffer_underrun_count > buffer_underrun_limit) {
                            // We exceeded our allowed buffer underrun events -- stop
                            Log.Info (TAG, "Stopping player due to excessive buffering events");
                            CancelBufferingTimeoutFuture ();
                            OnStreamError (CurrentStream, TrackPlaybackInfoError.ExcessiveBufferingCount, null);
                        }
                    }
                } else {
                    CancelBufferingTimeoutFuture ();
                }

                Log.Info (TAG, "OnStatusChanged: {0}->{1}", PreviousStatus, CurrentStatus);

                status_message = new PlayerStatusMessage (TAG) {
                    PreviousStatus = this.PreviousStatus,
                    CurrentStatus = this.CurrentStatus
                };
            }

            Session.MessageBus.Send (status_message);

            if (StatusChanged != null) {
                StatusChanged (this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Uses SendIfRunning, so position ticks are not forced onto a message bus that is not
        /// running. CompletedSeek fires after PositionChanged, and only for seeks.
        /// </summary>
        protected virtual void OnPositionChanged (bool fromSeek = false)
        {
            Session.MessageBus.SendIfRunning (new PositionProgressMessage (TAG) {
                    Position = Position,
                    Duration = Duration,
                    FromSeek = fromSeek
                }
            );

            if (PositionChanged != null) {
                PositionChanged (this, EventArgs.Empty);
            }

            if (fromSeek && CompletedSeek != null) {
                CompletedSeek (this, EventArgs.Empty);
            }
        }

        protected virtual void OnDownloadProgressChanged ()
        {
            Session.MessageBus.SendIfRunning (new DownloadProgressMessage (TAG) { DownloadProgress = this.DownloadProgress });

            if (DownloadProgressChanged != null) {
                DownloadProgressChanged (this, EventArgs.Empty);
            }
        }

        public ObjectKey CurrentSourceKey {
            get {
                return sequencer.CurrentSourceKey;
            }
        }

        /// <summary>
        /// Only the sequencer clear needs the lock. Listeners are told the track changed once the
        /// lock is released.
        /// </summary>
        private void ClearSource ()
        {
            lock (sequencer) {
                sequencer.Clear ();
            }

            OnCurrentTrackChanged ();
        }

        /// <summary>
        /// Index must be below the queue count. The item is removed from the queue before loading,
        /// and TrackIndex -1 leaves the starting track to the sequencer.
        /// </summary>
        private void LoadFromQueue (int index)
        {
            List<ObjectKey> queue = player_state_manager.Queue;
            if (queue != null && queue.Count > index) {
                ObjectKey source_key = queue [index];
                player_state_manager.RemoveItemsFromQueue (new int[] { index });
                LoadSource (new SourceLoadRequestMessage (TAG) {
                    SourceKey = source_key,
                        IsManualPlay = true,
                        TrackIndex = -1
                    });
            } else {
                Log.Error (TAG, "Requested item is out of Queue's bounds");
            }
        }

        // IPlaybackControl
        public virtual void LoadSource (ISourceLoadRequest request)
        {
            LoadSource (request, true);
        }

        // non-free-radio/select a track of a source
        void TransformSourceToFreeRadioStation (Source source, int trackIndex)
        {
            if (Session.CurrentUser != null) {
                if (Session.CurrentUser.IsFreeRadio || Session.CurrentUser.IsPlusSubscriber) {
                    if (!(source is Station)) {
                        if (source == null) {
                            Log.Error (TAG, "StartFreeRadioStation called with null source {0}", source);
                            return;
                        }
                        StationLoadRequestMessage message = new StationLoadRequestMessage (TAG) {
                            IsSyncedOnlyScope = false,
                            IsManualPlay = true
                        };
                        Track track = null;
                        if (trackIndex != -1 && source.HasTracks && source.Tracks.IndexExists (trackIndex)) {
                            track = source.Tracks [trackIndex];
                        }
                        if (track != null && track.HasRadio) {
                            message.SourceKey = track.RadioKey;
                        } else {
                            Log.Info (TAG, "Track doesn't have a station: {0}", track);
                            message.SourceKey = source.RadioKey;
                        }
                        Log.Info (TAG, "Transforming {0} to {1} because Free Radio", source.ObjectKey, message.SourceKey);
                        HandleSetStation (message);

                        ObjectKey objectKey = track == null ? source.ObjectKey : track.ObjectKey;
                        ObjectType sourceType = track == null ? source.Type : track.Type;
                        Session.MessageBus.Send (new FreeRadioStationTakeoverMessage (TAG) { SourceKey = objectKey, SourceType = sourceType });
                    }
                }
            }
        }

        /// <summary>
        /// Plus subscribers only. It picks the station key and the track-or-source key by the same
        /// track rule as TransformSourceToFreeRadioStation, but only tells the frontend; nothing is
        /// loaded here.
        /// </summary>
        private void SendSelectMessage(Source source, int trackIndex)
        {
            if(source == null) {
                Log.Error(TAG, "SendSelectMessage called with null source {0}", source);
                return;
            }
            if (Session.CurrentUser != null) {
                if (Session.CurrentUser.IsPlusSubscriber && !(source is Station)) {
                    Track track = trackIndex != -1 && source.HasTracks && source.Tracks.IndexExists (trackIndex) ? source.Tracks [trackIndex] : null;

                    ObjectKey stationKey = null;
                    ObjectKey trackOrAlbumKey = null;
                    if (track != null && track.HasRadio) {
                        stationKey = track.RadioKey;
                        trackOrAlbumKey = track.ObjectKey;
                    } else {
                        stationKey = source.RadioKey;
                        trackOrAlbumKey = source.ObjectKey;
                    }

                    Session.MessageBus.Send(new SelbevioSelectStationTakeoverMessage(TAG) { SourceKey = trackOrAlbumKey, StationKey = stationKey });
                }
            }
        }

        /// <summary>
        /// With startPlaying false (state restore) nothing is reported and the live flag is kept.
        /// For free or plus users a playing request for a non-station source is resolved first: a
        /// Station is reloaded as a station request, and other sources go through the plus or free
        /// conversion before being sequenced normally. Free-radio users get nothing while offline,
        /// since a radio station cannot be reached.
        /// </summary>
        private void LoadSource (ISourceLoadRequest request, bool startPlaying)
        {
            // Load the source, then potentially play after sequencing is complete.
            if (startPlaying) {
                EventReporter.LoadingSourceForPlayback ();
                playback_control_proxy.IsControllingLiveBackend = false;
            }

            if (Session.CurrentUser != null && (Session.CurrentUser.IsFreeRadio || Session.CurrentUser.IsPlusSubscriber)) {
                // if they want to play a playlist / radiostream SeT_StAtIoN to whatever it is
                // this begins nonselfish playbak, otherwise go ahead and use the backend as they requested
                if (!(request is StationLoadRequestMessage) && startPlaying) {
                    if (!Session.IsSelbevioServiceAccessible && Session.CurrentUser.IsFreeRadio) {
                        // Free radio and no network so we cannot do a transition to radio.
                        return;
                    }

                    // If requesting the Limited Downloads collection, it may be out of date; reload it from server if possible before playing
                    if (request.SourceKey == Session.CurrentUser.LimitedDownloadsKey && Session.IsSelbevioServiceAccessible) {
                        // The limited downloads collection is invalidated before GetSource, so the
                        // fetch below uses fresh contents when the service is reachable.
                        Session.ObjectModels.InvalidateModel (request.SourceKey);
                    }
                    Session.ObjectModels.GetSource<Source> (request.SourceKey, source => {
                        if (source is Station) {
                            LoadSource (new StationLoadRequestMessage (TAG) {
                                SourceKey = source.ObjectKey,
                                IsManualPlay = request.IsManualPlay,
                                TrackIndex = request.TrackIndex,
                                IsSyncedOnlyScope = request.IsSyncedOnlyScope
                            });
                        } else if (!CheckIfPlusOrFreeAndStartStation (source, request.TrackIndex)) {
                            SequenceSource (request, startPlaying);
                        }
                    }, true);
                    return;
                }
            }

            // Regular path: live radio streams go to the live player. Any other source first
            // pauses live playback through a message, then is sequenced here.
            Session.ObjectModels.GetSource<Source> (request.SourceKey, source => {
                if (source is LiveRadioStream) {
                    LoadLiveSource (source as LiveRadioStream);
                    return;
                }
                StopLivePlayback ();
                SequenceSource (request, startPlaying);
            }, true);
        }

        /// <summary>
        /// Returns true, after sending the select takeover, when no LimitedDownloads setting
        /// exists, or when the source is neither the LimitedDownloads collection, a listed track,
        /// nor a source whose chosen track is listed. For example, with trackIndex -1 the first
        /// track (index 0) is checked; if it is not listed the user is moved to a station. False
        /// means the source may be played directly.
        /// </summary>
        private bool StartPlusStationIfNeeded(Source source, int trackIndex)
        {
            if (source == null) {
                return false;
            }

            string limitedDownloads;
            Services.Settings.TryGetValue<string>("LimitedDownloads", out limitedDownloads);
            if(limitedDownloads != null) {
                var limitedTracks = Array.ConvertAll (limitedDownloads.Split(','),
                    item => new ObjectKey (item));

                if(!(source is LimitedDownloads)) {
                    if(!((source is Track) && limitedTracks.Contains (source.ObjectKey))) {
                        // if album, check if the current track is in limited downloads
                        int index = trackIndex > 0 ? trackIndex : 0;

                        if(source.Tracks == null || source.Tracks.Count <= index ||
                            !limitedTracks.Contains(source.Tracks[index])) {
                            SendSelectMessage (source, trackIndex);
                            return true;
                        }
                    }
                }
            } else {
                SendSelectMessage (source, trackIndex);
                return true;
            }
            return false;
        }

        /// <summary>
        /// True means the source was handed to a station flow and must not be sequenced. Callers
        /// reach this only for free-radio or plus users, so the non-plus branch is the free-radio
        /// conversion.
        /// </summary>
        private bool CheckIfPlusOrFreeAndStartStation (Source source, int trackIndex)
        {
            if (Session.CurrentUser == null) {
                return false;
            }
            if (Session.CurrentUser.IsPlusSubscriber) {
                return StartPlusStationIfNeeded(source, trackIndex);
            }
            TransformSourceToFreeRadioStation(source, trackIndex);
            return true;
        }

        /// <summary>
        /// Main thread only. The master status at the start is kept for the log line: if this
        /// instance lost master status while the sequencer worked, the result is dropped. On
        /// success the loaded source plays; on failure an automatic SkipNext moves past the bad
        /// starting point.
        /// </summary>
        private void SequenceSource (ISourceLoadRequest request, bool startPlaying)
        {
            ThreadAssist.AssertInMainThread ();

            MasterStatus oldMasterStatus = MasterStatus;

            if (startPlaying) {
                PrepareForTrackTransition (request.IsManualPlay);
            }

            sequencer.Sequence (request, (success) => {
                var masterStatus = MasterStatus;
                if (masterStatus != MasterStatus.Me) {
                    Log.Info (TAG, "Sequencing of {0} completed, but we aren't master. Was: {1}, Now: {2}",
                        request.SourceKey, oldMasterStatus, masterStatus);
                    return;
                }
                CheckAutoPlayState ();

                if (startPlaying) {
                    OnCurrentTrackChanged ();
                    if (success) {
                        PlayLoadedSource (request.IsManualPlay);
                    } else {
                        SkipNext(false);
                    }
                }
            }, startPlaying);
        }

        /// <summary>
        /// Users not in free radio change the preset through the sequencer; in free radio only the
        /// station's PresetIndex is set in the state manager.
        /// </summary>
        private void ChangeStationPreset (int presetIndex)
        {
            bool isPlusOrFree = !Session.CurrentUser.IsFreeRadio;
            if (isPlusOrFree) {
                sequencer.ChangeStationPreset (presetIndex, presetSuccess => {
                });
            } else {
                player_state_manager.Station.PresetIndex = presetIndex;
            }
        }

        void StopLivePlayback ()
        {
            Session.MessageBus.Send (new LiveStreamPlayerCommandMessage (TAG) {Command = PlayerCommand.Pause});
        }

        void StartLivePlayback ()
        {
            Session.MessageBus.Send (new LiveStreamPlayerCommandMessage (TAG) {Command = PlayerCommand.Play});
        }

        /// <summary>
        /// Pauses this backend before handing the stream key to the live player, so both never play
        /// at once.
        /// </summary>
        void LoadLiveSource (LiveRadioStream source)
        {
            Pause ();
            Session.MessageBus.Send (new LivePlayerLoadStreamMessage (TAG) { SourceKey = source.ObjectKey});
        }

        /// <summary>
        /// Keeps the autoplay station in line with AutoPlay. A non-station source gets the autoplay
        /// station when AutoPlay is on, and loses any station key when it is off. While an
        /// AutoPlayStation is itself the current source, turning AutoPlay off clears it.
        /// </summary>
        private void CheckAutoPlayState ()
        {
            // Should only be called when you modify player_state_manager.CurrentSource
            if (!player_state_manager.IsStationCurrentSource) {
                if (AutoPlay) {
                    if (!(Station is AutoPlayStation)) {
                        Log.Info (TAG, "CheckAutoPlayState setting autoplay station on");
                        HandleSetStation (new StationLoadRequestMessage (TAG) {
                            SourceKey = Session.CurrentUser.AutoplayKey
                        });
                    }
                } else {
                    if (Station != null && Station.ObjectKey != ObjectKey.Empty) {
                        Log.Info (TAG, "CheckAutoPlayState setting autoplay station off");
                        HandleSetStation (new StationLoadRequestMessage (TAG) {
                            SourceKey = ObjectKey.Empty
                        });
                    }
                }
            } else {
                if (player_state_manager.Station is AutoPlayStation) {
                    if (!AutoPlay) {
                        Log.Info (TAG, "CheckAutoPlayState setting autoplay station off while playing");
                        HandleSetStation (new StationLoadRequestMessage (TAG) {
                            SourceKey = ObjectKey.Empty
                        });
                    }
                }
            }
        }

        /// <summary>
        /// The local event fires before the TrackTransitioningMessage is sent over IPC.
        /// </summary>
        protected virtual void OnCurrentTrackChanged ()
        {
            if (CurrentTrackChanged != null) {
                CurrentTrackChanged (this, EventArgs.Empty);
            }

            Session.MessageBus.Send (new TrackTransitioningMessage (TAG));
        }

        /// <summary>
        /// Stopped is reported before the sequencer is cleared, so the status timers settle first.
        /// The end-of-source event and IPC message follow the clear.
        /// </summary>
        protected virtual void OnEndOfSource ()
        {
            OnStatusChanged (PlayerStatus.Stopped);
            ClearSource ();

            if (EndOfSource != null) {
                EndOfSource (this, EventArgs.Empty);
            }

            Session.MessageBus.Send (new PlayerEndOfSourceMessage (TAG));
        }

        protected virtual void OnPlaybackModeChanged ()
        {
            Session.MessageBus.Send (new PlayerPlaybackModeMessage (TAG) {
                    RepeatMode = Repeat,
                    Shuffle = Shuffle,
                    AutoPlay = AutoPlay
                });

            if (PlaybackModeChanged != null) {
                PlaybackModeChanged (this, EventArgs.Empty);
            }
        }

        // IPlaybackControl
        public virtual Track CurrentTrack {
            // CurrentStream is read once into a local, so a concurrent swap cannot make the null
            // test and the Track read see different streams.
            get {
                AudioStream stream = CurrentStream;
                return stream == null ? null : stream.Track;
            }
        }

        // IPlaybackControl
        public PlaybackKey CurrentPlaybackKey {
            get {
                return sequencer.CurrentTrackKey;
            }
        }

        public PlaybackKey NextTrackKey {
            get {
                return sequencer.NextTrackKey;
            }
        }

        // IPlaybackControl
        /// <summary>
        /// Should only be called when sequencer is not currently sequencing a Source
        /// </summary>
        public void PlayLoadedSource (bool isManualPlay = true)
        {
            PlayTrackFromLoadedSource (advance => sequencer.Advance (SequenceDirection.None, advance), isManualPlay, false);
        }

        private void PlayTrackFromLoadedSource (int index, bool isManualPlay)
        {
            // Jumping to an index never waits for the manual-play delay and never counts as a
            // restart.
            PlayTrackFromLoadedSource (advance => sequencer.Advance (index, advance), isManualPlay, false, false);
        }

        private void PlayTrackFromLoadedSource (SequenceDirection direction, bool isManualPlay)
        {
            // Only SequenceDirection.None counts as restarting the current track, which lets
            // ResetNextStreamOnTrackRestart drop the prebuffered stream.
            bool isRestartingCurrentTrack = direction == SequenceDirection.None;
            PlayTrackFromLoadedSource (advance => sequencer.Advance (direction, advance), isManualPlay, true, isRestartingCurrentTrack);
        }

        private void PlayTrackFromLoadedSource (Action<Action<SequencerResponse, SourceLoadRequestMessage>> advance,
            bool isManualPlay, bool manualPlayShouldDelay, bool isRestartingCurrentTrack = false)
        {
            // Calls from other threads are re-posted to the main thread and this call returns at
            // once.
            if (!ThreadAssist.InMainThread) {
                ThreadAssist.ProxyToMain (() => PlayTrackFromLoadedSource (advance, isManualPlay, false, false));
                return;
            }

            // A track is about to start, so an idle-pause shutdown must not fire.
            CancelPauseTimeoutFuture ();

            AudioStream stream = null;
            bool ready = false;
            double progress = 0;
            PlaybackKey current_track = null;
            lock (sequencer) {
                Log.Info (TAG, "PlayTrackFromLoadedSource: isManualPlay={0} current={1}", isManualPlay, CurrentPlaybackKey);
                PrepareForTrackTransition (isManualPlay, isRestartingCurrentTrack);
            }

            // Runs when the sequencer has moved. For free or plus users on a non-station source,
            // the conversion check runs first: plus users whose track is not a limited download
            // stop here, while free-radio users continue after the station request. Offline
            // free-radio users stop too.
            advance ((sequencer_response, message) => {
                lock (sequencer) {
                    if (Session.CurrentUser != null && (Session.CurrentUser.IsFreeRadio || Session.CurrentUser.IsPlusSubscriber)) {
                        if (!(sequencer.CurrentSource is Station)) {
                            if (Session.IsSelbevioServiceAccessible) {
                                if (CheckIfPlusOrFreeAndStartStation (sequencer.CurrentSource, sequencer.CurrentTrackKey.SequencerIndex)) {
                                    if (Session.CurrentUser.IsFreeRadio) {
                                        Log.Info (TAG, "User is in free radio mode, but current source is not a station. Converting.");
                                    } else if (Session.CurrentUser.IsPlusSubscriber) {
                                        Log.Info (TAG, "User is a Select subscriber but current source is not a station and not in their downloads set.");
                                        return;
                                    }
                                }
                            } else if (Session.CurrentUser.IsFreeRadio) {
                                return;
                            }
                        }
                    }

                    current_track = CurrentPlaybackKey;
                    // Each newly resolved track gets one automatic retry on ExcessiveConnectTime.
                    retry_track_on_error = true;

                    // SourceLoaded means the sequencer loaded a new source (e.g. from the queue),
                    // so play starts over from it without delay. A normal advance with a real key
                    // starts the stream, after MANUAL_PLAY_DELAY when a manual skip allows it. A
                    // default or NoChange response with an empty key reports an unstreamable
                    // track.
                    if (sequencer_response == SequencerResponse.SourceLoaded) {
                        PlayLoadedSource (false);
                    } else if (sequencer_response != SequencerResponse.EndOfSource &&
                        sequencer_response != SequencerResponse.NoMoreAvailableTracks && current_track != PlaybackKey.Empty) {
                        if (isManualPlay && manualPlayShouldDelay) {
                            UpdateFuturePlay (current_track);
                        } else {
                            CancelFuturePlay ();
                            Log.Info (TAG, "Playing track directly, key: {0}", current_track);
                            stream = PlayTrackInternal (current_track, isManualPlay, out progress);
                            ready = stream.IsReady;
                        }
                    } else if (sequencer_response == default (SequencerResponse) ||
                        sequencer_response == SequencerResponse.NoChange) {
                        if (current_track == PlaybackKey.Empty) {
                            Log.Info (TAG, "Unable to stream current track");
                            NotifyTrackPlaybackError ();
                        }
                    }
                }

                // Listeners hear of the track change before end-of-source handling.
                // NoMoreAvailableTracks raises a stopping error and resets. Otherwise the current
                // progress is always sent so the frontend shows it at once.
                OnCurrentTrackChanged ();

                if (sequencer_response == SequencerResponse.EndOfSource) {
                    OnEndOfSource ();
                } else if (sequencer_response == SequencerResponse.NoMoreAvailableTracks) {
                    NotifyTrackPlaybackError ();
                    Reset ();
                } else {
                    SendStreamDownloadProgress (current_track, progress, true);
                }

                // A stream that was already ready (e.g. promoted or offline) is handled here,
                // because its ready event may have fired before it became CurrentStream.
                if (stream != null && ready) {
                    Log.Info (TAG, "Short cutting ready stream");
                    HandleReadyStream (stream);
                }
            });
        }

        private void NotifyTrackPlaybackError ()
        {
            // The source's track key is reported only when the index falls within its TrackKeys;
            // otherwise ObjectKey.Empty is sent. StopPlayback true makes NotifyError call Stop.
            bool is_valid = sequencer.CurrentSource != null && sequencer.CurrentSource.TrackKeys != null && sequencer.CurrentIndex < sequencer.CurrentSource.TrackKeys.Length;
            ObjectKey source_key = is_valid ? sequencer.CurrentSource.TrackKeys[sequencer.CurrentIndex] : ObjectKey.Empty;

            NotifyError (new TrackPlaybackErrorMessage (TAG) {
                TrackKey = source_key,
                Index = sequencer.CurrentIndex,
                StopPlayback = true,
                PlaybackInfoError = TrackPlaybackInfoError.UnableToStreamTrack,
                Message = null
            });
        }

        /// <summary>
        /// Debounce for manual skips. Every call cancels the pending play, and the callback plays
        /// only if the key is still the current one. Three skips pressed within 150 ms therefore
        /// load only the last track.
        /// </summary>
        private void UpdateFuturePlay (PlaybackKey key)
        {
            CancelFuturePlay ();
            manual_play_future = Future.ScheduleOnce (MANUAL_PLAY_DELAY, () => {
                AudioStream stream;
                bool ready;
                double progress;
                lock (sequencer) {
                    manual_play_future = null;
                    if (key != CurrentPlaybackKey) {
                        return;
                    }
                    Log.Info (TAG, "Playing track in future, key: {0}", key);
                    stream = PlayTrackInternal (key, true, out progress);
                    ready = stream.IsReady;
                }

                if (stream != null && ready) {
                    Log.Info (TAG, "Short cutting ready stream in future");
                    SendStreamDownloadProgress (key, progress, true);
                    HandleReadyStream (stream);
                }
            });
        }

        // We need to make sure we don't play the same scheduled track twice
        private void CancelFuturePlay ()
        {
            lock (sequencer) {
                if (manual_play_future != null) {
                    manual_play_future.Cancel ();
                    manual_play_future = null;
                }
            }
        }

        /// <summary>
        /// Unloads the current stream, then checks the prebuffered NextStream. A disposed one is
        /// dropped; one for neither this track nor the sequencer's next key is unloaded; one for
        /// this track is promoted. A NextStream that matches only NextTrackKey is kept for later.
        /// Without a promotion a new stream is loaded, with the track's duration in seconds. Both
        /// paths report Contacting, which starts the buffering timer.
        /// </summary>
        private AudioStream PlayTrackInternal (PlaybackKey track, bool isManualPlay, out double downloadProgress)
        {
            EventReporter.TrackLoading ();

            // Now make sure everything is kosher.
            // Unload the current playing track, and replace it with next, if it's set.
            // Then reset next
            lock (sequencer) {
                if (CurrentStream != null) {
                    StreamManager.Unload (CurrentStream);
                    CurrentStream = null;
                }

                // Make absolutely sure our Current track is Next track because we might have polled for updated queues in that time
                if (NextStream != null) {
                    if (NextStream.IsDisposed) {
                        NextStream = null;
                    } else if (NextStream.PlaybackKey != track && NextStream.PlaybackKey != NextTrackKey) {
                        StreamManager.Unload (NextStream);
                        NextStream = null;
                        // If the track we back are supposed to play next is the same, promote it
                    } else if (NextStream.PlaybackKey == track) {
                        Log.Info (TAG, "Using prebuffered stream, buffered={0}, ready={1}: {2}", NextStream.BytesBuffered, NextStream.IsReady, NextStream);
                        CurrentStream = NextStream;
                        NextStream = null;
                        // This is to quickly refresh the UI
                        OnStatusChanged (PlayerStatus.Contacting);
                    }
                }

                if (CurrentStream == null) {
                    // We don't modify the current track if it is still loading, so as to avoid
                    // abandoning the connection, and having to transition into the efficinet
                    // playback via second stream.
                    var quality = Session.PreferedStreamQuality;
                    int duration = GetTrackDuration(track);
                    CurrentStream = StreamManager.Load (track, quality, isManualPlay, null, duration);

                    OnStatusChanged (PlayerStatus.Contacting);
                    Log.Info (TAG, "PlayTrack: Created new stream: {0}, quality: {1}", CurrentStream, quality);
                }

                // Cleared so HandleReadyStream loads the new stream into the platform player
                // exactly once.
                current_track_is_loaded = false;

                downloadProgress = CurrentStream.PercentDownloaded;
                return CurrentStream;
            }
        }

        // IPlaybackControl
        public abstract bool CanPause { get; }

        // IPlaybackControl
        public abstract bool CanSeek { get; }

        /// <summary>
        /// Private setter: only this class swaps streams, always under lock (sequencer).
        /// </summary>
        public Syroza.Selbevio.Net.Secret.AudioStream CurrentStream { get; private set; }

        // prebuffer
        protected AudioStream NextStream { get; private set; }

        private bool IsStreamForCurrentTrack (AudioStream stream)
        {
            lock (sequencer) {
                return stream != null && stream == CurrentStream;
            }
        }

        private bool IsStreamForNextTrack (AudioStream stream)
        {
            lock (sequencer) {
                return stream != null && stream == NextStream;
            }
        }

        protected bool IsLastPlayableStreamInSource (AudioStream stream)
        {
            lock (sequencer) {
                // Asks the sequencer whether the stream's key is the last one that can be played,
                // so subclasses can decide what to do at the end of a source.
                return stream != null && sequencer.IsLastPlayableKeyInSource (stream.PlaybackKey);
            }
        }

        // Subclasses should call this if they need to do specific prep work
        protected abstract void ResetPlatformPlayer ();
        /// <summary>
        /// Called under lock (sequencer) from HandleReadyStream once CurrentStream is ready.
        /// </summary>
        protected abstract void LoadStreamForPlayback ();
        protected abstract bool PrebufferNextTrack { get; }

        /// <summary>
        /// TrackReady is reported on every call, but the platform load and the active-player
        /// announcement happen once per stream. A manual play announces this instance as the active
        /// player. A stream that is already fully loaded gets its fully-loaded handling here, since
        /// that event may have fired already.
        /// </summary>
        private void HandleReadyStream (AudioStream stream)
        {
            EventReporter.TrackReady ();

            lock (sequencer) {
                if (current_track_is_loaded) {
                    return;
                }
                LoadStreamForPlayback ();
                current_track_is_loaded = true;
                if (stream.IsManualPlay) {
                    SendActivePlayer ();
                }
            }

            if (stream.IsFullyLoaded) {
                OnStreamFullyLoaded (stream);
            }
        }

        /// <summary>
        /// Progress is stored only for the current key. It is sent when forced, when complete
        /// (&gt;= 1), or at most once a second otherwise. For example, updates at 0.2 s intervals
        /// reach the frontend about every fifth time.
        /// </summary>
        protected void SendStreamDownloadProgress (PlaybackKey key, double progress, bool alwaysSend = false)
        {
            bool send = false;
            lock (sequencer) {
                if (CurrentPlaybackKey == key) {
                    DownloadProgress = progress;

                    if (alwaysSend || DownloadProgress >= 1 ||
                        DateTime.Now - last_download_progress_changed_event_time > TimeSpan.FromSeconds (1)) {
                        last_download_progress_changed_event_time = DateTime.Now;
                        send = true;
                    }
                }
            }

            if (send) {
                OnDownloadProgressChanged ();
            }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue, so the first update for any stream is always sent.
        /// </summary>
        DateTime last_download_progress_changed_event_time;

        private void SendMasterPlayerChanged ()
        {
            Session.MessageBus.Send (new MasterPlayerChangedMessage (TAG) {
                MasterStatus = this.MasterStatus,
                IsSelbevioServiceAccessible = Session.IsSelbevioServiceAccessible
            });
        }

        protected void StartListeningToPubSub ()
        {
            // Handlers are attached only when the registration succeeds, so repeated calls never
            // double-subscribe. StopListeningToPubSub mirrors this with deregistration.
            if (PubSubConnection.Instance.RegisterListener (TAG, this)) {
                PubSubConnection.Instance.PubSubStateChanged += OnPubSubStateChanged;
                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;
            }
        }

        protected void StopListeningToPubSub ()
        {
            if (PubSubConnection.Instance.DeregisterListener (TAG)) {
                PubSubConnection.Instance.PubSubStateChanged -= OnPubSubStateChanged;
                PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;
            }
        }

        /// <summary>
        /// On connect, both topics are subscribed. Unless a takeover is in progress, a playing
        /// instance schedules its own takeover and an idle one schedules the end of the online
        /// transition. Then a masterQuery asks which player is active.
        /// </summary>
        protected void OnPubSubStateChanged (PubSubState oldState, PubSubState newState)
        {
            if (newState == PubSubState.Connected) {
                PubSubConnection.Instance.SubscribeToTopic (PubSubConnection.Instance.UserTopic);
                PubSubConnection.Instance.SubscribeToTopic (PubSubConnection.Instance.PlayerTopic);
                if (!is_becoming_master) {
                    if (IsPlaying) {
                        ScheduleMasterTakeover ();
                    } else {
                        ScheduleEndPlayerStateTransition ();
                    }
                    SendMasterQuery ();
                }
            }
        }

        protected virtual void OnPubSubPlayingElsewhere ()
        {
            Log.Info (TAG, "PubSub says we are no longer the master player, pausing now");
            Stop ();
            MasterStatus = MasterStatus.Elsewhere;
        }

        /// <summary>
        /// Only player and user topic events are read, and only by the master. Another player's
        /// activePlayer or masterPlayer name stops this instance and demotes it to Elsewhere.
        /// Either event then cancels pending takeovers and ends the online transition with the
        /// resulting status. Version events ask the state manager to pull newer state, with one
        /// version taken from the message and the other kept as it is.
        /// </summary>
        private void OnPubSubMessageReceived (string topic, JsonObject message)
        {
            if (topic != PubSubConnection.Instance.PlayerTopic && topic != PubSubConnection.Instance.UserTopic) {
                return;
            }

            string event_name = message.GetValueOrDefault<string> ("event");
            if (MasterStatus != MasterStatus.Me) {
                Log.Warning (TAG, "Player MasterStatus is {0}, we should not be handling these events, ignoring.", MasterStatus);
                return;
            }

            switch (event_name) {
            case "activePlayer":
            case "masterPlayer":
                string player_name = message.GetValueOrDefault<string> ("name");
                if (MasterPlayerName != player_name) {
                    OnPubSubPlayingElsewhere ();
                }
                CancelScheduledMasterTakeOver ();
                CancelEndPlayerStateTransition ();
                player_state_manager.EndTransitionToOnline (MasterStatus);
                break;
            case "masterQuery":
                if (MasterStatus == MasterStatus.Me) {
                    SendActivePlayer ();
                }
                break;
            case "remote":
                if (MasterStatus == MasterStatus.Me) {
                    try {
                        HandleRemoteControlMessage (message ["command"] as JsonObject);
                    } catch (Exception e) {
                        Log.Error (TAG, e, "Failed to handle remote control message: {0}", message.ToString ());
                    }
                }
                break;
            case "playerStateChanged":
                if (MasterStatus != MasterStatus.Elsewhere) {
                    player_state_manager.CheckIfUpdateNeeded (message.GetValueOrDefault<int> ("version"), player_state_manager.QueueVersion);
                }
                break;
            case "queueChanged":
                if (MasterStatus != MasterStatus.Elsewhere) {
                    player_state_manager.CheckIfUpdateNeeded (player_state_manager.Version, message.GetValueOrDefault<int> ("version"));
                }
                break;
            }
        }

        /// <summary>
        /// Acts only as master. Missing arguments are logged and ignored. Exceptions thrown here,
        /// such as an out-of-range volume, are caught and logged by OnPubSubMessageReceived. Queue
        /// edits go through the sequencer, while next, previous and toggle go through the playback
        /// proxy.
        /// </summary>
        private void HandleRemoteControlMessage (JsonObject message)
        {
            if (MasterStatus != MasterStatus.Me) {
                return;
            }

            string type = message.GetValueOrDefault<string> ("type");
            if (String.IsNullOrEmpty (type)) {
                return;
            }

            switch (type) {
            case "set":
                HandleRemoteControlSetterMessage (message);
                break;
            case "removeFromQueue":
                if (!message.ContainsKey ("index")) {
                    Log.Error (TAG, "removeFromQueue: Missing index, JSON={0}", message);
                    return;
                }
                sequencer.RemoveItemsFromQueue (new int[] { message.GetValueOrDefault<int> ("index") });
                break;
            case "queueSource":
                sequencer.AddItemToQueue (new ObjectKey (message ["key"] as string));
                break;
            case "enqueueCurrentSource":
                sequencer.EnqueueCurrentSource ();
                break;
            case "moveQueuedSource":
                if (!message.ContainsKey ("from") || !message.ContainsKey ("to")) {
                    Log.Error (TAG, "moveQueuedSource: Missing args, JSON={0}", message);
                    return;
                }
                sequencer.MoveItemInQueue (message.GetValueOrDefault<int> ("from"), message.GetValueOrDefault<int> ("to"));
                break;
            case "clearQueue":
                sequencer.ClearQueue ();
                break;
            case "next":
                playback_control_proxy.SkipNext ();
                break;
            case "previous":
                playback_control_proxy.SkipPrevious ();
                break;
            case "togglePause":
                playback_control_proxy.TogglePlay ();
                SendActivePlayer ();
                break;
            case "playSource":
                if (!message.ContainsKey ("key")) {
                    Log.Error (TAG, "playSource: Missing key, JSON={0}", message);
                    return;
                }
                LoadSource (new SourceLoadRequestMessage (TAG) {
                    SourceKey = (ObjectKey)(message ["key"] as string),
                    IsManualPlay = true,
                    TrackIndex = message.GetValueOrFallback<int> (-1, "index")
                });
                break;
            case "playQueuedSource":
                if (!message.ContainsKey ("queueIndex")) {
                    Log.Error (TAG, "playQueuedSource: Missing queueIndex, JSON={0}", message);
                    return;
                }
                // The queued key is read, removed from the queue and then loaded. sourceIndex
                // defaults to -1, which leaves the starting track to the sequencer.
                int queue_index = message.GetValueOrDefault<int> ("queueIndex");
                int source_index = message.GetValueOrFallback<int> (-1, "sourceIndex");
                ObjectKey queued_key = player_state_manager.Queue [queue_index];
                player_state_manager.RemoveItemsFromQueue (new int[] { queue_index });
                LoadSource (new SourceLoadRequestMessage (TAG) {
                    IsManualPlay = true,
                    SourceKey = queued_key,
                    TrackIndex = source_index
                });
                break;
            case "setStationPreset":
                int preset_index = message.GetValueOrDefault<int> ("presetIndex");
                ChangeStationPreset (preset_index);
                break;
            default:
                Log.Warning (TAG, "HandleRemoteControlMessage could not handle type {0}", type);
                break;
            }
        }

        /// <summary>
        /// Setters named by "key" apply "value". Volume must be within [0, 1]; for example 1.2
        /// throws. sourcePosition jumps to that track index as a manual play.
        /// </summary>
        private void HandleRemoteControlSetterMessage (JsonObject message)
        {
            switch (message ["key"] as string) {
            case "autoPlay":
                AutoPlay = message.GetValueOrDefault<bool> ("value");
                break;
            case "shuffle":
                Shuffle = message.GetValueOrDefault<bool> ("value");
                break;
            case "repeat":
                Repeat = (RepeatMode)message.GetValueOrDefault<int> ("value");
                break;
            case "volume":
                double volume = message.GetValueOrDefault<double> ("value");
                if (volume < 0 || volume > 1) {
                    throw new ArgumentException ("HandleRemoteControlSetterMessage got unexpected volume value " + volume);
                }
                Volume = volume;
                break;
            case "sourcePosition":
                PlayTrackFromLoadedSource (message.GetValueOrDefault<int> ("value"), true);
                break;
            case "station":
                HandleSetStation (new StationLoadRequestMessage (TAG) {
                    SourceKey = (ObjectKey)(string)message ["value"]
                });
                break;
            default:
                Log.Warning (TAG, "Unhandled remote control set message!");
                break;
            }
        }

        /// <summary>
        /// When a station is current: a different key (or no source) unloads and swaps the station,
        /// and ObjectKey.Empty ends the source. The same station is reloaded for regular users and
        /// resumed for free-radio users who are not playing. Otherwise a manual request swaps the
        /// station if it differs, then loads it. A non-manual one only records the station without
        /// playing.
        /// </summary>
        private void HandleSetStation (StationLoadRequestMessage message)
        {
            Log.Info (TAG, "HandleSetStation");
            if (player_state_manager.IsStationCurrentSource) {
                bool is_same_station = message.SourceKey == sequencer.CurrentSource.ObjectKey;
                if (player_state_manager.CurrentSource == null || !is_same_station) {
                    PrepareForTrackTransition (message.IsManualPlay);
                    player_state_manager.SetStation (message.SourceKey, () => {
                        if (message.SourceKey != ObjectKey.Empty) {
                            LoadSource (message);
                        } else {
                            OnEndOfSource ();
                        }
                    });
                } else if (!Session.CurrentUser.IsFreeRadio && !Session.CurrentUser.IsPlusSubscriber) {
                    LoadSource (message);
                } else if (Session.CurrentUser.IsFreeRadio && !Implementation.IsPlaying) {
                    Implementation.Play ();
                }
            } else if (message.IsManualPlay) {
                if (player_state_manager.Station != null && player_state_manager.Station.ObjectKey != message.SourceKey) {
                    PrepareForTrackTransition (message.IsManualPlay);
                    player_state_manager.SetStation (message.SourceKey, () => {
                        LoadSource (message);
                    });
                } else {
                    LoadSource (message);
                }
            } else {
                player_state_manager.SetStation (message.SourceKey, () => {
                });
            }
        }

        /// <summary>
        /// A ban is applied locally only when the station allows skipping, this instance is master
        /// and the vote is for the current station. Banning the playing track replays the same
        /// index, posted to the main thread. The vote is always sent to the web service, and the
        /// station is extended once the reply arrives, whether or not it succeeded.
        /// </summary>
        public virtual void VoteForTrackOnStation (ObjectKey stationKey, ObjectKey trackKey, StationVote vote)
        {
            bool remove_track = vote == StationVote.Ban && Station != null && Station.CanSkip;
            remove_track &= MasterStatus == MasterStatus.Me && (ObjectKey)Station == stationKey;
            if (remove_track) {
                bool is_current_track = (ObjectKey)CurrentPlaybackKey == trackKey;
                player_state_manager.RemoveTrackFromStation (trackKey, false);
                if ((ObjectKey)CurrentSource == stationKey && is_current_track) {
                    int currentIndex = sequencer.CurrentIndex;
                    ThreadAssist.ProxyToMainAlways (() => SkipToTrackIndex (currentIndex));
                }
            }

            SelbevioServices.WebService.VoteForTrackOnStation (response => {
                if (response.Success && response.Result) {
                    Log.Info (TAG, "Successfully voted for a track");
                } else {
                    Log.Error (TAG, response.Exception, "Failed to vote for track {0} on {1} with value {2}", trackKey, stationKey, vote);
                }
                player_state_manager.ExtendStation (null);
            }, stationKey, trackKey, vote);
        }

        /// <summary>
        /// Bursts of state-manager property changes within 10 ms collapse into one
        /// PlayerStateDataChangedMessage.
        /// </summary>
        private readonly TimeSpan SEND_PLAYER_STATE_DEBOUNCE_WAIT = TimeSpan.FromMilliseconds (10);
        ICancelable debounced_send_player_state;
        private void ScheduleSendPlayerStateMessage ()
        {
            debounced_send_player_state = Future.Debounce (debounced_send_player_state, SEND_PLAYER_STATE_DEBOUNCE_WAIT, SendPlayerStateMessage);
        }

        void SendPlayerStateMessage ()
        {
            Log.Info(TAG, "Sending player state to the frontend");
            // Nothing is sent while the live backend is in control, so the frontend does not mix
            // this state with the live player's.
            if (!playback_control_proxy.IsControllingLiveBackend) {
                // avoid player state changed message confusion
                Session.MessageBus.Send(new PlayerStateDataChangedMessage(TAG) {
                    Version = player_state_manager.Version,
                    QueueVersion = player_state_manager.QueueVersion,
                    PlayerState = player_state_manager
                });
            }
        }

        /// <summary>
        /// Restores the saved source without starting playback. Stations need no reload, except
        /// that an offline taste-profile station not made offline is cleared. Live streams are
        /// skipped. Other sources are sequenced at the saved position, with startPlaying false.
        /// </summary>
        private void LoadSourceFromPlayerState ()
        {
            if (player_state_manager.CurrentSource != null) {
                // We already populated current_source from player_state_manager
                if (player_state_manager.IsStationCurrentSource) {
                    TasteProfileStation station = player_state_manager.Station as TasteProfileStation;
                    if (!Session.IsSelbevioServiceAccessible && station != null && !station.IsOfflineGenerated) {
                        player_state_manager.SetCurrentSource (null, true);
                        return;
                    } else {
                        // the next track, if applicable, will be queued/enqueued when the backend has received master status
                        // the downloaded event handler will always check to see if a next track is actually necessary
                        return;
                    }
                }

                var request = new SourceLoadRequestMessage (TAG);

                if (player_state_manager.CurrentSource is LiveRadioStream) {
                    return;
                }

                // non status message and not a station
                request.SourceKey = player_state_manager.CurrentSource.ObjectKey;
                request.TrackIndex = player_state_manager.CurrentSourcePosition;
                request.IsSyncedOnlyScope = player_state_manager.OfflineOnly;
                request.IsManualPlay = true;

                LoadSource (request, false);
            }
        }

        public void ClearSavedState ()
        {
            try {
                player_store.Remove ("state");
            } catch (Exception e) {
                Log.Error (TAG, e, "Exception when trying to clear player state");
            }
        }

        ICancelable scheduled_end_playerstate_transition;
        /// <summary>
        /// Skipped while a master takeover is pending, since that takeover also ends the
        /// transition. Otherwise, after 5 s, the online transition ends with whatever master status
        /// holds then.
        /// </summary>
        private void ScheduleEndPlayerStateTransition ()
        {
            if (scheduled_master_takeover != null) {
                // if a player comes online but we are going to be taking over masterness
                // then we should not schedule an end_playerstate_transition, because the player
                // we just took over the session from will finish the transition
                return;
            }

            CancelEndPlayerStateTransition ();
            scheduled_end_playerstate_transition = Future.ScheduleOnce (MASTER_TAKEOVER_WAIT_TIME, () => {
                scheduled_end_playerstate_transition = null;
                player_state_manager.EndTransitionToOnline (MasterStatus);
            }, ThreadAssist.ProxyToMainAlways);
        }

        private void CancelEndPlayerStateTransition ()
        {
            if (scheduled_end_playerstate_transition != null) {
                scheduled_end_playerstate_transition.Cancel ();
                scheduled_end_playerstate_transition = null;
            }
        }

        /// <summary>
        /// Starts at the enum's default value until a takeover or a pubsub or IPC message sets it.
        /// </summary>
        MasterStatus master_status;
        public string MasterPlayerName { get { return PubSubConnection.Instance.PlayerName; } }

        public MasterStatus MasterStatus {
            get {
                return master_status;
            }
            // Only real changes broadcast a MasterPlayerChangedMessage over IPC and then raise
            // MasterPlayerChanged.
            private set {
                if (master_status != value) {
                    var old_status = master_status;
                    master_status = value;
                    SendMasterPlayerChanged ();
                    OnMasterPlayerChanged (old_status, value);
                }
            }
        }
        public event EventHandler MasterPlayerChanged;
        protected void OnMasterPlayerChanged (MasterStatus oldStatus, MasterStatus newStatus)
        {
            if (MasterPlayerChanged != null) {
                MasterPlayerChanged (this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Offline, the message is dropped and the callback never runs. While pubsub is not
        /// connected, a one-shot handler publishes on the next Connected event, runs the callback
        /// and removes itself.
        /// </summary>
        protected void SafePubSubPublishToPlayerTopic (string message, Action message_sent_callback)
        {
            if (!Session.IsSelbevioServiceAccessible) {
                return;
            }

            if (PubSubConnection.Instance.CurrentState == PubSubState.Connected) {
                PubSubConnection.Instance.Publish (PubSubConnection.Instance.PlayerTopic, message);
                if (message_sent_callback != null) {
                    message_sent_callback ();
                }
            } else {
                Action<PubSubState, PubSubState> pubsub_connected = null;
                pubsub_connected = (oldState, newState) => {
                    if (newState == PubSubState.Connected) {
                        PubSubConnection.Instance.PubSubStateChanged -= pubsub_connected;
                        PubSubConnection.Instance.Publish (PubSubConnection.Instance.PlayerTopic, message);
                        if (message_sent_callback != null) {
                            message_sent_callback ();
                        }
                    }
                };
                PubSubConnection.Instance.PubSubStateChanged += pubsub_connected;
            }
        }

        ICancelable scheduled_master_takeover;
        /// <summary>
        /// Gives other players 5 s to announce themselves. An activePlayer or masterPlayer event in
        /// that window cancels it. If it fires and the status is not Elsewhere, this instance takes
        /// over; in both cases the online transition then ends.
        /// </summary>
        private void ScheduleMasterTakeover ()
        {
            Log.Info (TAG, "Schedule Master Takeover");
            CancelEndPlayerStateTransition ();
            CancelScheduledMasterTakeOver ();
            scheduled_master_takeover = Future.ScheduleOnce (MASTER_TAKEOVER_WAIT_TIME, () => {
                Log.Info (TAG, "Scheduled Master Takeover firing, Current Status={0}", MasterStatus);
                scheduled_master_takeover = null;
                if (MasterStatus != MasterStatus.Elsewhere) {
                    StartMasterTakeover (Session.IsSelbevioServiceAccessible);
                } else {
                    CancelEndPlayerStateTransition ();
                }
                player_state_manager.EndTransitionToOnline (MasterStatus);
            }, ThreadAssist.ProxyToMainAlways);
        }

        private void CancelScheduledMasterTakeOver ()
        {
            if (scheduled_master_takeover != null) {
                scheduled_master_takeover.Cancel ();
                scheduled_master_takeover = null;
            }
        }

        bool is_becoming_master;
        /// <summary>
        /// Pending schedules are cancelled first. is_becoming_master keeps OnPubSubStateChanged
        /// from scheduling another takeover. It stays set until the web service confirms the active
        /// player, or is cleared at once when nothing is published.
        /// </summary>
        private void StartMasterTakeover (bool sendActivePlayer)
        {
            Log.Info (TAG, "Starting master takeover, send: {0}", sendActivePlayer);
            CancelEndPlayerStateTransition ();
            CancelScheduledMasterTakeOver ();
            is_becoming_master = true;
            MasterStatus = MasterStatus.Me;
            if (sendActivePlayer) {
                SendActivePlayer ();
            } else {
                is_becoming_master = false;
            }
            SendLiveFrontendStopped ();
            SendFrontendPlaying ();
        }

        /// <summary>
        /// Registers with pubsub first so replies are heard. playState is 1 while playing, else 0.
        /// Online, the web service is told only after the pubsub publish, so other players hear
        /// first.
        /// </summary>
        protected virtual void SendActivePlayer ()
        {
            StartListeningToPubSub ();
            // Don't send pubsub message to other players while we wait to see if we're actually the active player
            JsonObject message = new JsonObject ();
            message ["event"] = "activePlayer";
            message ["name"] = PubSubConnection.Instance.PlayerName;
            message ["playState"] = IsPlaying ? 1 : 0;
            if (Session.IsSelbevioServiceAccessible) {
                SafePubSubPublishToPlayerTopic (message.ToString (), () => {
                    // Now we are reasonably sure that all other instances of this player have heard the pubsub
                    // message to stop playing.
                    SelbevioServices.WebService.UpdateActivePlayer (result => {
                        is_becoming_master = false;
                    }, PubSubConnection.Instance.PlayerName, true);
                });
            } else {
                is_becoming_master = false;
            }
        }

        private void SendMasterQuery ()
        {
            // Other players answer as master with activePlayer, which OnPubSubMessageReceived uses
            // to demote this instance.
            PubSubConnection.Instance.Publish (PubSubConnection.Instance.UserTopic, new JsonObject { { "event", "masterQuery" } }.ToString ());
        }

        private void SendMasterShutdown ()
        {
            // Published only while master and online.
            if (MasterStatus == MasterStatus.Me && Session.IsSelbevioServiceAccessible) {
                PubSubConnection.Instance.Publish (PubSubConnection.Instance.PlayerTopic, new JsonObject { { "event", "masterShutdown" } }.ToString ());
            }
        }

        protected virtual void SendLiveFrontendStopped ()
        {
            // Intenntionally left empty
        }

        /// <summary>
        /// The direct message always says Playing. OnStatusChanged then sends its own message with
        /// the previous status, but only if the status actually changed.
        /// </summary>
        protected virtual void SendFrontendPlaying ()
        {
            // Tell the frontend that we're playing
            PlayerStatusMessage message = new PlayerStatusMessage (TAG) {
                CurrentStatus = PlayerStatus.Playing
            };
            Session.MessageBus.Send (message);

            OnStatusChanged (PlayerStatus.Playing);
        }

        private void SleepTimerChanged (object sender, EventArgs args)
        {
            // Remaining time is truncated to whole seconds, e.g. 59.9 s is sent as 59.
            Session.MessageBus.Send(new SleepTimerMessage(TAG) {
                Enabled = SleepTimer.Enabled,
                SecondsRemaining = (int) SleepTimer.TimeRemaining.TotalSeconds
            });
        }

        private void HandleSleepTimerMessage(bool enabled, int seconds)
        {
            if (enabled) {
                SleepTimer.Set (TimeSpan.FromSeconds (seconds));
            } else {
                SleepTimer.Cancel ();
            }
        }

        /// <summary>
        /// Listeners always learn the loaded source. The source is restored only when the load
        /// succeeded, a source exists, and this instance is not already playing as master (its live
        /// state wins then). The index is restored before the source is sequenced, and the frontend
        /// is then sent the state.
        /// </summary>
        private void PlayerStateManager_StateLoadComplete (PlayerStateManager stateManager, bool success)
        {
            OnCurrentSourceChanged (stateManager.CurrentSource, true);

            if (!success || (IsPlaying && MasterStatus == MasterStatus.Me) || stateManager.CurrentSource == null) {
                return;
            }

            PrepareForTrackTransition (false);
            sequencer.RestoreCurrentIndex ();
            LoadSourceFromPlayerState ();
            ScheduleSendPlayerStateMessage ();
        }

        private void PlayerStateManager_PropertyChanged (object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "CurrentSource") {
                OnCurrentSourceChanged (player_state_manager.CurrentSource, false);
            } else if (player_state_manager.IsStationCurrentSource && args.PropertyName == "CurrentSourcePosition") {
                if (manual_play_future != null) {
                    UpdateFuturePlay (CurrentPlaybackKey);
                }
            } else if (args.PropertyName == "StationTracks") {
                // New station tracks can create a next key. Once the current stream is fully
                // loaded and nothing is prebuffered, the next track is preloaded.
                if (CurrentStream != null && CurrentStream.IsFullyLoaded) {
                    var playback_key = NextTrackKey;
                    if (playback_key != PlaybackKey.Empty && NextStream == null) {
                        PreloadNextTrack ();
                    }
                }
            }

            // Every state-manager property change reaches the frontend through the debounced send.
            ScheduleSendPlayerStateMessage ();
        }

        protected virtual void OnCurrentSourceChanged (Source newSource, bool triggeredByLoad = false)
        {
        }

        /// <summary>
        /// By default playback stops only for errors on the current stream of a one-stream backend;
        /// NotAllowed stops on any current-stream error. Buffering errors report Stopped, then
        /// retry a connect timeout once or report and skip ahead. Decryption and ad-debt errors are
        /// handled apart and return early. For example, NotFound on a prebuffered stream is only
        /// logged.
        /// </summary>
        protected virtual void OnStreamError (AudioStream stream, TrackPlaybackInfoError error, Exception exception)
        {
            bool is_current_track = IsStreamForCurrentTrack (stream);
            bool stop_playback = is_current_track && this.UsesOneStream;

            CancelBufferingTimeoutFuture ();

            PlaybackKey playback_key = PlaybackKey.Empty;
            int track_index = -1;
            if (stream != null) {
                playback_key = stream.PlaybackKey;
                if (stream.PlaybackKey != null) {
                    track_index = stream.PlaybackKey.SequencerIndex;
                }
            }

            switch (error) {
            case TrackPlaybackInfoError.NotFound:
                Log.Error (TAG, exception, "Could not get playback info for {0}", stream);
                break;
            case TrackPlaybackInfoError.InvalidStream:
                Log.Error (TAG, exception, "Invalid stream for {0}", stream);
                break;
            case TrackPlaybackInfoError.NotAllowed:
                Log.Error (TAG, exception, "Not allowed to stream {0}", stream);
                // Only stop playback if we aren't handling something else
                stop_playback = is_current_track;
                break;
            case TrackPlaybackInfoError.ExcessiveConnectTime:
            case TrackPlaybackInfoError.ExcessiveBufferingTime:
            case TrackPlaybackInfoError.ExcessiveBufferingCount:
                Log.Warning (TAG, "Excessive buffering detected");
                OnStatusChanged (PlayerStatus.Stopped);
                if (error == TrackPlaybackInfoError.ExcessiveConnectTime && retry_track_on_error) {
                    PlayTrackFromLoadedSource (SequenceDirection.None, false);
                    retry_track_on_error = false;
                } else {
                    NotifyError (new TrackPlaybackErrorMessage (TAG) {
                            TrackKey = playback_key,
                            Index = track_index,
                            StopPlayback = stop_playback,
                            PlaybackInfoError = error,
                            Message = exception == null ? null : exception.ToString ()
                        });
                    SkipNext (false);
                }
                return;
            case TrackPlaybackInfoError.UriDecryptionFailure:
                Log.Error (TAG, exception, "Could not decrypt URL for {0}. Forcing a full deauthentication to generate new user key/device registration.", stream);
                NotifyError (new UriDecryptionFailureMessage (TAG) {
                        TrackKey = playback_key,
                        Index = track_index,
                    });
                return;
            case TrackPlaybackInfoError.HighAdDebt:
                Log.Warning (TAG, "High ad debt detected");
                OnHighAdDebt ();
                return;
            default:
                Log.Error (TAG, exception, "Generic TrackPlaybackInfoError = {0} for {1}", error, stream);
                break;
            }

            if (stop_playback && stream != null) {
                NotifyError (new TrackPlaybackErrorMessage (TAG) {
                    TrackKey = playback_key,
                    Index = track_index,
                    StopPlayback = stop_playback,
                    PlaybackInfoError = error,
                    Message = exception == null ? null : exception.ToString ()
                });
            }
        }

        /// <summary>
        /// Progress from prebuffered or stale streams is ignored.
        /// </summary>
        private void OnStreamDownloadProgress (AudioStream stream)
        {
            // Callback only if this event is for our current track
            if (IsStreamForCurrentTrack (stream)) {
                SendStreamDownloadProgress (stream.PlaybackKey, stream.PercentDownloaded);
            }
        }

        /// <summary>
        /// Readiness of the prebuffered stream goes to the subclass hook, and streams for other
        /// tracks are ignored. For the current stream the buffering timer is cancelled, the stream
        /// is loaded for playback, and progress is forced out.
        /// </summary>
        private void OnStreamReady (AudioStream stream)
        {
            lock (sequencer) {
                if (IsStreamForNextTrack (stream)) {
                    OnPrebufferStreamReady (stream);
                    return;
                } else if (!IsStreamForCurrentTrack (stream)) {
                    Log.Info (TAG, "OnStreamReady: {0} is not for Current Track or Next Track", stream);
                    return;
                }
            }

            if (IsStreamForCurrentTrack (stream)) {
                if (buffering_timeout_future != null) {
                    CancelBufferingTimeoutFuture ();
                }
            }

            HandleReadyStream (stream);


            double progress = stream.PercentDownloaded;

            SendStreamDownloadProgress (stream.PlaybackKey, progress, true);
        }

        protected virtual void OnPrebufferStreamReady (AudioStream stream)
        {
            // SelbevioPlayer and other that need to set up player to handle prebuffer done in subclass
            Log.Info (TAG, "OnPrebufferStreamReady: {0} is ready for our next track", stream);
        }

        /// <summary>
        /// Prebuffering happens only for backends that use more than one stream, and only once the
        /// current stream has fully downloaded.
        /// </summary>
        private void OnStreamFullyLoaded (AudioStream stream)
        {
            if (UsesOneStream) {
                return;
            }
            if (!IsStreamForCurrentTrack (stream)) {
                Log.Info (TAG, "OnStreamFullyLoaded: {0} is not for current track; skipping prebuffering", stream);
                return;
            }

            PreloadNextTrack ();
        }

        private void OnStreamPlaybackInfoReady (TrackPlaybackInfo playbackInfo)
        {
            // Only raises the event; the subscribers decide how ads are prepared.
            if (playbackInfo.ShouldGetAd) {
                OnPrepareAds ();
            }
        }

        void OnHighAdDebt ()
        {
            if (HighAdDebtError != null) {
                HighAdDebtError (this, EventArgs.Empty);
            }
        }

        void OnPrepareAds ()
        {
            if (PrepareAds != null) {
                PrepareAds (this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Returns without loading when the subclass disables prebuffering, when there is no next
        /// key, or when a live NextStream already holds that key. The stream is loaded as a
        /// non-manual play.
        /// </summary>
        protected void PreloadNextTrack ()
        {
            lock (sequencer) {
                PlaybackKey next_key = NextTrackKey;
                var quality = Session.PreferedStreamQuality;
                if (!PrebufferNextTrack) {
                    return;
                }
                if (next_key == PlaybackKey.Empty) {
                    return;
                }
                if (NextStream != null && !NextStream.IsDisposed && NextStream.PlaybackKey == next_key) {
                    return;
                }

                int duration = GetTrackDuration(next_key);
                NextStream = StreamManager.Load (next_key, quality, false, null, duration);
                Log.Info (TAG, "Prebuffering next stream: {0}, quality: {1}", NextStream, quality);
            }
        }

        /// <summary>
        /// Whole seconds of the track at the key's sequencer index in the current source, e.g.
        /// 215.7 s gives 215. Returns 0 when there is no source, no tracks or the index is out of
        /// range.
        /// </summary>
        private int GetTrackDuration(PlaybackKey trackKey)
        {
            if(sequencer != null && sequencer.CurrentSource != null &&
                sequencer.CurrentSource.HasTracks && trackKey.SequencerIndex >= 0 &&
                trackKey.SequencerIndex < sequencer.CurrentSource.Tracks.Count) {
                var track = sequencer.CurrentSource.Tracks [trackKey.SequencerIndex];
                if (track != null) {
                    return (int) track.Duration.TotalSeconds;
                }
            }
            return 0;
        }
    }
}
