/*
 * Runs ad playback in the process that owns the audio player. It fetches a list of ads from the
 * web service, plays them one after another through the assigned IUriStreamPlayer, and then tells
 * the main player backend to play again. The singleton waits for the session and the player
 * backend to report ready before it hooks the message bus and the backend's master, track,
 * prepare-ads and ad-debt events. downloaded_ads and current_ad_index hold the shared state that
 * CurrentAd reads: PrepareAds fills the list, PlayPreparedAds starts the segment, and each
 * completion or failure calls AdvanceAd until the list runs out. Each change is raised as a local
 * event, mirrored on the session bus for a frontend, and passed to AdReporter.
 */
using System;
using System.Linq;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Ipc;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Reporting;

namespace Syroza.Selbevio.AdPlayer
{
    public class AdPlayerBackend : IPlaybackControl
    {
        public const string TAG = "AdPlayerBackend";

        /// <summary>
        /// Lazy creates the single instance on first access of Instance, with thread-safe
        /// initialization by default.
        /// </summary>
        private static readonly Lazy<AdPlayerBackend> instance = new Lazy<AdPlayerBackend>(() => new AdPlayerBackend());
        public static AdPlayerBackend Instance
        {
            get { return instance.Value; }
        }

        /// <summary>
        /// Receives status, failure, ad-change and finish notifications and turns them into play
        /// metrics.
        /// </summary>
        AdReporter event_reporter = new AdReporter();

        IUriStreamPlayer player;
        /// <summary>
        /// Null means no ads are held; set by a successful fetch and cleared when the segment ends.
        /// </summary>
        ListModel<Ad> downloaded_ads;
        /// <summary>
        /// Index into downloaded_ads. Every path that clears the list also resets this to 0.
        /// </summary>
        int current_ad_index;
        /// <summary>
        /// A play request that PrepareAds' fetch callback carries out once the list arrives. It is
        /// set on high ad debt, or by PlayPreparedAds while a fetch is running.
        /// </summary>
        bool play_ads_when_prepared;

        /// <summary>
        /// Each readiness handler removes itself when it runs, so its subscriptions are made only
        /// once.
        /// </summary>
        private AdPlayerBackend()
        {
            Session.ImplementationReady += OnSessionImplementationReady;
            ImplementationContainer<SelbevioPlayerBackend>.ImplementationReady += OnPlayerBackendImplementationReady;
        }

        #region IPC
        private void OnSessionImplementationReady()
        {
            Session.ImplementationReady -= OnSessionImplementationReady;
            Session.MessageBus.MessagesAvailable += OnFrontendMessagesAvailable;
        }

        private void OnPlayerBackendImplementationReady()
        {
            ImplementationContainer<SelbevioPlayerBackend>.ImplementationReady -= OnPlayerBackendImplementationReady;

            // All four backend events feed this class: master changes pause ads, track changes
            // start prepared ads, and prepare and ad-debt events start a fetch.
            ImplementationContainer<SelbevioPlayerBackend>.Implementation.MasterPlayerChanged += OnMasterPlayerChanged;
            ImplementationContainer<SelbevioPlayerBackend>.Implementation.CurrentTrackChanged += OnCurrentTrackChanged;
            ImplementationContainer<SelbevioPlayerBackend>.Implementation.PrepareAds += OnPrepareAds;
            ImplementationContainer<SelbevioPlayerBackend>.Implementation.HighAdDebtError += OnHighAdDebt;
        }

        public IUriStreamPlayer Player
        {
            get { return player; }
            // The four handlers move from the old player to the new one, so a replaced player no
            // longer drives AdvanceAd. A player must be assigned before PlayPreparedAds, Play,
            // Pause, IsPlaying or Position are used, since they dereference it.
            set
            {
                if (player != null)
                {
                    player.PlaybackCompleted -= OnPlayerPlaybackCompleted;
                    player.PlaybackFailed -= OnPlayerPlaybackFailed;
                    player.PositionChanged -= OnPlayerPositionChanged;
                    player.StatusChanged -= OnPlayerStatusChanged;
                }

                player = value;

                if (player != null)
                {
                    player.PlaybackCompleted += OnPlayerPlaybackCompleted;
                    player.PlaybackFailed += OnPlayerPlaybackFailed;
                    player.PositionChanged += OnPlayerPositionChanged;
                    player.StatusChanged += OnPlayerStatusChanged;
                }
            }
        }

        #region Player info
        /// <summary>
        /// Returns null when no list is held or the index is past the end. For example, with 2 ads
        /// an index of 2 gives null, which AdvanceAd treats as the end of the segment.
        /// </summary>
        public Ad CurrentAd
        {
            get
            {
                if (downloaded_ads != null && current_ad_index < downloaded_ads.Count)
                {
                    return downloaded_ads[current_ad_index];
                }

                return null;
            }
        }

        public bool IsAdSegmentInProgress { get; private set; }

        public bool IsPreparingAds { get; private set; }

        /// <summary>
        /// True while a fetch is running even though no list exists yet. A fetched list with no ads
        /// counts as nothing pending.
        /// </summary>
        public bool HasPendingAds
        {
            get { return (downloaded_ads != null && downloaded_ads.Count > 0) || IsPreparingAds; }
        }
        #endregion

        #region Player events
        public event EventHandler AdsStarted;
        public event EventHandler AdsFinished;
        public event EventHandler CurrentAdChanged;

        public event EventHandler PositionChanged;
        public event EventHandler StatusChanged;
        #endregion
        #endregion

        #region Logic
        /// <summary>
        /// Returns early while ads are held or a fetch is running, so repeated triggers start no
        /// duplicate fetch. If the request fails or gives no response, it is logged and
        /// OnAdsFinished runs, so listeners move on as if the ads had played.
        /// </summary>
        public void PrepareAds()
        {
            if (HasPendingAds)
            {
                return;
            }

            IsPreparingAds = true;

            SelbevioServices.WebService.GetAdInfo(response =>
            {
                IsPreparingAds = false;

                if (response != null && response.Success)
                {
                    downloaded_ads = response.Result;

                    if (play_ads_when_prepared)
                    {
                        // The flag is cleared before playing, so each request plays the ads once.
                        play_ads_when_prepared = false;
                        PlayPreparedAds();
                    }
                }
                else
                {
                    // The cast to object lets both branches of the conditional share one type: the
                    // server code or the text "none".
                    Hyena.Log.Error(TAG, "Failed to retrieve ad info, response code: {0}", response != null ? (object)response.ServerResponseCode : "none");
                    // Advance to the next song.
                    OnAdsFinished();
                }
            });
        }

        /// <summary>
        /// Does nothing while the ad player is already playing. With a current ad it marks the
        /// segment, raises change and start, and calls LockPause on the main backend before the
        /// first ad starts.
        /// </summary>
        public void PlayPreparedAds()
        {
            if (player.IsPlaying)
            {
                return;
            }

            if (CurrentAd != null)
            {
                IsAdSegmentInProgress = true;

                OnCurrentAdChanged();
                OnAdsStarted();

                ImplementationContainer<SelbevioPlayerBackend>.Implementation.LockPause();

                PlayAd(CurrentAd);
            }
            else
            {
                // With no ads, the request is only remembered while a fetch is running; otherwise
                // it is dropped.
                play_ads_when_prepared |= IsPreparingAds;
            }
        }

        /// <summary>
        /// Impression URLs are pinged when the stream starts, one request per URL, not when the ad
        /// completes.
        /// </summary>
        private void PlayAd(Ad ad)
        {
            Player.PlayFromUri(ad.StreamUrl);

            foreach (var url in ad.AudioImpressionUrls)
            {
                Hyena.Log.Info(TAG, "Ad url being sent: " + url);
                SelbevioServices.WebService.PingAdUrl(url);
            }
        }

        /// <summary>
        /// Example with 3 ads: after the third ends, the index becomes 3 and CurrentAd is null. The
        /// state is then reset, finish is announced, and the main backend is told to Play.
        /// Otherwise the next ad is announced and played.
        /// </summary>
        private void AdvanceAd()
        {
            current_ad_index++;
            if (CurrentAd == null)
            {
                current_ad_index = 0;
                downloaded_ads = null;
                OnAdsFinished();
                ImplementationContainer<SelbevioPlayerBackend>.Implementation.Play();
            }
            else
            {
                OnCurrentAdChanged();
                PlayAd(CurrentAd);
            }
        }

        /// <summary>
        /// When another player holds master status, local ad playback is paused.
        /// </summary>
        private void OnMasterPlayerChanged(object sender, EventArgs args)
        {
            if (ImplementationContainer<SelbevioPlayerBackend>.Implementation.MasterStatus != MasterStatus.Me)
            {
                Hyena.Log.Info(TAG, "Master is not me, pausing.");
                Pause();
            }
        }

        /// <summary>
        /// A track change plays prepared ads. If none are held and no fetch is running, nothing
        /// happens.
        /// </summary>
        private void OnCurrentTrackChanged(object sender, EventArgs args)
        {
            PlayPreparedAds();
        }

        /// <summary>
        /// The flag is set before PrepareAds, so the fetch callback, or one already running, plays
        /// the ads as soon as they arrive.
        /// </summary>
        private void OnHighAdDebt(object sender, EventArgs args)
        {
            play_ads_when_prepared = true;
            PrepareAds();
        }

        /// <summary>
        /// Called by player to get ads ready before song ends.
        /// </summary>
        private void OnPrepareAds(object sender, EventArgs args)
        {
            PrepareAds();
        }

        /// <summary>
        /// Bus messages are dispatched by type, and other types are ignored. A HelloMessage during
        /// a segment gets the current ad and status resent, so a newly connected frontend catches
        /// up.
        /// </summary>
        private void OnFrontendMessagesAvailable(object sender, MessagesAvailableEventArgs args)
        {
            foreach (var message in args.Messages)
            {
                if (message is AdPlayerCommandMessage)
                {
                    ProcessCommandMessage((AdPlayerCommandMessage)message);
                }
                else if (message is PrepareAdsMessage)
                {
                    PrepareAds();
                }
                else if (message is PlayPreparedAdsMessage)
                {
                    PlayPreparedAds();
                }
                else if (message is HelloMessage)
                {
                    if (IsAdSegmentInProgress)
                    {
                        SendAdChangedMessage();
                        SendStatusMessage();
                    }
                }
            }
        }

        /// <summary>
        /// Only Pause and Play are acted on; any other command is logged.
        /// </summary>
        private void ProcessCommandMessage(AdPlayerCommandMessage message)
        {
            switch (message.Command)
            {
                case PlayerCommand.Pause:
                    Pause();
                    break;
                case PlayerCommand.Play:
                    Play();
                    break;
                default:
                    Hyena.Log.Info(TAG, "Sent unhandled command type: {0}", message.Command);
                    break;
            }
        }

        private void SendStatusMessage()
        {
            var message = new AdPlayerStatusMessage(TAG) {
                IsAdPlaying = IsAdSegmentInProgress,
                IsPlaying = this.IsPlaying
            };

            Session.MessageBus.Send(message);
        }

        private void SendAdChangedMessage()
        {
            Session.MessageBus.Send(new AdPlayerAdChangedMessage(TAG) {
                CurrentAd = CurrentAd
            });
        }

        private void OnPlayerPlaybackCompleted(object sender, EventArgs args)
        {
            Hyena.Log.Info(TAG, "Ad player playback completed.");
            AdvanceAd();
        }

        /// <summary>
        /// The failure is reported before AdvanceAd. AdvanceAd's ad-change or finish handling
        /// closes the current play event in AdReporter.
        /// </summary>
        private void OnPlayerPlaybackFailed(object sender, UriStreamPlayerFailedEventArgs args)
        {
            Hyena.Log.Error(TAG, "OnPlayerPlaybackFailed: Advancing to next ad.");
            event_reporter.HandleAdFailed(args.ErrorType, args.ErrorMessage);
            AdvanceAd();
        }

        /// <summary>
        /// State is cleared before listeners run, so handlers already see no segment and no ads.
        /// </summary>
        private void OnAdsFinished()
        {
            Hyena.Log.Info(TAG, "Ads finished");
            IsAdSegmentInProgress = false;
            downloaded_ads = null;
            current_ad_index = 0;

            if (AdsFinished != null)
            {
                AdsFinished(this, EventArgs.Empty);
            }

            Session.MessageBus.Send(new AdPlayerAdFinishedMessage(TAG));
            event_reporter.HandleAdsFinished();
        }

        private void OnAdsStarted()
        {
            Hyena.Log.Info(TAG, "Ads started");
            IsAdSegmentInProgress = true;

            if (AdsStarted != null)
            {
                AdsStarted(this, EventArgs.Empty);
            }

            Session.MessageBus.Send(new AdPlayerAdStartedMessage(TAG));
        }

        private void OnCurrentAdChanged()
        {
            Hyena.Log.Info(TAG, "Current ad changed");
            if (CurrentAdChanged != null)
            {
                CurrentAdChanged(this, EventArgs.Empty);
            }

            SendAdChangedMessage();
            event_reporter.HandleAdChanged();
        }

        /// <summary>
        /// Duration here comes from the ad's metadata, not from the stream player.
        /// </summary>
        private void OnPlayerPositionChanged(object sender, EventArgs args)
        {
            if (PositionChanged != null)
            {
                PositionChanged(this, args);
            }
            Session.MessageBus.Send(new PositionProgressMessage(TAG) { Position = this.Position, Duration = this.Duration });
        }

        /// <summary>
        /// The reporter opens a play event on the first status change with an ad. It then records
        /// pause and resume from later ones.
        /// </summary>
        private void OnPlayerStatusChanged(object sender, EventArgs args)
        {
            if (StatusChanged != null)
            {
                StatusChanged(this, args);
            }

            Session.MessageBus.Send(new AdPlayerStatusMessage(TAG) {
                IsPlaying = this.IsPlaying,
                IsAdPlaying = IsAdSegmentInProgress
            });
            event_reporter.HandleStatusChanged(CurrentAd, IsPlaying, Position);
        }
        #endregion

        #region IPlaybackControl implementation
        public bool IsPlaying
        {
            get { return Player.IsPlaying; }
        }

        public void Play()
        {
            Hyena.Log.Info(TAG, "Play");
            Player.Play();
        }

        public void Pause()
        {
            Hyena.Log.Info(TAG, "Pause");
            Player.Pause();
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
        /// Taken from ad metadata in seconds, for example 30 gives 00:00:30. It is zero when there
        /// is no current ad.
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

        /// <summary>
        /// Current playback position of the ad player.
        /// </summary>
        public TimeSpan Position
        {
            get { return this.Player.Position; }
        }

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
