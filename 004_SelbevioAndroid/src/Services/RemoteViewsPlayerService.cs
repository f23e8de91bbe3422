/*
 * Keeps the player notification, home-screen widget and media-button remote control in step with
 * playback while the app is casting and the master player is elsewhere. Master player changes and
 * remote connection state are watched from construction on. Pub/sub, player state and playback
 * status handlers are added only when the master status is Elsewhere, and each returns early
 * unless casting. UpdateRemoteViews rebuilds the notification, widget and remote control state
 * from the frontend; TearDownRemoteViews leaves foreground and releases focus and media buttons.
 * HandleCommand turns intent extras into player commands, and OnDestroy removes the subscriptions.
 */
using Android.App;
using Android.Content;
using Android.Net;

using Syroza.Data;
using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;

using Selbevio.Android.Player;
using Selbevio.Android.Widget;

using Hyena;
using Hyena.Json;

using System;
using System.Collections.Generic;

namespace Selbevio.Android.Services
{
    public class RemoteViewsPlayerService : ISelbevioPluginService
    {
        private const string TAG = "RemoteViewsPlayerService";

        public RemoteViewsPlayerService(SelbevioMasterService masterService)
        {
            master_service = masterService;

            SelbevioPlayerFrontend.MasterPlayerChanged += OnMasterPlayerChanged;
            ConnectSession.Implementation.ConnectionStateChanged += OnRemoteConnectionStateChanged;

            // Built once with the receiver's component name and reused by every update and
            // teardown.
            remote_control = new RemoteControlHelper (
                    master_service, new ComponentName (master_service, Java.Lang.Class.FromType (typeof (RemoteControlReceiver))));

            // Added here only if the master is already Elsewhere at construction; otherwise
            // OnMasterPlayerChanged adds them later. The playback status handler is not added
            // here.
            if (SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere) {
                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;
                SelbevioPlayerFrontend.PlayerStateDataChanged += OnPlayerStateDataChanged;
            }
        }

        private void UpdateRemoteViews()
        {
            // A snapshot of the frontend's current state; the widget below receives a second
            // snapshot built the same way.
            var new_data = new RemoteViewsData (SelbevioPlayerFrontend.Implementation);

            // The previous notification and last icon path are passed in, and the callback writes
            // back the icon path for the next update.
            player_notification = PlayerNotificationHelper.UpdateNotification (master_service,
                    new_data, last_icon_path, player_notification,
                    iconPath => last_icon_path = iconPath);

            // Foreground is entered only when a notification comes back; a null result leaves
            // foreground as it was.
            if (player_notification != null) {
                master_service.EnableForeground (PlayerService.PLAYER_NOTIFICATION_ID, player_notification);
            }

            PlayerWidgetBase.UpdatePlayerWidget (master_service, new RemoteViewsData (SelbevioPlayerFrontend.Implementation));

            // Focus and media buttons are requested on every update, not only the first. Status
            // and view data come from the same snapshot as the notification.
            remote_control.RequestFocus ();
            remote_control.RegisterMediaButtons (true, false);
            remote_control.SetStatus (new_data.GetPlayerStatus ());
            remote_control.SetCurrentViewData (new_data);
        }

        private void TearDownRemoteViews()
        {
            // Mirrors UpdateRemoteViews: leaves foreground, reports Stopped, then gives up focus
            // and media buttons.
            master_service.DisableForeground (PlayerService.PLAYER_NOTIFICATION_ID);
            remote_control.SetStatus (PlayerStatus.Stopped);
            remote_control.AbandonFocus ();
            remote_control.UnregisterMediaButtons (true);
        }

        private void OnPlayerStateDataChanged (object sender, EventArgs args)
        {
            if (!ConnectSession.Implementation.IsCasting) {
                return;
            }

            UpdateRemoteViews ();
        }

        private void OnMasterPlayerChanged(object sender, EventArgs args)
        {
            // When not casting, the change is ignored, so handlers added earlier stay attached
            // until the next change during a cast, or until OnDestroy.
            if (!ConnectSession.Implementation.IsCasting) {
                return;
            }

            // Every change to slave removes the handlers before adding them, so ones kept from the
            // constructor or an earlier cast are not added twice.
            if (SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere) {
                PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;
                PubSubConnection.Instance.MessageReceived += OnPubSubMessageReceived;
                SelbevioPlayerFrontend.PlayerStateDataChanged -= OnPlayerStateDataChanged;
                SelbevioPlayerFrontend.PlayerStateDataChanged += OnPlayerStateDataChanged;
                playback_control_proxy.StatusChanged -= OnPlayerStatusChanged;
                playback_control_proxy.StatusChanged += OnPlayerStatusChanged;
                UpdateRemoteViews ();
            } else {
                // Any master status other than Elsewhere tears down the views and drops all three
                // handlers. MasterPlayerChanged and connection state stay subscribed so a later
                // cast can restore them.
                TearDownRemoteViews ();
                PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;
                SelbevioPlayerFrontend.PlayerStateDataChanged -= OnPlayerStateDataChanged;
                playback_control_proxy.StatusChanged -= OnPlayerStatusChanged;
            }
        }

        private void OnPlayerStatusChanged(object sender, EventArgs args)
        {
            if (!ConnectSession.Implementation.IsCasting) {
                return;
            }

            UpdateRemoteViews ();
        }

        private void OnRemoteConnectionStateChanged(RemoteConnectionState state)
        {
            // Connected rebuilds the views, Disconnected and ConnectionFailed tear them down, and
            // other states change nothing. Unlike the other handlers, this runs whether or not a
            // cast is active.
            if (state == RemoteConnectionState.Disconnected || state == RemoteConnectionState.ConnectionFailed) {
                TearDownRemoteViews ();
            } else if (state == RemoteConnectionState.Connected) {
                UpdateRemoteViews ();
            }
        }

        private void OnPubSubMessageReceived(string topic, JsonObject message)
        {
            // Messages on other topics are dropped first. The casting check follows, and a master
            // status other than Elsewhere is logged as a warning and skipped.
            if (topic != PubSubConnection.Instance.PlayerTopic) {
                return;
            }

            if (!ConnectSession.Implementation.IsCasting) {
                return;
            }

            if (SelbevioPlayerFrontend.MasterStatus != MasterStatus.Elsewhere) {
                Log.Warning (TAG, "Player MasterStatus is {0}, we should not be handling these events, ignoring.", SelbevioPlayerFrontend.MasterStatus);
                return;
            }

            // Only vote events for the track now playing change anything. For example, event vote
            // with the current track's ObjectKey and vote ban sets the widget voting controls to
            // Ban. An unknown vote value or another key is ignored.
            var evt = message.GetValueOrDefault<string> ("event");
            switch (evt) {
            case "vote":
                var key = message.GetValueOrDefault<string> ("key");
                if (SelbevioPlayerFrontend.CurrentTrack != null && key == SelbevioPlayerFrontend.CurrentTrack.ObjectKey) {
                    var vote = message.GetValueOrDefault<string> ("vote");
                    switch (vote) {
                    case "favorite":
                        PlayerWidgetBase.UpdateVotingControlsAppearance (true, this.master_service, VoteState.Favorite);
                        break;
                    case "ban":
                        PlayerWidgetBase.UpdateVotingControlsAppearance (true, this.master_service, VoteState.Ban);
                        break;
                    case "skip":
                        PlayerWidgetBase.UpdateVotingControlsAppearance (true, this.master_service, VoteState.Skip);
                        break;
                    }
                }
                break;
            default:
                break;
            }
        }

        private void ProcessPlayerCommand (PlayerCommand command, int value)
        {
            // Play and Pause go through the playback control proxy; skips, shuffle, repeat and
            // votes go straight to the frontend.
            switch (command) {
            case PlayerCommand.Pause:
                playback_control_proxy.Pause ();
                break;
            case PlayerCommand.Play:
                playback_control_proxy.Play ();
                break;
            case PlayerCommand.SkipNext:
                SelbevioPlayerFrontend.SkipNext ();
                break;
            case PlayerCommand.SkipPrevious:
                SelbevioPlayerFrontend.SkipPrevious ();
                break;
            case PlayerCommand.SetShuffle:
                // Any non-zero value turns shuffle on, and 0 turns it off.
                SelbevioPlayerFrontend.Shuffle = Convert.ToBoolean (value);
                break;
            case PlayerCommand.SetRepeatMode:
                // The integer is cast directly, so it must be a RepeatMode number.
                SelbevioPlayerFrontend.Repeat = (RepeatMode)value;
                break;
            case PlayerCommand.VoteUp:
            case PlayerCommand.VoteDown:
            case PlayerCommand.VoteSkip:
                // Votes are dropped when there is no current source or track, or when the source
                // is not a Station.
                if ((SelbevioPlayerFrontend.CurrentSource == null) || (SelbevioPlayerFrontend.CurrentTrack == null)) {
                    break;
                }

                if (!(SelbevioPlayerFrontend.CurrentSource is Station)) {
                    break;
                }

                // VoteUp keeps Favorite, VoteDown maps to Ban and VoteSkip maps to Skip.
                var vote = StationVote.Favorite;
                if (command == PlayerCommand.VoteDown) {
                    vote = StationVote.Ban;
                } else if (command == PlayerCommand.VoteSkip) {
                    vote = StationVote.Skip;
                }

                SelbevioPlayerFrontend.VoteForTrackOnStation (SelbevioPlayerFrontend.CurrentSource as Station, SelbevioPlayerFrontend.CurrentPlaybackKey, vote);
                break;
            case PlayerCommand.Stop:
                // Stop acts only when the value equals STOP_PLAYBACK and a cast is running, and
                // then it ends the cast session.
                if (value == PlayerNotificationHelper.STOP_PLAYBACK) {
                    if (ConnectSession.Implementation.IsCasting) {
                        ConnectSession.Implementation.Disconnect ();
                    }
                }
                break;

            default:
                break;
            }
        }

        public void HandleCommand (Intent intent, int startId)
        {
            // Intents without the command extra are ignored. When the command is present but the
            // value extra is absent, the value defaults to 0. startId is not used.
            if ((intent != null) && intent.HasExtra ("selbevio.playerservice.command.key")) {
                var command = (PlayerCommand)intent.GetIntExtra ("selbevio.playerservice.command.key", (int)PlayerCommand.Stop);
                var value = intent.GetIntExtra ("selbevio.playerservice.command.value", 0);
                ProcessPlayerCommand (command, value);
            }
        }

        /// <summary>
        /// The status handler on playback_control_proxy is removed here too.
        /// </summary>
        public void OnDestroy()
        {
            // Removing a C# event handler that was never added does nothing, so these lines run
            // whatever the master status was.
            PubSubConnection.Instance.MessageReceived -= OnPubSubMessageReceived;
            SelbevioPlayerFrontend.MasterPlayerChanged -= OnMasterPlayerChanged;
            SelbevioPlayerFrontend.PlayerStateDataChanged -= OnPlayerStateDataChanged;
            playback_control_proxy.StatusChanged -= OnPlayerStatusChanged;
            ConnectSession.Implementation.ConnectionStateChanged -= OnRemoteConnectionStateChanged;
            // Only foreground is dropped here; the remote control's status, focus and media
            // buttons are left as they were.
            master_service.DisableForeground (PlayerService.PLAYER_NOTIFICATION_ID);
        }

        public void OnForegroundStateChanged (bool isForeground)
        {}

        public void OnSessionStatusChanged(object sender, SessionStatusArgs eventArgs)
        {}

        private SelbevioMasterService master_service;
        private RemoteControlHelper remote_control;

        private Notification player_notification;
        /// <summary>
        /// Holds the icon mapping last written back by PlayerNotificationHelper; starts as the
        /// default pair.
        /// </summary>
        private KeyValuePair<System.Uri, global::Android.Net.Uri> last_icon_path;

        /// <summary>
        /// The shared proxy is taken when the service is constructed; its StatusChanged
        /// subscription is managed by OnMasterPlayerChanged and OnDestroy.
        /// </summary>
        private FrontendPlaybackControlProxy playback_control_proxy = FrontendPlaybackControlProxy.Instance;
    }
}
