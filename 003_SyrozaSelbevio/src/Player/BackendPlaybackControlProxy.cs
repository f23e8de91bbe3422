/*
 * A singleton proxy that picks which backend receives playback commands and whose status and
 * position events are passed on. While an ad segment runs and the main player is not elsewhere,
 * that is the ad player; otherwise it is the live or the regular backend, as
 * IsControllingLiveBackend says. The constructor subscribes to the ad player at once and to the
 * SelbevioPlayerBackend implementation once that becomes ready. The base class forwards each event
 * only if its sender is the active player at that moment.
 */
using System;

namespace Syroza.Selbevio.Player
{
    using AdPlayer;
    using Ipc.Messages;

    public class BackendPlaybackControlProxy : BasePlaybackControlProxy
    {
        private const string TAG = "BackendPlaybackControlProxy";

        /// <summary>
        /// Built on first Instance access; Lazy with default settings lets only one thread create
        /// it.
        /// </summary>
        private static readonly Lazy<BackendPlaybackControlProxy> instance = new Lazy<BackendPlaybackControlProxy>(() => new BackendPlaybackControlProxy());

        private AdPlayerBackend ad_player;

        /// <summary>
        /// Read on every ActivePlayer lookup, so switching it takes effect immediately whenever no
        /// ad is controlled.
        /// </summary>
        public bool IsControllingLiveBackend;

        private BackendPlaybackControlProxy()
        {
            this.ad_player = AdPlayerBackend.Instance;
            this.ad_player.StatusChanged += OnPlayerStatusChanged;
            this.ad_player.PositionChanged += OnPlayerPositionChanged;

            ImplementationContainer<SelbevioPlayerBackend>.ImplementationReady += OnPlayerBackendImplementationReady;
        }

        public static BackendPlaybackControlProxy Instance { get { return instance.Value; } }

        /// <summary>
        /// Unsubscribes itself first, so the implementation's events are subscribed once.
        /// </summary>
        private void OnPlayerBackendImplementationReady()
        {
            ImplementationContainer<SelbevioPlayerBackend>.ImplementationReady -= OnPlayerBackendImplementationReady;

            ImplementationContainer<SelbevioPlayerBackend>.Implementation.StatusChanged += OnPlayerStatusChanged;
            ImplementationContainer<SelbevioPlayerBackend>.Implementation.PositionChanged += OnPlayerPositionChanged;
        }

        /// <summary>
        /// A missing implementation counts as not elsewhere.
        /// </summary>
        public override bool IsControllingAd {
            get {
                var implementation = ImplementationContainer<SelbevioPlayerBackend>.Implementation;
                bool player_is_elsewhere = implementation != null && implementation.MasterStatus == MasterStatus.Elsewhere;
                return !player_is_elsewhere && this.ad_player.IsAdSegmentInProgress;
            }
        }

        protected override IPlaybackControl ActivePlayer {
            get {
                if (IsControllingAd) {
                    return this.ad_player;
                }

                return (this.IsControllingLiveBackend ? (IPlaybackControl) SelbevioPlayerBackendLive.Instance :
                                                        (IPlaybackControl) ImplementationContainer<SelbevioPlayerBackend>.Implementation);
            }
        }

        /// <summary>
        /// The regular backend gets every command with its value; any other player only handles
        /// Play and Pause, and value is ignored.
        /// </summary>
        public void PerformPlayerCommand(PlayerCommand command, int value)
        {
            if (ActivePlayer is SelbevioPlayerBackend) {
                ((SelbevioPlayerBackend) ActivePlayer).PerformPlayerCommand(command, value);
            } else {
                switch (command) {
                    case PlayerCommand.Play: {
                        this.Play();
                        break;
                    }
                    case PlayerCommand.Pause: {
                        this.Pause();
                        break;
                    }
                    default: {
                        Hyena.Log.Info(TAG, "PerformPlayerCommand: ignoring unhandled command: {0}", command);
                        break;
                    }
                }
            }
        }
    }
}
