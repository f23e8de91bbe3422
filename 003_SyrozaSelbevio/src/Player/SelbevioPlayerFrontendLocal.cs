/*
 * A local player frontend that controls playback by posting request messages on the session's
 * message bus and mirrors player state from the messages and pub/sub events that come back.
 * BecomeActiveFrontend wires the bus, session-status and pub/sub handlers, and
 * ReleaseActiveFrontend unwires them and drops the status to Unknown, so incoming state is only
 * tracked while active. Incoming bus messages are routed by type in HandleMessage to small
 * handlers that copy status, position, playback mode, sleep-timer and quality values and raise the
 * matching change notifications. Outgoing requests all pass through SendMessage, which does
 * nothing without a bus and claims master status before a takeover is sent. Live radio streams are
 * kept apart, with their own cached track, status message and command message type.
 */
using System;
using System.Collections.Generic;

using Hyena;
using Hyena.Json;

using Vernacular;

using Syroza.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Player.StateManagement;

namespace Syroza.Selbevio.Player
{
    /// <summary>
    /// Subclasses must supply the session-status handler, the track playback error handler and
    /// Close, which HandleMessage and BecomeActiveFrontend rely on.
    /// </summary>
    public abstract class SelbevioPlayerFrontendLocal : BaseSelbevioPlayerFrontend, ISelbevioPlayerFrontend, IPlaybackControl, ISelbevioPlayerEndpoint
    {
        /// <summary>
        /// Track resolved for the current playback key of a non-live source; while null,
        /// CurrentTrack falls back to the base class value.
        /// </summary>
        private Track current_track;

        /// <summary>
        /// Last non-null track resolved while the source is a live radio stream; only a
        /// LiveStreamStateUnknownMessage clears it.
        /// </summary>
        private Track current_live_track;

        //Sleep Timer

        private bool sleep_timer_enabled = false;
        /// <summary>
        /// Snapshot from the most recent SleepTimerMessage; nothing here counts it down, so it
        /// stays unchanged until the next message.
        /// </summary>
        private TimeSpan sleep_timer_time_remaining;

        //************* Methods below this are defined in subclasses ******************

        /// <summary>
        /// Authentication/Authorization session status changed
        /// </summary>
        protected abstract void OnSessionStatusChanged (object sender, SessionStatusArgs args);

        /// <summary>
        /// Play back failed for a track
        /// </summary>
        protected abstract void HandleTrackPlaybackErrorMessage (TrackPlaybackErrorMessage message);

        /// <summary>
        /// Close all instances of Syroza
        /// </summary>
        public abstract void Close ();


        public SelbevioPlayerFrontendLocal(PlayerStateManager playerStateManager) : base (playerStateManager) {}

        //****************************************************************************

        #region Become Active Frontend

        public override void BecomeActiveFrontend ()
        {
            // The IsActive guard keeps handlers from being attached twice, which would run every
            // handler twice per event.
            if (!IsActive) {
                // Inform the message system we are now active
                base.BecomeActiveFrontend ();

                Session.MessageBus.MessagesAvailable += OnMessagesAvailable;
                Session.SessionStatusChanged += OnSessionStatusChanged;

                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;
            }

            
            // Runs on every call, even when the frontend was already active.
            player_state_manager.CanSave = false;
        }

        public override void ReleaseActiveFrontend ()
        {
            // Only an active frontend detaches, matching the subscriptions made in
            // BecomeActiveFrontend.
            if (IsActive) {
                // Inform the message system we are no longer active
                base.ReleaseActiveFrontend ();
                
                Session.MessageBus.MessagesAvailable -= OnMessagesAvailable;
                Session.SessionStatusChanged -= OnSessionStatusChanged;

                PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;

                // Run after detaching so the last mirrored status is not left showing once updates
                // stop arriving.
                ForceUnknownState ();
            }
        }

        #endregion

        #region Master Player Name


        public override string MasterPlayerName {
            get {
                // Read live from the pub/sub connection each time rather than cached here.
                return PubSubConnection.Instance.PlayerName;
            }
        }

        #endregion

        #region Track

        public override Track CurrentTrack {
            get {
                // For live radio the live track is returned even when it is null; there is no
                // fallback to the regular track.
                if (CurrentSource is LiveRadioStream) {
                    return current_live_track;
                }

                return current_track != null ? current_track : base.CurrentTrack;
            }
        }
                
        #endregion

        #region State management

        protected override void OnPubSubStateChanged (PubSubState oldState, PubSubState newState)
        {
            base.OnPubSubStateChanged (oldState, newState);

            // On reaching Connected, a refresh is requested so state missed while disconnected is
            // resent.
            if (newState == PubSubState.Connected) {
                // Connection to the PubSub server was just established, request a refresh
                // of our player state to ensure we're as up to date as possible
                SendMessage (new RefreshPlayerStateMessage (TAG));
            }
            
        }

        private void OnPubSubMessageReceived(string topic, JsonObject message)
        {
            // An absent "event" field gives the default value, which matches no case and leaves
            // the state unchanged.
            var meventtype = message.GetValueOrDefault<string> ("event");
            Log.Info (TAG, "Received pubsub event: {0} while master is: {1}", meventtype, MasterStatus);

            switch(meventtype)
            {
                case "activePlayer":
                case "masterPlayer":
                    {
                        //always use active/master player name for remote players
                        if (MasterStatus != MasterStatus.Unknown) {
                            break;
                        }
                        var pName = message.GetValueOrDefault<string> ("name");
                        // A prefix match counts as this player: with a base name "desk", an
                        // announced name "desk-2" yields Me, while "kitchen" yields Elsewhere.
                        if (!pName.StartsWith (PubSubConnection.Instance.BasePlayerName)) {
                            MasterStatus = MasterStatus.Elsewhere;
                        } else {
                            MasterStatus = MasterStatus.Me;
                            pName = MasterPlayerName;
                        }
                        break;
                    }
            }
        }

        void OnPubSubStatusChanged ()
        {
        }

        protected override void OnMasterPlayerChanged(MasterStatus oldValue, MasterStatus newValue)
        {
            base.OnMasterPlayerChanged(oldValue, newValue);
            
            // Every master change is echoed onto the bus together with the service accessibility
            // flag, so other bus listeners see the same status.
            SendMasterPlayerChangedMessage(newValue);
        }

        void SendMasterPlayerChangedMessage(MasterStatus newValue)
        {
            SendMessage (
                new MasterPlayerChangedMessage(TAG) {
                    MasterStatus = newValue,
                    IsSelbevioServiceAccessible = Session.IsSelbevioServiceAccessible
                }
            );
        }
        
        /// <summary>
        /// All outgoing requests pass through here; when the session has no bus the message is
        /// silently dropped, including any takeover.
        /// </summary>
        protected virtual void SendMessage (Message message)
        {
            if (Session.MessageBus != null) {

                // A takeover while master status is Unknown sets this frontend as master locally
                // before the takeover message is sent.
                if (message is TakeOverMasterMessage && MasterStatus == MasterStatus.Unknown) {
                    Log.Info (TAG, "Taking over master");
                    BecomeMaster ();
                }

                Session.MessageBus.Send (message);
            }
        }

        protected void OnMessagesAvailable (object sender, MessagesAvailableEventArgs args)
        {
            // Messages are handled one at a time in the order the event delivers them.
            foreach (var message in args) {
                HandleMessage (message);
            }
        }

        void HandleMessage (Message message)
        {
            switch ((MessageType)message.Type) {
                case MessageType.PositionProgress:
                case MessageType.DownloadProgress:
                case MessageType.PlayerStateDataChanged:
                    // Spammy
                    break;
            }

            // The first matching type wins, so if one message type derived from another, the more
            // specific test would have to come first; LiveStreamPlayerCommandMessage is tested
            // before PlayerCommandMessage. Types not listed are ignored.
            if (message is PlayerStatusMessage) {
                HandlePlayerStatusMessage (message as PlayerStatusMessage);
            } else if (message is DownloadProgressMessage) {
                HandleDownloadProgressMessage (message as DownloadProgressMessage);
            } else if (message is PositionProgressMessage) {
                HandlePositionProgressMessage (message as PositionProgressMessage);
            } else if (message is PlayerPlaybackModeMessage) {
                HandlePlayerPlaybackModeMessage (message as PlayerPlaybackModeMessage);
            } else if (message is TrackPlaybackErrorMessage) {
                HandleTrackPlaybackErrorMessage (message as TrackPlaybackErrorMessage);
            } else if (message is PlayerStateDataChangedMessage) {
                HandlePlayerStateDataChangedMessage (message as PlayerStateDataChangedMessage);
            } else if (message is MasterPlayerChangedMessage) {
                HandleMasterPlayerChangedMessage (message as MasterPlayerChangedMessage);
            } else if (message is HelloMessage) { 
                HandleHelloMessage (message as HelloMessage);
            } else if (message is GoodbyeMessage) {
                HandleGoodbyeMessage (message as GoodbyeMessage);
            } else if (message is SkipCountChangedMessage) {
                HandleSkipCountChangedMessage (message as SkipCountChangedMessage);
            } else if (message is FreeRadioStationTakeoverMessage) {
                HandleFreeRadioStationTakeoverMessage (message as FreeRadioStationTakeoverMessage);
            } else if (message is SleepTimerMessage) {
                HandleSleepTimerMessage ((SleepTimerMessage)message);
            } else if (message is StreamQualityMessage) {
                HandleStreamQualityMessage ((StreamQualityMessage)message);
            } else if (message is SettingChangedMessage) {
                HandleSettingChangedMessage ((SettingChangedMessage)message);
            } else if (message is LiveStreamPlayerCommandMessage) {
                HandleLiveStreamCommand ((LiveStreamPlayerCommandMessage)message);
            } else if (message is PlayerCommandMessage) {
                HandlePlayerCommandMessage ((PlayerCommandMessage)message);
            } else if (message is SelbevioSelectStationTakeoverMessage) {
                HandleSelbevioSelectStationTakeoverMessage ((SelbevioSelectStationTakeoverMessage)message);
            } else if (message is LivePlayerStatusMessage) {
                HandleLivePlayerStatusMessage ((LivePlayerStatusMessage)message);
            } else if (message is LiveStreamStateUnknownMessage) {
                HandleLiveStreamStateUnknownMessage ((LiveStreamStateUnknownMessage)message);
            } else if (message is PlayerEndOfSourceMessage) {
                HandlePlayerEndOfSourceMessage ();
            }
        }

        protected void HandleMasterPlayerChangedMessage (MasterPlayerChangedMessage message)
        {
            MasterStatus = message.MasterStatus;
        }

        protected void HandlePlayerStateDataChangedMessage (PlayerStateDataChangedMessage message)
        {
            // The track lookup is passed to UpdatePlayerStateData as a callback rather than run
            // directly.
            UpdatePlayerStateData (message.PlayerState, () => {
                if (!(CurrentSource is LiveRadioStream)) {
                    // Clearing the cached track for non-live sources makes CurrentTrack return the
                    // base value until a new lookup finishes.
                    current_track = null;
                }
                PlaybackKey key = CurrentPlaybackKey;
                // && binds tighter than ||, so this reads (no track and a non-empty key) or live
                // radio: live radio always triggers a lookup, and a non-live source only when no
                // track is known.
                if (CurrentTrack == null && key != PlaybackKey.Empty || CurrentSource is LiveRadioStream) {

                    Action<Track> set_track = (track) => {
                        // The key is captured when the lookup starts; a result arriving after the
                        // playback key has changed is dropped, so an older lookup cannot overwrite
                        // a newer track.
                        if (key == CurrentPlaybackKey) {
                            Log.Info (TAG, "Setting CurrentTrack, key: {0} track: {1}", key, track);

                            if (CurrentSource is LiveRadioStream) {
                                // A null result for a live stream keeps the previous live track
                                // instead of blanking it.
                                if (track != null) {
                                    current_live_track = track;   
                                }
                            } else {
                                current_track = track;
                            }
                            OnPlayerStateDataUpdated ();
                        }
                    };

                    // An empty key only gets here on the live-radio path, since the other path
                    // requires a non-empty key, and it is handled without a lookup.
                    if (key == PlaybackKey.Empty) {
                        set_track (null);
                    } else {
                        Session.ObjectModels.GetSource<Track> (key, set_track, true);   
                    }
                }
            });
        }

        protected void HandleSkipCountChangedMessage (SkipCountChangedMessage message)
        {
            OnSkipCountChanged (message.SkipCount);
        }

        protected void HandleFreeRadioStationTakeoverMessage (FreeRadioStationTakeoverMessage message)
        {
            OnFreeRadioStationTakeover (message.SourceKey, message.SourceType);
        }

        protected void HandleSelbevioSelectStationTakeoverMessage (SelbevioSelectStationTakeoverMessage message)
        {
            OnSelbevioSelectStationtTakeover (message.SourceKey, message.StationKey);
        }

        void ForceUnknownState ()
        {
            // The old status is kept as the previous one so listeners can still tell what state
            // was left.
            PreviousStatus = CurrentStatus;
            CurrentStatus = PlayerStatus.Unknown;
        }

        protected void HandlePlayerStatusMessage (PlayerStatusMessage message)
        {
            if (CurrentSource is LiveRadioStream) {
                // Live radio status is taken only from LivePlayerStatusMessage, so regular status
                // messages are dropped while a live stream is the source.
                return; // ignore radio
            }
            PreviousStatus = message.PreviousStatus;
            CurrentStatus = message.CurrentStatus;
            OnStatusChanged ();
        }

        protected void HandleLivePlayerStatusMessage (LivePlayerStatusMessage message)
        {
            // Unlike the regular status handler, PreviousStatus is left unchanged here.
            CurrentStatus = message.CurrentStatus;
            OnStatusChanged ();
        }

        protected void HandleDownloadProgressMessage (DownloadProgressMessage message)
        {
            DownloadProgress = message.DownloadProgress;
            OnDownloadProgressChanged ();
        }

        protected void HandlePositionProgressMessage (PositionProgressMessage message)
        {
            Position = message.Position;
            Duration = message.Duration;
            // FromSeek is passed on so listeners can tell a seek jump from normal progress.
            OnPositionChanged (message.FromSeek);
        }

        protected void HandlePlayerPlaybackModeMessage (PlayerPlaybackModeMessage message)
        {
            // One notification covers all three fields: if shuffle and repeat both change,
            // OnPlaybackModeChanged fires once, and if none change it does not fire.
            var notify = false;

            if (Shuffle != message.Shuffle) {
                Shuffle = message.Shuffle;
                notify = true;
            }

            if (Repeat != message.RepeatMode) {
                Repeat = message.RepeatMode;
                notify = true;
            }
            
            if (AutoPlay != message.AutoPlay) {
                AutoPlay = message.AutoPlay;
                notify = true;
            }

            if (notify) {
                OnPlaybackModeChanged ();
            }
        }

        //Sleep Timer

        protected void HandleSleepTimerMessage (SleepTimerMessage message)
        {
            sleep_timer_enabled = message.Enabled;
            // Whole seconds become a TimeSpan, for example 90 gives 1 minute 30 seconds.
            sleep_timer_time_remaining = TimeSpan.FromSeconds (message.SecondsRemaining);
            OnSleepTimerChanged ();
        }

        protected void HandleStreamQualityMessage (StreamQualityMessage message)
        {
            StreamQuality = message.Quality;
            OnStreamQualityChanged ();
        }

        protected void HandleSettingChangedMessage (SettingChangedMessage message)
        {
            OnSettingChanged (message.SettingName);
        }

        protected void HandleHelloMessage (HelloMessage message)
        {
        }

        protected void HandleGoodbyeMessage (GoodbyeMessage message)
        {
        }

        protected void HandleLiveStreamStateUnknownMessage (LiveStreamStateUnknownMessage message)
        {
            // The live track is cleared and state listeners notified before the unknown-state
            // details are passed on.
            current_live_track = null;
            OnPlayerStateDataUpdated ();
            OnLiveStreamUnknownState (message.ArtistName, message.TrackName, (string)message.SourceKey, message.Icon);
        }

        private void HandlePlayerEndOfSourceMessage ()
        {
            OnEndOfSource ();
        }

        #endregion
        #region Override playback model UIActions

        public void LoadFromQueue (int index)
        {
            SendMessage (new SourceLoadFromQueueRequestMessage (TAG) { ItemIndex = index });
        }

        public void Load (Source source, int trackIndex, bool isSyncedOnlyScope)
        {
            // A null source sends nothing: a warning is logged and an error toast is shown
            // instead.
            if (source == null) {
                Log.Warning (TAG, "Load - source is null");
                DialogManager.ShowToast (ToastType.Error, Catalog.GetString ("Error starting playback"), true);
                return;
            }
            
            // The station and live-stream flags are derived from the source's runtime type.
            Load (source, source.ObjectKey, trackIndex, source is Station, isSyncedOnlyScope, source is LiveRadioStream);
        }

        public void Load (ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveStream)
        {
            // Without a source object, the tracking step receives null and works from the key
            // alone.
            Load (null, sourceKey, trackIndex, isStation, isSyncedOnlyScope, isLiveStream);
        }

        public void Load (Source source, ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveStream)
        {
            Message message = null;

            // The station flag takes precedence, so a request flagged as both station and live
            // stream loads as a station.
            if (isStation) {
                message = new StationLoadRequestMessage (TAG) {
                    SourceKey = sourceKey,
                    IsManualPlay = true,
                    IsSyncedOnlyScope = isSyncedOnlyScope,
                    TrackIndex = trackIndex
                    };
            } else if (isLiveStream) {
                // A live-stream load carries only the key; the track index and synced-only scope
                // are not sent.
                message = new LivePlayerLoadStreamMessage (TAG) {
                    SourceKey = sourceKey
                };
            } else {
                message = new SourceLoadRequestMessage (TAG) {
                    SourceKey = sourceKey,
                    IsManualPlay = true,
                    TrackIndex = trackIndex,
                    IsSyncedOnlyScope = isSyncedOnlyScope
                    };
            }

            // Tracking info is sent before the load request goes onto the bus.
            SendSegmentIOTrackingInfo (source, sourceKey, trackIndex, isStation);

            SendMessage (message);
        }

        public override void SetStation(ObjectKey radioKey)
        {
            SendMessage(new SetStationMessage (TAG) { SourceKey = radioKey });
        }

        protected override void InternalSetStationPreset (int presetIndex)
        {
            SendMessage (new SetStationPresetMessage (TAG) { PresetIndex = presetIndex });
        }

        public void AddSourcesToQueue (IEnumerable<ObjectKey> source_keys)
        {
            SendMessage (new AddSourcesToQueueMessage (TAG) { SourceKeys = source_keys });
        }

        public void RemoveSourcesFromQueue (IEnumerable<ObjectKey> source_keys, IEnumerable<int> indices)
        {
            SendMessage (new RemoveSourcesFromQueueMessage (TAG) { SourceKeys = source_keys, Indices = indices });
        }

        public void BecomeMaster ()
        {
            MasterStatus = MasterStatus.Me;
        }
        public void BecomeMasterUnknown()
        {
            MasterStatus = MasterStatus.Unknown;
        }

        protected override void SendPlayerCommandMessage (PlayerCommand command, int value = 0)
        {
            Message message;
            // Non-live commands also run the base implementation; live stream commands skip it and
            // use the live command message instead.
            if (!(CurrentSource is LiveRadioStream)) {
                message = new PlayerCommandMessage (TAG) { Command = command, Value = value };
                base.SendPlayerCommandMessage (command, value);
            } else {
                message = new LiveStreamPlayerCommandMessage (TAG) { Command = command, Value = value };
            }
            Log.Info (TAG, "SendPlayerCommandMessage({0}, {1})", command, value);
            SendMessage (message);
        }

        protected override void SendPlayerStopMessage ()
        {
            SendMessage (new PlayerStopMessage (TAG));
        }

        public void VoteForTrackOnStation (Station station, PlaybackKey playbackKey, StationVote vote)
        {
            SendMessage (new StationVoteMessage (TAG) { StationKey = station , TrackKey = playbackKey.ObjectKey, Vote = vote });
        }

        //Sleep Timer

        /// <summary>
        /// Is the sleep timer enabled
        /// </summary>
        public override bool SleepTimerEnabled { 
            get {
                return sleep_timer_enabled;
            }
        }

        /// <summary>
        /// How long until the sleep timer goes off.
        /// </summary>
        public override TimeSpan SleepTimerTimeRemaining { 
            get {
                return sleep_timer_time_remaining;
            }
        }

        public override void DisableSleepTimer()
        {
            base.DisableSleepTimer ();
            // SecondsRemaining is left at its default because disabling carries no duration.
            SendMessage (new SleepTimerMessage (TAG){ Enabled = false });
        }

        /// <summary>
        /// Sets the sleep timer to go off after the given time.
        /// </summary>
        /// <param name="time">Time.</param>
        public override void SetSleepTimer(TimeSpan time)
        {
            base.SetSleepTimer (time);
            // The cast drops fractions, so 90.7 seconds is sent as 90.
            SendMessage (new SleepTimerMessage (TAG){ Enabled = true, SecondsRemaining = (int)time.TotalSeconds});
        }

        public void LiveStreamPlay ()
        {
            LiveStreamPlayerCommandMessage message = new LiveStreamPlayerCommandMessage (TAG) { Command = PlayerCommand.Play };
            // Status is set locally before the command is sent, so OnStatusChanged reports Playing
            // without waiting for a reply.
            CurrentStatus =  PlayerStatus.Playing;
            SendMessage (message);
            OnStatusChanged ();
        }

        public void LiveStreamStop ()
        {
            LiveStreamPlayerCommandMessage message = new LiveStreamPlayerCommandMessage (TAG) { Command = PlayerCommand.Pause };
            // Stopping a live stream is sent as a Pause command and recorded as Paused, not
            // Stopped.
            CurrentStatus = PlayerStatus.Paused;
            SendMessage (message);
            OnStatusChanged ();
        }

        private void HandleLiveStreamCommand (LiveStreamPlayerCommandMessage message)
        {
            // Only a command that changes state acts: Play while already playing, or Pause while
            // not playing, is ignored, as is any other command. Because LiveStreamPlay sets the
            // status before sending, a repeated Play finds IsPlaying true and does nothing.
            if (message.Command == PlayerCommand.Play && !CurrentStatus.IsPlaying ()) {
                LiveStreamPlay ();
            } else if (message.Command == PlayerCommand.Pause && CurrentStatus.IsPlaying ()) {
                LiveStreamStop ();
            }
        }

        private void HandlePlayerCommandMessage (PlayerCommandMessage message)
        {
            // The same state guard as for live streams, but calling the regular Play and Pause;
            // other commands are ignored.
            if (message.Command == PlayerCommand.Play && !CurrentStatus.IsPlaying ()) {
                Play ();
            } else if (message.Command == PlayerCommand.Pause && CurrentStatus.IsPlaying ()) {
                Pause ();
            }
        }

        #endregion
    }
}
