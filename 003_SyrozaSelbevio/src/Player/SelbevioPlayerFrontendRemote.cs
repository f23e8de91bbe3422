/*
 * Controls a player running on another device. User actions such as play, skip, queue edits,
 * station changes and setters become JSON commands published on the user's pub/sub topic. Incoming
 * pub/sub events about player state, queue and the active or master player feed the shared
 * PlayerStateManager and the local status. BecomeActiveFrontend subscribes to pub/sub messages and
 * state manager events, forces a state check and sends a masterQuery; ReleaseActiveFrontend
 * removes those subscriptions. Nothing is published unless the service is reachable and pub/sub is
 * connected.
 */
using System;
using System.ComponentModel;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player.StateManagement;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.Player
{
    /// <summary>
    /// Holds no playback engine of its own, so Close, BecomeMaster, BecomeMasterUnknown and
    /// SendPlayerStopMessage do nothing and MasterStatus is fixed at Elsewhere.
    /// </summary>
    public class SelbevioPlayerFrontendRemote : BaseSelbevioPlayerFrontend, ISelbevioPlayerFrontend, IPlaybackControl, ISelbevioPlayerEndpoint
    {
        public SelbevioPlayerFrontendRemote(PlayerStateManager playerStateManager)
            : base(playerStateManager)
        {
        }

        /// <summary>
        /// Set from the most recent activePlayer or masterPlayer event and null until one arrives;
        /// a message without a name sets it back to null.
        /// </summary>
        private string master_player_name;

        /// <summary>
        /// Messages that fail this gate are dropped, not queued, so commands issued while offline
        /// are lost; on reconnect OnPubSubStateChanged runs a state check instead.
        /// </summary>
        private void SafePubSubPublish(string topic, string message)
        {
            if (!Session.IsSelbevioServiceAccessible || PubSubConnection.Instance.CurrentState != PubSubState.Connected) {
                return;
            }
            PubSubConnection.Instance.Publish(topic, message);
        }

        /* Message sending */
        private void SendMasterQuery()
        {
            // masterQuery is a top-level event and is not wrapped in the remote envelope that the
            // other commands use.
            var topic = PubSubConnection.Instance.UserTopic;
            var json = new JsonObject();
            json.Add("event", "masterQuery");
            SafePubSubPublish(topic, json.ToString());
        }

        private void SendRemotePlaySource(ObjectKey key, int index)
        {
            // An index of -1 means no specific track, so the index field is left out; for example
            // index 3 sends {type: playSource, key, index: 3}.
            if (index == -1) {
                var json = new JsonObject();
                json.Add("type", "playSource");
                json.Add("key", key.ToString());
                SendRemoteMessage(json);
            } else {
                var json = new JsonObject();
                json.Add("type", "playSource");
                json.Add("key", key.ToString());
                json.Add("index", index);
                SendRemoteMessage(json);
            }
        }

        private void SendRemotePlayQueuedSource(int index)
        {
            var json = new JsonObject();
            json.Add("type", "playQueuedSource");
            json.Add("queueIndex", index);
            // sourceIndex is always 0, whatever the caller passes.
            json.Add("sourceIndex", 0);
            SendRemoteMessage(json);
        }

        private void SendRemoteSetStation(ObjectKey key)
        {
            // ObjectKey.Empty is sent as a null value rather than as its string form.
            SendRemoteSetterMessage("station", key != ObjectKey.Empty ? key.ToString() : null);
        }

        private void SendRemoteSetStationPreset(int presetIndex)
        {
            var json = new JsonObject();
            json.Add("type", "setStationPreset");
            json.Add("presetIndex", presetIndex);
            SendRemoteMessage(json);
        }

        private void SendRemoteQueueSource(ObjectKey key)
        {
            var json = new JsonObject();
            json.Add("type", "queueSource");
            json.Add("key", key.ToString());
            SendRemoteMessage(json);
        }

        private void SendRemoteRemoveFromQueue(int index)
        {
            // Nothing is sent when no queue is loaded locally.
            if (Queue == null)
            {
                return;
            }

            var json = new JsonObject();
            json.Add("type", "removeFromQueue");
            json.Add("index", index);
            SendRemoteMessage(json);
        }

        private void SendRemoteRemoveFromCurrentSource(PlaybackKey playbackKey)
        {
            // Sends both the sequencer index and the key, and sends nothing while no current
            // source is known.
            if (CurrentSource != null)
            {
                var json = new JsonObject();
                json.Add("type", "removeTrackFromCurrentSource");
                json.Add("index", playbackKey.SequencerIndex);
                json.Add("key", (string) playbackKey.ObjectKey);
                SendRemoteMessage(json);
            }
        }

        private void SendRemoteSetCurrentPosition(int position)
        {
            // The local state manager is updated before the remote command goes out, so local
            // reads see the new position at once.
            player_state_manager.CurrentSourcePosition = position;
            SendRemoteSetterMessage("sourcePosition", position);
        }

        protected void SendRemoteVolumeChange()
        {
            SendRemoteSetterMessage("volume", Volume);
        }

        private void SendRemoteSimpleMessage(string type)
        {
            var json = new JsonObject();
            json.Add("type", type);
            SendRemoteMessage(json);
        }

        /// <summary>
        /// Generic setter envelope {type: set, key, value}; for example
        /// SendRemoteSetterMessage("volume", 0.5) gives {type: set, key: volume, value: 0.5}.
        /// </summary>
        private void SendRemoteSetterMessage<T>(string key, T value)
        {
            var json = new JsonObject();
            json.Add("type", "set");
            json.Add("key", key);
            json.Add("value", value);
            SendRemoteMessage(json);
        }

        private void SendRemoteMessage(JsonObject command)
        {
            var json = new JsonObject();
            // Every command built above ends up wrapped as {event: remote, command: {...}} on the
            // user topic and passes through SafePubSubPublish.
            json ["event"] = "remote";
            json ["command"] = command;
            SafePubSubPublish(PubSubConnection.Instance.UserTopic, json.ToString());
        }

        /* Message receiving */
        protected override void OnPubSubStateChanged(PubSubState oldState, PubSubState newState)
        {
            base.OnPubSubStateChanged(oldState, newState);

            if (newState == PubSubState.Connected) {
                // A fresh connection triggers a full version check, because change events sent
                // while disconnected never reached this handler.
                player_state_manager.CheckIfUpdateNeeded();
            }
        }
        private void OnPubSubMessageReceived(string topic, JsonObject message)
        {
            // A missing event field yields null and falls through to the default case.
            var eventName =  message.GetValueOrDefault<string>("event");

            Log.Info(TAG, "Received pubsub event: {0}", eventName);

            switch (eventName) {
            case "playerStateChanged":
                var playerVersion = message.GetValueOrDefault<int>("version");

                // Each change event carries only one version, so the other is taken from the state
                // manager's current value and only the changed part is compared.
                player_state_manager.CheckIfUpdateNeeded(playerVersion, player_state_manager.QueueVersion);

                break;

            case "queueChanged":
                var queueVersion = message.GetValueOrDefault<int>("queueVersion");

                player_state_manager.CheckIfUpdateNeeded(player_state_manager.Version, queueVersion);

                break;

            case "activePlayer":
            case "masterPlayer":
                master_player_name = message.GetValueOrDefault<string>("name");

                if (message.ContainsKey("playState")) {
                    var playState = message.GetValueOrDefault<int>("playState");
                    // A playState of 1 means playing; any other value is treated as paused.
                    CurrentStatus = (playState == 1) ? PlayerStatus.Playing : PlayerStatus.Paused;
                    OnStatusChanged();
                }
                break;
            default:
                break;
            }
        }

        private void OnPlayerStateDataChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPlayerStateDataUpdated();

            // After the general refresh, a live radio source additionally reports its market,
            // name, key and icon through OnLiveStreamUnknownState.
            if (CurrentSource is LiveRadioStream)
            {
                var liveRadioStream = CurrentSource as LiveRadioStream;
                OnLiveStreamUnknownState(liveRadioStream.Market,
                                         liveRadioStream.Name,
                    (string) liveRadioStream.ObjectKey,
                                         liveRadioStream.IconUri);
            }
        }

        private void OnPlayerStateLoadComplete(PlayerStateManager playerStateManager, bool success)
        {
            OnPlayerStateDataUpdated();

            // MasterStatus is fixed at Elsewhere in this class, so every completed state load
            // pauses the local live stream player.
            if (MasterStatus != MasterStatus.Me)
            {
                LiveStreamStop();
            }
        }

        public void LiveStreamStop()
        {
            // Goes through the session message bus, not pub/sub, so it acts on this device's live
            // stream player.
            var liveStreamPlayerCommandMessage = 
                new LiveStreamPlayerCommandMessage(TAG){Command = PlayerCommand.Pause};
            Session.MessageBus.Send(new Message[] { liveStreamPlayerCommandMessage });
        }

        /* SelbevioPlayerFrontend implementation */
        public override string MasterPlayerName {
            get { return master_player_name;}
        }

        /// <summary>
        /// The setter ignores assignments, so the value cannot change.
        /// </summary>
        public override MasterStatus MasterStatus { get { return MasterStatus.Elsewhere; } protected set {} }

        public override void BecomeActiveFrontend()
        {
            // The IsActive guard keeps handlers from being attached twice; the state check and
            // masterQuery below still run on every call.
            if (!IsActive) {
                base.BecomeActiveFrontend();

                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;

                player_state_manager.PropertyChanged += OnPlayerStateDataChanged;
                player_state_manager.StateLoadComplete += OnPlayerStateLoadComplete;
            }

            // Always query master.
            player_state_manager.CanSave = true;
            // Runs even when the frontend was already active, so calling this again also refreshes
            // state.
            player_state_manager.CheckIfUpdateNeeded();

            SendMasterQuery();
        }

        public override void ReleaseActiveFrontend()
        {
            if (IsActive) {
                base.ReleaseActiveFrontend();

                PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;

                player_state_manager.PropertyChanged -= OnPlayerStateDataChanged;
                player_state_manager.StateLoadComplete -= OnPlayerStateLoadComplete;
            }
        }

        public void LoadFromQueue(int index)
        {
            SendRemotePlayQueuedSource(index);
        }

        public void Load(ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveRadioStream)
        {
            Load(null, sourceKey, trackIndex, isStation, isSyncedOnlyScope, isLiveRadioStream);
        }

        public void Load(Source source, int trackIndex, bool isSyncedOnlyScope)
        {
            Load(source, source.ObjectKey, trackIndex, source is Station, isSyncedOnlyScope, source is LiveRadioStream);
        }

        public void Load (Source source, ObjectKey sourceKey, int trackIndex, bool isStation, bool isSyncedOnlyScope, bool isLiveStream)
        {
            // Tracking info is sent first, even when no command follows.
            SendSegmentIOTrackingInfo(source, sourceKey, trackIndex, isStation);
            // For a new source the whole source is requested; for the same source only the
            // position changes, and a trackIndex of -1 then sends nothing at all.
            if (CurrentSourceKey != sourceKey) {
                SendRemotePlaySource(sourceKey, trackIndex);
            }
            else if (trackIndex != -1)
            {
                SendRemoteSetCurrentPosition(trackIndex);
            }
        }

        public void Close()
        {
        }

        public void BecomeMaster()
        {
        }

        public void BecomeMasterUnknown()
        {
        }

        public override void SetStation(ObjectKey radioKey)
        {
            SendRemoteSetStation(radioKey);
        }

        protected override void InternalSetStationPreset(int presetIndex)
        {
            SendRemoteSetStationPreset(presetIndex);
        }
        public void AddSourcesToQueue(System.Collections.Generic.IEnumerable<ObjectKey> source_keys)
        {
            // Sends one queueSource message per key, in enumeration order.
            foreach (var source_key in source_keys) {
                SendRemoteQueueSource(source_key);
            }
        }

        public void RemoveSourcesFromQueue(System.Collections.Generic.IEnumerable<ObjectKey> source_keys, System.Collections.Generic.IEnumerable<int> indices)
        {
            // Only indices drive the removal, one message per index; source_keys is not read.
            foreach (var index in indices) {
                SendRemoteRemoveFromQueue(index);
            }
        }

        public void VoteForTrackOnStation(Station station, PlaybackKey playbackKey, StationVote vote)
        {
            // The vote goes through the web service, and its result is only logged.
            SelbevioServices.WebService.VoteForTrackOnStation(response => {
                    if (response.Success && response.Result) {
                        Log.Info(TAG, "Successfully voted for a track");
                    } else {
                        Log.Error(TAG, response.Exception,
                                  "Failed to vote for track {0} on {1} with value {2}",
                                  playbackKey.ObjectKey, station, vote);
                    }
                }, station, playbackKey.ObjectKey, vote);

            if (vote == StationVote.Ban) {
                // This to match the local UI while the station refills
                SkipNext();
                // After the skip, the banned track is also removed from the remote current source
                // by its sequencer index and key.
                SendRemoteRemoveFromCurrentSource(playbackKey);
            }
        }

        protected override void SendPlayerCommandMessage(PlayerCommand command, int value = 0)
        {
            // The base call runs first; the local status change below is then set before any reply
            // from the remote player.
            base.SendPlayerCommandMessage(command, value);
            switch (command) {
            case PlayerCommand.Play:
            case PlayerCommand.Pause:
                // Play and Pause both flip the local status based on IsPlaying and send
                // togglePause, so the command does not set the direction; for example Play while
                // IsPlaying is true yields Paused.
                CurrentStatus = IsPlaying ? PlayerStatus.Paused : PlayerStatus.Playing;
                OnStatusChanged();

                SendRemoteSimpleMessage("togglePause");
                break;
            case PlayerCommand.SkipNext:
                SendRemoteSimpleMessage("next");
                break;
            case PlayerCommand.SkipPrevious:
                SendRemoteSimpleMessage("previous");
                break;
            case PlayerCommand.SetRepeatMode:
                SendRemoteSetterMessage("repeat", Repeat);
                break;
            case PlayerCommand.SetShuffle:
                SendRemoteSetterMessage("shuffle", Shuffle);
                break;
            case PlayerCommand.SetAutoPlay:
                SendRemoteSetterMessage("autoPlay", AutoPlay);
                break;
            case PlayerCommand.SkipToTrackIndex:
                // For this command value carries the target track index.
                SendRemoteSetCurrentPosition(value);
                break;
            default:
                break;
            }
        }

        protected override void SendPlayerStopMessage()
        {
        }

        /// <summary>
        /// A plain local property: setting it sends nothing, and the value reaches the remote
        /// player only through SendRemoteVolumeChange.
        /// </summary>
        public override double Volume {
            get;
            set;
        }

        public override bool CanPause {
            get {
                return true;
            }
        }

        public override bool CanSeek {
            get {
                // Seeking is reported as unsupported, and no seek command exists among the remote
                // messages.
                return false;
            }
        }
    }
}
