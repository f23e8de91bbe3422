/*
 * Mirrors ad player state in a process that does not play ads itself. It reads messages from the
 * ad player backend or the live player off the session bus, stores their values, and re-raises
 * them as local events. Commands go the other way: Play, Pause, PrepareAds and PlayPreparedAds
 * only send bus messages and change no local state. As a result, IsPlaying and
 * IsAdSegmentInProgress change only when a status message comes back. The bus subscription is made
 * once the session reports its implementation ready.
 */
using System;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.AdPlayer
{
    public class AdPlayerFrontend : IPlaybackControl
    {
        public const string TAG = "AdPlayerFrontend";

        private static readonly Lazy<AdPlayerFrontend> instance = new Lazy<AdPlayerFrontend>(() => new AdPlayerFrontend());
        public static AdPlayerFrontend Instance
        {
            get { return instance.Value; }
        }

        private AdPlayerFrontend()
        {
            Session.ImplementationReady += OnImplementationReady;
        }

        #region IPC
        /// <summary>
        /// Removes itself first, so only one bus handler is ever added.
        /// </summary>
        private void OnImplementationReady()
        {
            Session.ImplementationReady -= OnImplementationReady;
            Session.MessageBus.MessagesAvailable += OnBackendMessagesReceived;
        }

        #region Player state
        public bool IsAdSegmentInProgress { get; private set; }

        public bool IsPreparingAds { get; private set; }

        /// <summary>
        /// True when the last ad-changed message came from the live player. Cleared when ads
        /// finish.
        /// </summary>
        public bool IsCurrentAdLive { get; private set; }
        #endregion

        #region Player info

        /// <summary>
        /// Set only by ad-changed messages. It keeps its last value after ads finish.
        /// </summary>
        public Ad CurrentAd { get; private set; }
        #endregion

        #region Player events
        public event EventHandler AdsStarted;
        public event EventHandler AdsFinished;
        public event EventHandler CurrentAdChanged;

        public event EventHandler PositionChanged;
        public event EventHandler StatusChanged;
        #endregion

        /// <summary>
        /// Only messages whose sender is the backend's TAG or the live player are used. Others,
        /// including this frontend's own commands, are skipped.
        /// </summary>
        private void OnBackendMessagesReceived(object sender, MessagesAvailableEventArgs args)
        {
            foreach (var message in args.Messages)
            {
                if (message.Sender != "AdPlayerBackend" && message.Sender != "SelbevioLivePlayerBase")
                {
                    continue;
                }

                if (message is PositionProgressMessage)
                {
                    var position = (PositionProgressMessage)message;
                    // Only the position is taken from the message. Duration is still computed from
                    // CurrentAd.
                    this.Position = position.Position;
                    OnPlayerPositionChanged();
                }
                else if (message is AdPlayerStatusMessage)
                {
                    var status = (AdPlayerStatusMessage)message;
                    this.IsPlaying = status.IsPlaying;
                    this.IsAdSegmentInProgress = status.IsAdPlaying;
                    OnPlayerStatusChanged();
                }
                else if (message is AdPlayerAdChangedMessage)
                {
                    var ad = (AdPlayerAdChangedMessage)message;
                    this.CurrentAd = ad.CurrentAd;
                    this.IsCurrentAdLive = message.Sender == "SelbevioLivePlayerBase";
                    OnCurrentAdChanged();
                }
                else if (message is AdPlayerAdFinishedMessage)
                {
                    OnAdsFinished();
                }
                else if (message is AdPlayerAdStartedMessage)
                {
                    OnAdStarted();
                }
            }
        }

        /// <summary>
        /// Sent under this class's TAG, which the backend dispatches to its command handling.
        /// </summary>
        private void SendCommandMessage(PlayerCommand command)
        {
            var message = new AdPlayerCommandMessage(TAG) { Command = command };
            Session.MessageBus.Send(message);
        }
        #endregion

        #region Logic
        public void PrepareAds()
        {
            Session.MessageBus.Send(new PrepareAdsMessage(TAG));
        }

        public void PlayPreparedAds()
        {
            Session.MessageBus.Send(new PlayPreparedAdsMessage(TAG));
        }

        private void OnAdsFinished()
        {
            IsAdSegmentInProgress = false;
            IsCurrentAdLive = false;

            if (AdsFinished != null)
            {
                AdsFinished(this, EventArgs.Empty);
            }
        }

        private void OnAdStarted()
        {
            IsAdSegmentInProgress = true;

            if (AdsStarted != null)
            {
                AdsStarted(this, EventArgs.Empty);
            }
        }

        private void OnCurrentAdChanged()
        {
            if (CurrentAdChanged != null)
            {
                CurrentAdChanged(this, EventArgs.Empty);
            }
        }

        private void OnPlayerPositionChanged()
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, EventArgs.Empty);
            }
        }

        private void OnPlayerStatusChanged()
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, EventArgs.Empty);
            }
        }
        #endregion

        #region IPlaybackControl implementation
        /// <summary>
        /// Cached from the last status message. TogglePlay decides on it, so two toggles before a
        /// reply send the same command.
        /// </summary>
        public bool IsPlaying { get; private set; }

        public void Play()
        {
            SendCommandMessage(PlayerCommand.Play);
        }

        public void Pause()
        {
            SendCommandMessage(PlayerCommand.Pause);
        }

        public void TogglePlay()
        {
            if (IsPlaying)
            {
                Pause();
            }
            else
            {
                Play();
            }
        }

        /// <summary>
        /// Computed from ad metadata in seconds, for example 15 gives 00:00:15. It is zero with no
        /// current ad.
        /// </summary>
        public TimeSpan Duration
        {
            get
            {
                if (CurrentAd != null)
                {
                    return TimeSpan.FromSeconds(CurrentAd.Duration);
                }
                return TimeSpan.Zero;
            }
        }

        public TimeSpan Position { get; private set; }

        public void SkipNext()
        {
            // Unsupported
            Hyena.Log.Info(TAG, "SkipNext called, ignoring.");
        }

        public void SkipPrevious()
        {
            // Unsupported
            Hyena.Log.Info(TAG, "SkipPrevious called, ignoring.");
        }
        #endregion
    }
}
