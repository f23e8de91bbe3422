/*
 * Keeps a player view in step with playback and translates the user's gestures on that view into
 * player actions. The constructor subscribes to events from the playback proxy, the player
 * frontend, the ad player, the cast session, the session monitors, pub/sub and the view itself.
 * Most state changes go through UpdatePlayerView. During an ad it shows the ad layout and stops.
 * Otherwise it runs a fixed chain of Update* methods that push controls, position, source, track,
 * presets and live-radio settings into the view. Gestures become calls on the playback proxy or
 * the frontend, vote and favorite commands, tracked upsell notifications or navigation, most of
 * them gated by the user's tier, the source type and master or cast status. Several handlers read
 * and write shared fields such as current_track_favorited, the seek flags and the set of watched
 * tracks. Dispose detaches the constructor's handlers and releases that state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.AdPlayer;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Connect;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Util;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Presenter bound to an IPlayerView. UpdateSubscriptionInfo, UpdatePlayerTrack and the three
    /// ad handlers are virtual, so a subclass can change tier gating, track display or the response
    /// to ads.
    /// </summary>
    public class PlayerPresenter : Presenter<IPlayerView>
    {
        const string TAG = "PlayerPresenter";
        const string METRICS_ORIGINATING_UI = "Player";

        /// <summary>
        /// Used in two ways. After a seek finishes, a timer clears ignore_position_events once this
        /// much time has passed. UpdatePosition also uses it as a tolerance: position events resume
        /// early once the reported position is within this many seconds of the seek target.
        /// Example: after seeking to 90 s, a report of 12 s is 78 s away and is dropped, while a
        /// report of 85 s is 5 s away and resumes updates.
        /// </summary>
        static readonly TimeSpan SEEK_WAIT_TIME_AND_VARIANCE = TimeSpan.FromSeconds (10.0);

        /// <summary>
        /// Playback key of the track last pushed to the view by UpdatePlayerTrack; Dispose sets it
        /// back to Empty.
        /// </summary>
        PlaybackKey currently_displayed_playbackkey = PlaybackKey.Empty;

        /// <summary>
        /// Highest skip count seen for the current station, with -1 meaning none seen yet.
        /// ShowSkipCountMessage treats any count above this value as a refill and records it
        /// without showing a message. UpdatePlayerSource seeds it from station.Skips whenever the
        /// source changes.
        /// </summary>
        int initial_station_skips = -1;

        /// <summary>
        /// Set when a user seek starts, so that stale positions reported before the player reaches
        /// the new spot do not make the scrubber jump back. UpdatePosition, the post-seek timer, a
        /// player state change or end of source clears it.
        /// </summary>
        bool ignore_position_events = false;
        /// <summary>
        /// True only between SeekStarted and SeekFinished. While it is set, UpdatePosition leaves
        /// the scrubber under the user's finger.
        /// </summary>
        bool is_user_seeking = false;
        /// <summary>
        /// Target of the last completed seek. UpdatePosition compares the reported position with it
        /// to decide when to stop ignoring position events.
        /// </summary>
        TimeSpan user_seeked_to_position;
        /// <summary>
        /// Shared ad player instance. Its events drive the ad layout, and its CurrentAd is read for
        /// clickthroughs, impressions and metrics.
        /// </summary>
        AdPlayerFrontend ad_player_frontend = AdPlayerFrontend.Instance;
        /// <summary>
        /// Icon URI last sent to the view. UpdateViewForAd compares against it so the same ad image
        /// is not pushed again on every refresh.
        /// </summary>
        Uri ad_image_uri;

        /// <summary>
        /// Track last fully shown by UpdatePlayerTrack. UpdateThumbState compares it with the
        /// frontend's current track to spot a track change that has not been shown yet.
        /// </summary>
        Track currently_displayed_track;
        /// <summary>
        /// Source last shown. UpdatePlayerSource compares against it to detect a source change, and
        /// SendPlayerOpenedEvent reports its key, name and type.
        /// </summary>
        Source currently_displayed_source;

        /// <summary>
        /// Fixed by the constructor. It decides whether the catalog button is wired up and shown.
        /// </summary>
        bool supports_station_catalog;
        /// <summary>
        /// Fixed by the constructor. ShowStationVotingOptions opens the tuning view only when this
        /// is set.
        /// </summary>
        bool supports_station_tuning_view;

        /// <summary>
        /// Shared playback proxy. It controls play, pause and skips, and reports position, duration
        /// and whether an ad is in control.
        /// </summary>
        FrontendPlaybackControlProxy playback_control_proxy;
        /// <summary>
        /// Tracks whose PropertyChanged event is currently hooked to track_PropertyChanged. It
        /// starts as an empty list so that Dispose and UpdatePlayerTrack can enumerate it before
        /// the first track is shown. Later it holds a null-filtering query over a fixed array.
        /// </summary>
        IEnumerable<Track> property_changed_tracks = new List<Track> ();

        /// <summary>
        /// The presenter's view of whether the current track is a favorite. It is toggled by
        /// thumbs-up and the favorite button, set by pub/sub votes, and reset and then reloaded
        /// from Track.IsInFavorites whenever the track display refreshes.
        /// </summary>
        bool current_track_favorited = false;
        #region Constructors

        /// <summary>
        /// Attaches all handlers first and only then refreshes the view, so that no change arriving
        /// from that point on is missed. Passing true to UpdatePlayerView makes the full refresh
        /// run even while an ad is in control, so every control starts in a defined state.
        /// </summary>
        public PlayerPresenter (IPlayerView view, bool supportsStationCatalog = false, bool supportsStationTuningView = false) : base (view)
        {
            supports_station_catalog = supportsStationCatalog;
            supports_station_tuning_view = supportsStationTuningView;

            // Singleton proxy. Its StatusChanged drives the play/pause and buffering state, and
            // its PositionChanged drives the scrubber.
            playback_control_proxy = FrontendPlaybackControlProxy.Instance;
            playback_control_proxy.StatusChanged += FrontendPlaybackControlProxy_StatusChanged;
            playback_control_proxy.PositionChanged += FrontendPlaybackControlProxy_PositionChanged;

            SelbevioPlayerFrontend.DownloadProgressChanged += SelbevioPlayerFrontend_DownloadProgressChanged;
            SelbevioPlayerFrontend.EndOfSource += SelbevioPlayerFrontend_EndOfSource;
            SelbevioPlayerFrontend.PlaybackModeChanged += SelbevioPlayerFrontend_PlaybackModeChanged;
            SelbevioPlayerFrontend.PlayerStateDataChanged += SelbevioPlayerFrontend_PlayerStateDataChanged;
            SelbevioPlayerFrontend.MasterPlayerChanged += OnMasterStatusChanged;
            SelbevioPlayerFrontend.SkipCountChanged += OnSkipCountChanged;
            SelbevioPlayerFrontend.FreeRadioStationTakeover += OnFreeRadioStationTakeover;
            SelbevioPlayerFrontend.StreamQualityChanged += SelbevioPlayerFrontend_StreamQualityChanged;
            SelbevioPlayerFrontend.SelbevioSelectStationTakeover += OnSelbevioSelectStationTakeover;
            SelbevioPlayerFrontend.EncounteredUnknownLiveStreamState += OnEncounteredUnknownLiveStreamState;

            // The cast session comes from ImplementationContainer. Its events refresh the cast
            // button and the playing-elsewhere banner.
            ImplementationContainer<IConnectSession>.Implementation.SelectedDeviceNameChanged += OnCastDeviceNameChanged;
            ImplementationContainer<IConnectSession>.Implementation.ConnectionStateChanged += OnCastDeviceConnectionStateChanged;
            ImplementationContainer<IConnectSession>.Implementation.DeviceAvailabilityChanged += OnCastDeviceAvailabilityChanged;

            view.PreviousClicked += view_PreviousClicked;
            view.NextClicked += view_NextClicked;
            view.PlayPauseClicked += view_PlayPauseClicked;
            view.CollapseClicked += view_CollapseClicked;
            view.ShuffleClicked += view_ShuffleClicked;
            view.RepeatClicked += view_RepeatClicked;
            view.ThumbsUpClicked += view_ThumbsUpClicked;
            view.ThumbsDownClicked += view_ThumbsDownClicked;
            view.MoreButtonClicked += view_MoreButtonClicked;
            view.ArtistClicked += view_ArtistClicked;
            view.ArtistLongClicked += view_ArtistLongClicked;
            view.TrackClicked += view_TrackClicked;
            view.TrackLongClicked += view_TrackLongClicked;
            view.MoreButtonsClicked += view_MoreButtonClicked;
            view.MoreButtonsLongClicked += view_MoreButtonLongClicked;
            view.FavoriteButtonClicked += view_FavoriteButtonClicked;
            view.BecomeMasterClicked += view_BecomeMasterClicked;
            view.SeekStarted += view_SeekStarted;
            view.SeekFinished += view_SeekFinished;
            view.PreviousArtworkActivated += view_PreviousArtworkActivated;
            view.NextArtworkActivated += view_NextArtworkActivated;
            view.PlayerOpened += view_PlayerOpened;
            view.PresetClicked += view_PresetClicked;
            View.CastClicked += view_CastClicked;
            // The catalog handler is attached only when the feature is supported. Dispose removes
            // it in every case, and removing a delegate that was never added has no effect on a C#
            // event.
            if (supports_station_catalog) {
                view.StationCatalogActivated += view_StationCatalogActivated;
            }
            view.SwipeForward += view_SwipeForward;
            view.SwipeBack += view_SwipeBack;
            view.MinimumPresetLabelClicked += view_MinimumPresetLabelClicked;
            view.MaximumPresetLabelClicked += view_MaximumPresetLabelClicked;
            view.DurationTimeLabelClicked += view_DurationTimeLabelClicked;

            view.PlayerCreated += view_PlayerCreated;
            View.PreviousArtworkActionActivated += view_PreviousArtworkActionActivated;
            View.NextArtworkActionActivated += view_NextArtworkActionActivated;
            View.AdActivated += view_AdActivated;
            View.AdIFrameActivated += view_AdActivated;

            ad_player_frontend.AdsStarted += adplayer_AdsStarted;
            ad_player_frontend.AdsFinished += adplayer_AdsFinished;
            ad_player_frontend.CurrentAdChanged += adplayer_CurrentAdChanged;
            View.AdsUpgradeNowActivated += view_AdsUpgradeNowActivated;
            View.AdBannerDisplayed += view_AdBannerDisplayed;

            Session.ConnectionStatusChanged += session_ConnectionStatusChanged;
            Session.SubscriptionMonitor.SubscriptionChangedEvent += OnSubscriptionChanged;
            Session.NotificationMonitor.NotificationsUpdated += OnNotificationsUpdated;

            PubSubConnection.Instance.MessageReceived += pubsub_MessageReceived;

            // initialize is true so that the full chain of updaters runs even if an ad is already
            // playing.
            UpdatePlayerView (true);
            // Runs the tier-based gating of scrubbing and previous once more after the full
            // refresh.
            UpdateSubscriptionInfo ();
        }
        #endregion

        #region Disposal

        /// <summary>
        /// Detaches the handlers attached in the constructor, plus the one-shot tutorial handler
        /// that view_PlayerOpened may have added. It then drops the watched tracks and cached
        /// source and track before calling the base class.
        /// </summary>
        public override void Dispose ()
        {
            playback_control_proxy.StatusChanged -= FrontendPlaybackControlProxy_StatusChanged;
            playback_control_proxy.PositionChanged -= FrontendPlaybackControlProxy_PositionChanged;

            SelbevioPlayerFrontend.DownloadProgressChanged -= SelbevioPlayerFrontend_DownloadProgressChanged;
            SelbevioPlayerFrontend.EndOfSource -= SelbevioPlayerFrontend_EndOfSource;
            SelbevioPlayerFrontend.PlaybackModeChanged -= SelbevioPlayerFrontend_PlaybackModeChanged;
            SelbevioPlayerFrontend.PlayerStateDataChanged -= SelbevioPlayerFrontend_PlayerStateDataChanged;
            // This handler is attached only by view_PlayerOpened, for a deferred tutorial.
            // Removing it when it is absent does nothing.
            SelbevioPlayerFrontend.PlayerStateDataChanged -= ShowTutorial_OnPlayerStateDataChanged;
            SelbevioPlayerFrontend.MasterPlayerChanged -= OnMasterStatusChanged;
            SelbevioPlayerFrontend.SkipCountChanged -= OnSkipCountChanged;
            SelbevioPlayerFrontend.FreeRadioStationTakeover -= OnFreeRadioStationTakeover;
            SelbevioPlayerFrontend.StreamQualityChanged -= SelbevioPlayerFrontend_StreamQualityChanged;
            SelbevioPlayerFrontend.SelbevioSelectStationTakeover -= OnSelbevioSelectStationTakeover;
            SelbevioPlayerFrontend.EncounteredUnknownLiveStreamState -= OnEncounteredUnknownLiveStreamState;

            ImplementationContainer<IConnectSession>.Implementation.SelectedDeviceNameChanged -= OnCastDeviceNameChanged;
            ImplementationContainer<IConnectSession>.Implementation.ConnectionStateChanged -= OnCastDeviceConnectionStateChanged;
            ImplementationContainer<IConnectSession>.Implementation.DeviceAvailabilityChanged -= OnCastDeviceAvailabilityChanged;

            View.PreviousClicked -= view_PreviousClicked;
            View.NextClicked -= view_NextClicked;
            View.PlayPauseClicked -= view_PlayPauseClicked;
            View.CollapseClicked -= view_CollapseClicked;
            View.ShuffleClicked -= view_ShuffleClicked;
            View.RepeatClicked -= view_RepeatClicked;
            View.ThumbsDownClicked -= view_ThumbsDownClicked;
            View.ThumbsUpClicked -= view_ThumbsUpClicked;
            View.MoreButtonClicked -= view_MoreButtonClicked;
            View.ArtistClicked -= view_ArtistClicked;
            View.ArtistLongClicked -= view_ArtistLongClicked;
            View.TrackClicked -= view_TrackClicked;
            View.TrackLongClicked -= view_TrackLongClicked;
            View.MoreButtonsClicked -= view_MoreButtonClicked;
            View.MoreButtonsLongClicked -= view_MoreButtonLongClicked;
            View.FavoriteButtonClicked -= view_FavoriteButtonClicked;
            View.BecomeMasterClicked -= view_BecomeMasterClicked;
            View.SeekStarted -= view_SeekStarted;
            View.SeekFinished -= view_SeekFinished;
            View.NextArtworkActivated -= view_NextArtworkActivated;
            View.PreviousArtworkActivated -= view_PreviousArtworkActivated;
            View.PresetClicked -= view_PresetClicked;
            View.StationCatalogActivated -= view_StationCatalogActivated;
            View.PlayerOpened -= view_PlayerOpened;
            View.CastClicked -= view_CastClicked;
            View.SwipeBack -= view_SwipeBack;
            View.SwipeForward -= view_SwipeForward;
            View.PlayerCreated -= view_PlayerCreated;

            ad_player_frontend.AdsStarted -= adplayer_AdsStarted;
            ad_player_frontend.AdsFinished -= adplayer_AdsFinished;
            ad_player_frontend.CurrentAdChanged -= adplayer_CurrentAdChanged;
            View.AdsUpgradeNowActivated -= view_AdsUpgradeNowActivated;
            View.AdActivated -= view_AdActivated;
            View.AdBannerDisplayed -= view_AdBannerDisplayed;
            View.AdIFrameActivated -= view_AdActivated;

            View.MinimumPresetLabelClicked -= view_MinimumPresetLabelClicked;
            View.MaximumPresetLabelClicked -= view_MaximumPresetLabelClicked;
            View.DurationTimeLabelClicked -= view_DurationTimeLabelClicked;

            View.PreviousArtworkActionActivated -= view_PreviousArtworkActionActivated;
            View.NextArtworkActionActivated -= view_NextArtworkActionActivated;

            Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;
            Session.SubscriptionMonitor.SubscriptionChangedEvent -= OnSubscriptionChanged;
            Session.NotificationMonitor.NotificationsUpdated -= OnNotificationsUpdated;

            PubSubConnection.Instance.MessageReceived -= pubsub_MessageReceived;

            // Clears the cached display state so no later lookup sees the disposed presenter's
            // last track or source.
            currently_displayed_playbackkey = PlaybackKey.Empty;

            // Must run before the list is set to null below, or the tracks would keep calling a
            // disposed presenter through track_PropertyChanged.
            foreach (var track in property_changed_tracks) {
                track.PropertyChanged -= track_PropertyChanged;
            }

            property_changed_tracks = null;
            currently_displayed_track = null;
            currently_displayed_source = null;

            base.Dispose ();
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// Each ad lifecycle event triggers a full refresh. UpdatePlayerView reads IsControllingAd
        /// to choose between the ad layout and the normal one.
        /// </summary>
        protected virtual void adplayer_AdsStarted (object sender, EventArgs args)
        {
            UpdatePlayerView ();
        }

        protected virtual void adplayer_AdsFinished (object sender, EventArgs args)
        {
            UpdatePlayerView ();
        }

        protected virtual void adplayer_CurrentAdChanged (object sender, EventArgs args)
        {
            UpdatePlayerView ();
        }

        /// <summary>
        /// Starts the subscribe flow only when the session's pricing data has an "unlimited" entry.
        /// The result callback is ignored.
        /// </summary>
        void view_AdsUpgradeNowActivated (object sender, EventArgs args)
        {
            if (Session.PricingInfo != null && Session.PricingInfo.ContainsKey ("unlimited")) {
                SubscriptionHelper.Subscribe (_ => { }, Session.PricingInfo["unlimited"]);
            }
        }

        /// <summary>
        /// Opens the player so the banner can be seen. Impression URLs are pinged only when an ad
        /// is present and the app is in the foreground, so a banner shown in the background is not
        /// counted.
        /// </summary>
        void view_AdBannerDisplayed (object sender, EventArgs args)
        {
            View.Open ();

            if (ad_player_frontend.CurrentAd != null && Session.IsApplicationForeground) {
                    foreach (Uri url in ad_player_frontend.CurrentAd.ImageImpressionUrls) {
                        Log.Info (TAG, "Ad url being sent: " + url);
                        SelbevioServices.WebService.PingAdUrl (url);
                }
            }
        }

        /// <summary>
        /// A clickthrough URI from the current ad opens externally. Without one the player closes
        /// instead. The click metric is logged in both cases, with the playback position truncated
        /// to whole seconds.
        /// </summary>
        void view_AdActivated (object s, EventArgs a)
        {
            Uri activated_uri = null;
            if (ad_player_frontend.CurrentAd != null) {
                activated_uri = ad_player_frontend.CurrentAd.ClickthroughUri;
            }

            Log.Info (TAG, "Ad activated with URL: {0}", activated_uri);
            if (activated_uri != null) {
                NavigationManager.NavigateToExternalUri (activated_uri);
            } else {
                View.Close ();
            }

            // AdKey takes CurrentAd as it is, which is null when no ad is loaded.
            Session.Metrics.LogEvent (new AdClickEvent {
                ClientTs = ReportingUtil.UtcSecondsSinceEpoch,
                UtcOffset = ReportingUtil.UtcOffset,
                AdKey = ad_player_frontend.CurrentAd,
                SecondsPlayed = (int) playback_control_proxy.Position.TotalSeconds
            });
        }

        /// <summary>
        /// Lets the view mark the track as a favorite at creation time. This handler never clears
        /// the flag, since a false value means the view has no favorite state to pass on.
        /// </summary>
        void view_PlayerCreated (object sender, PlayerCreatedEventArgs eventArgs)
        {
            if (eventArgs.ShouldSetTrackFavorite) {
                current_track_favorited = true;
            }
        }

        /// <summary>
        /// Connection changes alter IsSelbevioServiceAccessible, which both the autoplay toggle and
        /// the catalog button depend on.
        /// </summary>
        void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
        {
            UpdateAutoPlayToggle (SelbevioPlayerFrontend.CurrentSource);
            if (supports_station_catalog) {
                View.SetShowStationCatalogButton (SelbevioPlayerFrontend.CurrentSource.ShowsStationCatalogButton () && Session.IsSelbevioServiceAccessible);
            }
        }

        /// <summary>
        /// The update goes through ThreadAssist.ProxyToMain. Disposed is checked inside the
        /// delegate, so the check applies when the delegate runs rather than when the event fires.
        /// </summary>
        void OnSubscriptionChanged (object sender, EventArgs e)
        {
            ThreadAssist.ProxyToMain (() => {
                if (!Disposed) {
                    UpdateSubscriptionInfo ();
                }
            });
        }

        /// <summary>
        /// The event value is passed straight on as the unread-notification indicator.
        /// </summary>
        void OnNotificationsUpdated (object sender, global::Util.EventArgs<bool> args)
        {
            var notificationsUpdated = args.Value;

            View.SetHasUnreadNotifications (notificationsUpdated);
        }

        /// <summary>
        /// The cast button shows only while devices are available, and appears active while
        /// casting.
        /// </summary>
        void UpdateCastButton ()
        {
            View.SetShowCastButton (ImplementationContainer<IConnectSession>.Implementation.DevicesAvailable);
            View.SetCastActive (ImplementationContainer<IConnectSession>.Implementation.IsCasting);
        }

        /// <summary>
        /// Decides whether scrubbing and previous are allowed for the user's tier. canSkip becomes
        /// false when a user is signed in and any of these holds: the user is free radio; the
        /// source is live radio; or the user is a plus subscriber who is neither on
        /// LimitedDownloads nor playing a track set for offline use. Example: a plus subscriber
        /// playing a streamed album track gets canSkip false. Scrubbing is then off, and previous
        /// is off unless another device is master. With no signed-in user, canSkip stays true.
        /// </summary>
        protected virtual void UpdateSubscriptionInfo ()
        {
            bool canSkip = true;

            if (Session.CurrentUser != null
             && (Session.CurrentUser.IsFreeRadio
               || SelbevioPlayerFrontend.CurrentSource is LiveRadioStream
               || (Session.CurrentUser.IsPlusSubscriber
                 && (!(SelbevioPlayerFrontend.CurrentSource is LimitedDownloads)
                   && (SelbevioPlayerFrontend.CurrentTrack == null
                     || !SelbevioPlayerFrontend.CurrentTrack.IsSetAvailableOffline))))) {
                canSkip = false;
            }

            View.SetScrubbingEnabled (canSkip);
            var isControllingElsewhere = SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere;
            // While controlling another device, previous stays available whatever the tier,
            // because the skip happens on that device.
            var shouldAllowPrevious = canSkip || isControllingElsewhere;
            // The second argument is true here, while the ad and live-radio paths pass false or
            // !isLiveAd. It appears to govern the control's visibility apart from its enabled
            // state.
            View.SetPreviousEnabled (shouldAllowPrevious, true);
            View.SetSwipeBackEnabled (shouldAllowPrevious);
            // Next and swipe-forward follow different rules and are set in UpdateCanSkip.
            UpdateCanSkip ();
        }

        /// <summary>
        /// Keeps the thumbs in step with votes made elsewhere for the same user. Messages are
        /// dropped when nothing is playing or the topic is not the user's own. Only "vote" events
        /// whose key matches the current track's ObjectKey are applied. "favorite" sets the up
        /// state, "skip" clears it, and "ban" sets the down state without touching
        /// current_track_favorited.
        /// </summary>
        void pubsub_MessageReceived (string topic, JsonObject message)
        {
            var track = SelbevioPlayerFrontend.CurrentTrack;
            if (track == null) {
                return;
            }

            if (topic != PubSubConnection.Instance.UserTopic) {
                return;
            }

            var evt = message.GetValueOrDefault<string> ("event");
            switch (evt) {
            case "vote":
                var key = message.GetValueOrDefault<string> ("key");
                if (key == track.ObjectKey) {
                    var vote = message.GetValueOrDefault<string> ("vote");
                    switch (vote) {
                    case "favorite":
                    case "skip":
                        // We need to update the up/down state based on the vote
                        current_track_favorited = vote == "favorite";
                        View.SetThumbState (false, current_track_favorited, false);
                        break;
                    case "ban":
                        View.SetThumbState (true, false, false);
                        break;
                    default:
                        break;
                    }
                }
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// A watched track changed, for example its badge or favorite status. The slot badge is
        /// refreshed first, then the whole view. The full refresh goes back through
        /// UpdatePlayerTrack, which unhooks and re-hooks the watched tracks.
        /// </summary>
        void track_PropertyChanged (object sender, PropertyChangedEventArgs args)
        {
            var track = (Track) sender;
            UpdateTrackBadgeState (track);

            UpdatePlayerView ();
        }

        /// <summary>
        /// New player state means a new track or position. Seek suppression is cleared so the new
        /// track's position shows at once, and the view's local thumb state is reset before the
        /// refresh.
        /// </summary>
        void SelbevioPlayerFrontend_PlayerStateDataChanged (object sender, EventArgs e)
        {
            if (Disposed) {
                return;
            }

            ignore_position_events = false;
            View.ResetInternalThumbState ();
            UpdatePlayerView ();
        }

        /// <summary>
        /// Builds the banner shown while another device is master. When casting, both strings name
        /// the cast device. Otherwise the button offers to play here, with a separate context line.
        /// When this device is master, both strings stay null.
        /// </summary>
        void UpdateRemote (bool initialize = false)
        {
            var isControllingElsewhere = SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere;

            string buttonString = null;
            string contextString = null;

            if (isControllingElsewhere) {
                if (ImplementationContainer<IConnectSession>.Implementation.IsCasting) {
                    contextString = buttonString = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Casting to {0}", "{0} is the name of the Remote device"), ImplementationContainer<IConnectSession>.Implementation.SelectedDeviceName);
                } else {
                    buttonString = Vernacular.Catalog.GetString ("Tap to play here instead");
                    contextString = Vernacular.Catalog.GetString ("[product_name] is playing elsewhere");
                }
            }

            var isLiveRadio = SelbevioPlayerFrontend.CurrentSource is LiveRadioStream;

            // The fourth argument is true whenever not casting. The live-radio flag lets the view
            // adjust the remote layout for streams.
            View.UpdatePlayerMode (isControllingElsewhere, contextString,
                buttonString, !ImplementationContainer<IConnectSession>.Implementation.IsCasting,
                isLiveRadio);
        }

        void OnSkipCountChanged (object sender, SkipCountEventArgs args)
        {
            if (!Disposed) {
                ShowSkipCountMessage (args.SkipCount);
            }
        }

        /// <summary>
        /// Shows a skips-left notice for low counts only. Any count above initial_station_skips is
        /// taken as a refill: it is recorded and no notice is shown. The stored value is never
        /// lowered, so every later count at or below it, from 2 down to 0, shows a notice. Counts
        /// above 2 and any moment when a modal is open show nothing. Example: stored 6, then an
        /// event with 2 gives "You have 2 skips left."; an event with 0 gives the out-of-skips
        /// message.
        /// </summary>
        void ShowSkipCountMessage (int skipCount)
        {
            if (skipCount > initial_station_skips) {
                initial_station_skips = skipCount;
                return;
            }

            if (skipCount > 2) {
                return;
            }

            if (NavigationManager.IsShowingModal) {
                return;
            }

            string primaryMessage = string.Empty;
            if (skipCount > 0) {
                primaryMessage = Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString (
                    "You have {0} skip left.",
                    "You have {0} skips left.",
                    skipCount,
                    "{0} is the number of skips"), skipCount);
            } else {
                // Zero skips left uses the catalog's out-of-skips text instead of the plural form.
                primaryMessage = SelbevioCatalog.OutOfSkipsPrimaryMessage;
            }

            // The third argument tags the notification for tracking, for example "1 skips left".
            SubscriptionHelper.ShowTrackedNotification (primaryMessage, SelbevioCatalog.SkipsUpgradeMessage, skipCount + " skips left");
        }

        /// <summary>
        /// Called when an on-demand play was turned into a station. A user who has not yet seen the
        /// takeover message, or any plus subscriber, is sent to the full takeover view with the
        /// source key and type. Everyone else gets a short notification whose second line depends
        /// on tier and trial eligibility.
        /// </summary>
        void OnFreeRadioStationTakeover (object sender, FreeRadioStationTakeoverArgs args)
        {
            if (Disposed) {
                return;
            }

            if (!Session.HasSeenFreeRadioStationTakeoverMessage || (Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber)) {
                var extras = new  Dictionary<string, string> (3) {
                    { NavigationManager.EXTRAS_KEY, args.SourceKey },
                    { NavigationManager.EXTRAS_TYPE, args.SourceType }
                };

                NavigationManager.Navigate(typeof(IFreeRadioTakeoverView), extras);
            } else {
                var secondaryMessage = string.Empty;
                string originatingContext = "On-demand play attempt";
                var canGetMobileTrial = Session.CurrentUser != null && Session.CurrentUser.CanGetMobileTrial;
                var isPlusSubscriber = Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber;
                var canGetNegativeOptionTrial = Session.CurrentUser != null && Session.CurrentUser.CanGetNegativeOptionTrial;

                // "p" selects the playlist context and "a" the album context, while "t" selects
                // the song wording. Any other type keeps the "On-demand play attempt" context and
                // an empty second line.
                switch (args.SourceType) {
                case "a":
                case "p":
                    originatingContext = args.SourceType == "p" ? "play_playlist" : "play_album";
                    if (isPlusSubscriber) {
                        secondaryMessage = args.SourceType == "p" ? Vernacular.Catalog.GetString ("Download or upgrade to play playlists.") : Vernacular.Catalog.GetString ("Download or upgrade to play albums.");
                    } else {
                        // Order of preference: a mobile trial offer, then a free trial, then a
                        // plain upgrade.
                        secondaryMessage = canGetMobileTrial
                        ? Vernacular.Catalog.GetString ("Try [product_name] Unlimited to play albums and playlists.")
                        : (canGetNegativeOptionTrial 
                               ? Vernacular.Catalog.GetString ("Start a free trial to play albums and playlists.")
                               : Vernacular.Catalog.GetString ("Upgrade to play albums and playlists."));   
                    }
                    break;
                case "t":
                    originatingContext = "play_song";
                    if (isPlusSubscriber) {
                        secondaryMessage = Vernacular.Catalog.GetString ("Download or upgrade to play any song.");
                    } else {
                        secondaryMessage = canGetMobileTrial
                        ? Vernacular.Catalog.GetString ("Try [product_name] Unlimited to play any song, anytime.")
                        : (canGetNegativeOptionTrial
                               ? Vernacular.Catalog.GetString ("Start a free trial to play any song, anytime.")
                               : Vernacular.Catalog.GetString ("Upgrade to play any song, anytime."));
                    }
                    break;
                default:
                    break;
                }
                SubscriptionHelper.ShowTrackedNotification (Vernacular.Catalog.GetString("We've started a station."), secondaryMessage, originatingContext);
            }
        }

        /// <summary>
        /// Opens the takeover view keyed by the source that triggered it.
        /// </summary>
        void OnSelbevioSelectStationTakeover (object sender, SelbevioSelectStationTakeoverArgs eventArgs)
        {
            if (Disposed) {
                return;
            }

            NavigationManager.Navigate (typeof(ISelbevioSelectStationTakeoverView), new Dictionary<string, string> () { 
                    { NavigationManager.EXTRAS_KEY, 
                       eventArgs.SourceKey } });
        }

        /// <summary>
        /// When the stream gives no usable track and artist names, the source's own name and
        /// secondary text are written into the frontend's shared unknown-state object, so
        /// SetUnknownLiveStreamState has something to show. The args are only checked and never
        /// copied from.
        /// </summary>
        void OnEncounteredUnknownLiveStreamState (object sender, UnknownLiveStreamArgs args)
        {
            if (args == null || args.UnknownStateInfo == null || 
                string.IsNullOrEmpty (args.UnknownStateInfo.TrackName) || 
                string.IsNullOrEmpty (args.UnknownStateInfo.ArtistName)) {
                    CurrentUnknownStateInfo.TrackName = SelbevioPlayerFrontend.CurrentSource.Name;
                    CurrentUnknownStateInfo.ArtistName = SelbevioPlayerFrontend.CurrentSource.GetSecondaryText ();
            }
        }

        /// <summary>
        /// Read-through to the frontend. Writes through this property change the frontend's object
        /// itself.
        /// </summary>
        UnknownStateInfo CurrentUnknownStateInfo
        {
            get
            {
                return SelbevioPlayerFrontend.CurrentUnknownStateInfo;
            }
        }

        /// <summary>
        /// Display for live radio when no track metadata is known. UpdateLiveControls runs before
        /// the explicit disables that follow, because it can turn favorite and more back on. The
        /// order lets these calls have the final word.
        /// </summary>
        protected void SetUnknownLiveStreamState ()
        {
            if (CurrentUnknownStateInfo != null) {
                View.SetTrackInfo(new TrackInfo { 
                    TrackName = CurrentUnknownStateInfo.TrackName, 
                    ArtistName = CurrentUnknownStateInfo.ArtistName,
                    IconUri = CurrentUnknownStateInfo.IconUri
                });
            }
            UpdateLiveControls (true);
            View.SetCurrentTrackBadgeState (SourceBadgeState.None);
            View.SetMoreEnabled (false);
            View.SetFavoriteEnabled (false, false);
            View.SetAdVisible (false);
            // The footer icon falls back to the source's icon, since there is no track icon here.
            if (SelbevioPlayerFrontend.CurrentSource != null) { 
                View.SetFooterIconUri (SelbevioPlayerFrontend.CurrentSource.IconUri);
            }
            View.ShowFooter ();
        }

        void OnCastDeviceNameChanged (string name)
        {
            if (Disposed) {
                return;
            }

            UpdateRemote ();
        }

        void OnCastDeviceConnectionStateChanged (RemoteConnectionState connectionState)
        {
            if (Disposed) {
                return;
            }

            // Connection state alone sets the cast indicator. UpdateRemote then rebuilds the
            // banner text.
            View.SetCastActive (connectionState == RemoteConnectionState.Connected);
            UpdateRemote ();
        }

        void OnCastDeviceAvailabilityChanged (bool devicesAvailable)
        {
            if (Disposed) {
                return;
            }

            UpdateCastButton ();
        }

        void view_CastClicked (object sender, EventArgs e)
        {
            ImplementationContainer<IConnectSession>.Implementation.ShowDevicePickerDialog (sender);
        }

        /// <summary>
        /// Master changes affect both the remote banner and whether previous is allowed, see
        /// UpdateSubscriptionInfo.
        /// </summary>
        void OnMasterStatusChanged (object sender, EventArgs args)
        {
            if (Disposed) {
                return;
            }

            UpdateRemote ();
            UpdateSubscriptionInfo ();
        }

        void SelbevioPlayerFrontend_DownloadProgressChanged (object sender, EventArgs e)
        {
            UpdateDownloadProgress ();
        }

        void FrontendPlaybackControlProxy_PositionChanged (object sender, EventArgs e)
        {
            UpdatePosition ();
        }

        /// <summary>
        /// Closes the player when a non-live source ends. It uses the flag recorded by
        /// UpdatePlayerSource rather than querying CurrentSource again. A live stream ending leaves
        /// the player open.
        /// </summary>
        void SelbevioPlayerFrontend_EndOfSource (object sender, EventArgs e)
        {
            if (Disposed) {
                return;
            }

            ignore_position_events = false;
            if (!MostRecentSourceIsLiveStream) {
                UpdatePlayPause ();
                View.Close ();
            }
        }

        /// <summary>
        /// Playback status drives both the spinner and the play/pause icon.
        /// </summary>
        void FrontendPlaybackControlProxy_StatusChanged (object sender, EventArgs e)
        {
            if (Disposed) {
                return;
            }

            UpdateBufferingState ();
            UpdatePlayPause ();
        }

        void SelbevioPlayerFrontend_PlaybackModeChanged (object sender, EventArgs e)
        {
            UpdateShuffleRepeat ();
        }

        void SelbevioPlayerFrontend_StreamQualityChanged (object sender, EventArgs e)
        {
            UpdateStreamQuality ();
        }

        void view_ShuffleClicked (object sender, EventArgs e)
        {
            SelbevioPlayerFrontend.ToggleShuffle ();
        }

        void view_RepeatClicked (object sender, EventArgs e)
        {
            SelbevioPlayerFrontend.CycleRepeatMode ();
        }

        /// <summary>
        /// Ignored while an ad segment plays. The view shows the down state before the vote command
        /// runs, and the favorite flag is cleared, since a banned track cannot be favorited.
        /// </summary>
        void view_ThumbsDownClicked (object sender, EventArgs e)
        {
            if (ad_player_frontend.IsAdSegmentInProgress) {
                return;
            }

            ShowStationVotingOptions (false);
            current_track_favorited = false;
            View.SetThumbState (true, false, false);
            ThumbClicked (StationVote.Ban);
        }

        /// <summary>
        /// Thumbs-up toggles. A second tap on a favorited track sends a Skip vote, which the
        /// pub/sub handler also reads as not favorited. The tuning view opens only after a Favorite
        /// vote.
        /// </summary>
        void view_ThumbsUpClicked (object sender, EventArgs e)
        {
            if (ad_player_frontend.IsAdSegmentInProgress) {
                return;
            }

            current_track_favorited = !current_track_favorited;
            View.SetThumbState (false, current_track_favorited, false);
            StationVote vote = current_track_favorited ? StationVote.Favorite : StationVote.Skip;
            ThumbClicked (vote);
            if (vote == StationVote.Favorite) {
                ShowStationVotingOptions (true);
            }
        }

        /// <summary>
        /// Votes are sent only when the source supports voting. station is the source cast with as,
        /// so it is null for a non-station source that still votes.
        /// </summary>
        void ThumbClicked (StationVote stationVote)
        {
            if (SelbevioPlayerFrontend.CurrentSource.SupportsVoting ()) {
                Station station = SelbevioPlayerFrontend.CurrentSource as Station;
                Track track = SelbevioPlayerFrontend.CurrentTrack;
                PlaybackKey playbackKey = SelbevioPlayerFrontend.CurrentPlaybackKey;

                StationVoteCommand command = new StationVoteCommand (station, track, playbackKey, stationVote, METRICS_ORIGINATING_UI);
                command.Execute ();
            }
        }

        /// <summary>
        /// The six text and more handlers below all show the current track's menu at index 0. The
        /// logged nav event differs only in short or long press.
        /// </summary>
        void view_ArtistClicked (object sender, EventArgs e)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, sender);
            SendSourceCardSegmentEvent ("Short Press", "Text", "Ellipses/Metadata");
        }

        void view_ArtistLongClicked (object sender, EventArgs e)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, sender);
            SendSourceCardSegmentEvent ("Long Press", "Text", "Ellipses/Metadata");
        }

        void view_TrackClicked (object sender, EventArgs e)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, sender);
            SendSourceCardSegmentEvent ("Short Press", "Text", "Ellipses/Metadata");
        }

        void view_TrackLongClicked (object sender, EventArgs e)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, sender);
            SendSourceCardSegmentEvent ("Long Press", "Text", "Ellipses/Metadata");
        }

        void view_MoreButtonClicked (object sender, EventArgs e)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, sender);
            SendSourceCardSegmentEvent ("Short Press", "Text", "Ellipses/Metadata");
        }

        void view_MoreButtonLongClicked (object sender, EventArgs e)
        {
            ShowTrackMenu (SelbevioPlayerFrontend.CurrentTrack, 0, sender);
            SendSourceCardSegmentEvent ("Long Press", "Text", "Ellipses/Metadata");
        }

        /// <summary>
        /// Picks remove or add from the cached flag. After the command starts, the button is
        /// disabled and shows the expected new state. The callback flips the flag only on success
        /// and re-enables the button with the real state. Example: unfavorited, tap, button shows
        /// favorited but disabled; on failure it re-enables unfavorited.
        /// </summary>
        void view_FavoriteButtonClicked (object sender, EventArgs e)
        {
            var track = SelbevioPlayerFrontend.CurrentTrack;
            Action<Track, Action<bool>> action;
            if (current_track_favorited) {
                Log.Info (TAG, "Removing from favorites");
                action = RemoveFavoriteTrack;
            } else {
                Log.Info (TAG, "Add to favorites");
                action = FavoriteTrack;
            }

            action (track, (success) => {
                if (success) {
                    current_track_favorited = !current_track_favorited;
                }
                View.SetFavoriteEnabled (true, current_track_favorited);
            });
            View.SetFavoriteEnabled (false, !current_track_favorited);
        }

        /// <summary>
        /// When a source exists, its type name and key are attached as the originating context for
        /// metrics.
        /// </summary>
        void FavoriteTrack (Track track, Action<bool> callback)
        {
            var command = new AddToFavoritesCommand (track, METRICS_ORIGINATING_UI, callback);
            var currentSource = SelbevioPlayerFrontend.CurrentSource;
            if (currentSource != null) {
                command.OriginatingContext = currentSource.GetType().Name;
                command.OriginatingKey = currentSource.ObjectKey.ToString ();
            }
            command.Execute ();
        }

        void RemoveFavoriteTrack(Track track, Action<bool> callback)
        {
            var command = new RemoveFromFavoritesCommand(track, METRICS_ORIGINATING_UI, callback);
            var currentSource = SelbevioPlayerFrontend.CurrentSource;
            if (currentSource != null) {
                command.OriginatingContext = currentSource.GetType ().Name;
                command.OriginatingKey = currentSource.ObjectKey.ToString ();
            }
            command.Execute ();
        }

        /// <summary>
        /// Sent only when a source has been shown and a user is signed in.
        /// </summary>
        void SendPlayerOpenedEvent ()
        {
            if (currently_displayed_source != null && Session.CurrentUser != null) {
                session.Metrics.SendSegmentEvent (SegmentIOEventType.PlayerOpened, new Dictionary<string, object> {
                    {"objectKey", currently_displayed_source.ObjectKey},
                    {"objectName", currently_displayed_source.Name},
                    {"objectTypeName", currently_displayed_source.GetType().Name},
                }, null);
            }
        }

        void SendTutorialSeenEvent ()
        {
            session.Metrics.SendSegmentEvent (SegmentIOEventType.LongPressTutorialSeen,
                new Dictionary<string, object> {
                { "context", "player" }
            }, null);
        }

        /// <summary>
        /// Stops counting at 3: the count goes up only while it is 2 or less. ShowTutorialView
        /// needs at least 2, so the third opening is the first that can show the tutorial.
        /// </summary>
        void IncrementPlayerOpenCount ()
        {
            if (Session.PlayerOpenCount <= 2) {
                Session.PlayerOpenCount++;
            }
        }

        /// <summary>
        /// Used by previous-artwork taps and swipe-back. Unlike SkipPrevious, it jumps by sequencer
        /// index to the track shown before the current one rather than calling the proxy. At index
        /// 0 it does nothing. Users without the right to go back get the replay upsell instead.
        /// </summary>
        void PlayPreviousTrack ()
        {
            if (CanSkipPrevious) {
                int index = SelbevioPlayerFrontend.CurrentPlaybackKey.SequencerIndex - 1;
                if (index >= 0) {
                    SelbevioPlayerFrontend.SkipToTrackIndex (index);
                }
            } else {
                ShowSkipPreviousUpsell ();
            }
        }

        /// <summary>
        /// Used by the previous button. An ad skip goes straight to the proxy with no tier check.
        /// Otherwise the buffering spinner is shown before the skip so the view reacts at once.
        /// </summary>
        void SkipPrevious ()
        {
            if (playback_control_proxy.IsControllingAd) {
                playback_control_proxy.SkipPrevious ();
                View.ResetInternalThumbState ();
                return;
            }

            if (CanSkipPrevious) {
                if (ShowBufferingStateOnSkip) {
                    View.SetBufferingState (true);
                }
                playback_control_proxy.SkipPrevious ();
                View.ResetInternalThumbState ();
            } else {
                ShowSkipPreviousUpsell ();
            }
        }

        /// <summary>
        /// True unless the source asks for a check, in which case the station's CanSkip decides. A
        /// spinner is then not shown for a skip the station will refuse.
        /// </summary>
        bool ShowBufferingStateOnSkip
        {
            get {
                var result = true;
                if (SelbevioPlayerFrontend.CurrentSource.ShouldShowBufferingStateOnSkip ()) {
                    var station = SelbevioPlayerFrontend.CurrentSource as Station;
                    result = station.CanSkip;
                }
                return result;
            }
        }

        /// <summary>
        /// Going back is allowed when another device is master and this one is not casting, or when
        /// a signed-in user has unlimited or is playing downloaded content. Example: a free user
        /// playing an offline track may go back; a free user casting may not.
        /// </summary>
        bool CanSkipPrevious
        {
            get {
                var isControllingElsewhere = SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere;
                var isLimitedDownloadPlaying = SelbevioPlayerFrontend.CurrentSource is LimitedDownloads || 
                    (SelbevioPlayerFrontend.CurrentTrack != null && SelbevioPlayerFrontend.CurrentTrack.IsSetAvailableOffline);
                var hasUnlimited = Session.CurrentUser != null && Session.CurrentUser.HasUnlimited;
                return (isControllingElsewhere && !ImplementationContainer<IConnectSession>.Implementation.IsCasting) ||
                    (Session.CurrentUser != null && (hasUnlimited || isLimitedDownloadPlaying));
            }
        }

        void ShowSkipPreviousUpsell ()
        {
            var secondaryMessage = Vernacular.Catalog.GetString ("Listen to any song or album whenever you like.");
            SubscriptionHelper.ShowTrackedNotification (SelbevioCatalog.ReplayUpgradePrimaryMessage, secondaryMessage, "replay_song");
        }

        /// <summary>
        /// Ad skips go straight to the proxy. A free radio user on a station that reports CanSkip
        /// false gets count 0, which goes to ShowSkipCountMessage instead of skipping. That method
        /// may still stay silent by its own rules. -1 only means no skip limit applies here.
        /// </summary>
        void SkipNext ()
        {
            if (playback_control_proxy.IsControllingAd) {
                playback_control_proxy.SkipNext ();
                View.ResetInternalThumbState ();
                return;
            }

            var station = SelbevioPlayerFrontend.CurrentSource as Station;

            // -1 is not shown to the user. It only marks the normal skip path below.
            var skipsRemainingCount = (Session.CurrentUser != null && Session.CurrentUser.IsFreeRadio && station != null && !station.CanSkip) ? 0 : -1;
            if (skipsRemainingCount == 0) {
                ShowSkipCountMessage (skipsRemainingCount);
            } else {
                if (ShowBufferingStateOnSkip) {
                    View.SetBufferingState (true);
                }
                playback_control_proxy.SkipNext ();
                View.ResetInternalThumbState ();
            }
        }

        void view_PreviousClicked (object sender, EventArgs e)
        {
            SkipPrevious ();
        }

        void view_NextClicked (object sender, EventArgs e)
        {
            SkipNext ();
        }

        void view_NextArtworkActivated (object sender, EventArgs e)
        {
            SkipNext ();
        }

        void view_PreviousArtworkActivated (object sender, EventArgs e)
        {
            PlayPreviousTrack ();
        }

        void view_SwipeForward (object sender, EventArgs e)
        {
            SkipNext ();
        }

        void view_SwipeBack (object sender, EventArgs e)
        {
            PlayPreviousTrack ();
        }

        /// <summary>
        /// Track after the current one in the source's list, or null at the end or when the tracks
        /// are not loaded.
        /// </summary>
        Track NextTrack
        {
            get {
                return GetTrackAtIndex (SelbevioPlayerFrontend.CurrentPlaybackKey.SequencerIndex + 1);
            }
        }

        void ShowTrackMenu (Track track, int index, object userData)
        {
            if (track != null) {
                View.ShowTrackMenu (track, index, userData);
            }
        }

        /// <summary>
        /// Nav analytics for the player's text and more controls. The index, row, column and key
        /// fields are always sent as null.
        /// </summary>
        public void SendSourceCardSegmentEvent(string navName, string navDisplayType, string originatingContext)
        {
            var analyticsData = new Dictionary<string, object> () {
                { "navName", navName },
                { "navDisplayType", navDisplayType },
                { "originatingContext", originatingContext },
                { "originatingUI", METRICS_ORIGINATING_UI },
                { "index", null },
                { "rowIndex", null },
                { "colIndex", null },
                { "originatingKey", null }
            };
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.NavClicked, analyticsData);
        }

        Track PreviousTrack
        {
            get {
                return GetTrackAtIndex (SelbevioPlayerFrontend.CurrentPlaybackKey.SequencerIndex - 1);
            }
        }

        /// <summary>
        /// The menu index is the previous sequencer position. ShowTrackMenu does nothing when there
        /// is no previous track.
        /// </summary>
        void view_PreviousArtworkActionActivated (object sender, object userData)
        {
            ShowTrackMenu (PreviousTrack, SelbevioPlayerFrontend.CurrentPlaybackKey.SequencerIndex - 1, userData);
        }

        /// <summary>
        /// Hidden from free radio users, just as UpdatePlayerTrack hides the next track's info for
        /// them.
        /// </summary>
        void view_NextArtworkActionActivated (object sender, object userData)
        {
            if (Session.CurrentUser != null && !Session.CurrentUser.IsFreeRadio) {
                ShowTrackMenu (NextTrack, SelbevioPlayerFrontend.CurrentPlaybackKey.SequencerIndex + 1, userData);
            }
        }

        void view_PlayPauseClicked (object sender, EventArgs e)
        {
            playback_control_proxy.TogglePlay ();
        }

        /// <summary>
        /// Logs an ad close when collapsing during an ad. It cancels any pending tutorial so it
        /// cannot open after the player closes. Live radio playing with no track metadata shows the
        /// footer so playback stays visible.
        /// </summary>
        void view_CollapseClicked (object sender, EventArgs e)
        {
            if (playback_control_proxy.IsControllingAd) {
                Session.Metrics.LogEvent (new AdCloseEvent {
                    ClientTs = ReportingUtil.UtcSecondsSinceEpoch,
                    UtcOffset = ReportingUtil.UtcOffset,
                    AdKey = ad_player_frontend.CurrentAd,
                    SecondsPlayed = (int) playback_control_proxy.Position.TotalSeconds
                });
            }
            SelbevioPlayerFrontend.PlayerStateDataChanged -= ShowTutorial_OnPlayerStateDataChanged;
            if (SelbevioPlayerFrontend.CurrentSource is LiveRadioStream
                && playback_control_proxy.IsPlaying
                && CurrentTrack == null) {
                View.ShowFooter ();
            }
            View.Close ();
        }

        void view_BecomeMasterClicked (object sender, EventArgs eventArgs)
        {
            SelbevioPlayerFrontend.BecomeMaster ();
        }

        /// <summary>
        /// The seek flags are set only when the player can seek. Otherwise position updates go on
        /// as usual.
        /// </summary>
        void view_SeekStarted ()
        {
            if (SelbevioPlayerFrontend.CanSeek) {
                ignore_position_events = true;
                is_user_seeking = true;
            }
        }

        /// <summary>
        /// Seeks, ends the drag and records the target. ignore_position_events stays set so stale
        /// positions are dropped. The scheduled callback, run through ProxyToMain after 10 s,
        /// clears it in case the reported position never comes near the target.
        /// </summary>
        void view_SeekFinished (int msec)
        {
            if (SelbevioPlayerFrontend.CanSeek) {
                SelbevioPlayerFrontend.SeekTo (msec);
                is_user_seeking = false;
                user_seeked_to_position = TimeSpan.FromMilliseconds (msec);

                Future.ScheduleOnce (SEEK_WAIT_TIME_AND_VARIANCE, () => {
                    ignore_position_events = false;
                }, ThreadAssist.ProxyToMain);
            }
        }

        /// <summary>
        /// eventArgs.Value indexes AvailablePresets. A preset disabled for DMCA snaps the control
        /// back to the station's current preset and shows the upsell. Any other disabled preset
        /// just snaps back. An enabled preset is applied, confirmed with a toast, and starts
        /// playback if paused.
        /// </summary>
        void view_PresetClicked (object sender, PresetSelectedArgs eventArgs)
        {
            var station = SelbevioPlayerFrontend.Station;
            var preset = station.AvailablePresets [eventArgs.Value];

            if (preset.DisabledForDMCA) {
                View.SetCurrentPresetIndex (SelbevioPlayerFrontend.Station.PresetIndex);
                ShowPresetTuneUpsell ();
            } else if (!preset.Enabled) {
                View.SetCurrentPresetIndex (SelbevioPlayerFrontend.Station.PresetIndex);
            } else {
                SelbevioPlayerFrontend.SetStationPreset (eventArgs.Value);
                View.SetCurrentPresetIndex (eventArgs.Value);
                DialogManager.ShowToast (
                    ToastType.Success, 
                    Vernacular.Catalog.GetString ("Tuning upcomings songs"), 
                    true);
                if (SelbevioPlayerFrontend.Implementation != null && !SelbevioPlayerFrontend.Implementation.IsPlaying) {
                    SelbevioPlayerFrontend.Implementation.Play ();
                }
            }
        }

        /// <summary>
        /// When this opening starts playback, the tutorial waits for the next player state change
        /// so the track exists. Removing the handler before adding it keeps a single subscription
        /// across repeated openings.
        /// </summary>
        void view_PlayerOpened (object sender, PlayerOpenedEventArgs args)
        {
            IncrementPlayerOpenCount ();

            if (Session.IsApplicationForeground) {
                SendPlayerOpenedEvent ();
            }

            if (args.IsStartingPlayback) {
                SelbevioPlayerFrontend.PlayerStateDataChanged -= ShowTutorial_OnPlayerStateDataChanged;
                SelbevioPlayerFrontend.PlayerStateDataChanged += ShowTutorial_OnPlayerStateDataChanged;
            } else {
                ShowTutorialView ();
            }
        }

        /// <summary>
        /// One-shot: it detaches itself before showing the tutorial so it runs once per opening.
        /// </summary>
        void ShowTutorial_OnPlayerStateDataChanged (object sender, EventArgs args)
        {
            SelbevioPlayerFrontend.PlayerStateDataChanged -= ShowTutorial_OnPlayerStateDataChanged;
            ShowTutorialView ();
        }

        /// <summary>
        /// Shown only from the second opening on, when the session wants it, outside ads, and with
        /// a track to long-press. It is recorded as seen and logged before navigating.
        /// </summary>
        void ShowTutorialView ()
        {
            if (Session.PlayerOpenCount >= 2 &&
                Session.ShouldShowLongPressTutorial &&
                !playback_control_proxy.IsControllingAd &&
                CurrentTrack != null) {
                    View.ResetScrollPosition ();
                    session.UpdateHasSeenLongPressTutorial (true);
                    SendTutorialSeenEvent ();
                    NavigationManager.Navigate (typeof(ITutorialView));
            }
        }

        /// <summary>
        /// Only station and live radio sources have a catalog page. Other sources that report the
        /// button do nothing.
        /// </summary>
        void view_StationCatalogActivated (object sender, EventArgs args)
        {
            var source = SelbevioPlayerFrontend.CurrentSource;
            if (source.ShowsStationCatalogButton ()) {
                Type viewType = null;
                if (source is Station) {
                    viewType = typeof(IStationView);
                } else if (source is LiveRadioStream) {
                    viewType = typeof(ILiveRadioView);
                } 

                if (viewType != null) {
                    NavigationManager.Navigate (viewType, SelbevioPlayerFrontend.CurrentSource);    
                }
            }
        }

        /// <summary>
        /// Jumps to the lowest preset, index 0. Unlike view_PresetClicked, it shows no toast and
        /// does not start playback.
        /// </summary>
        void view_MinimumPresetLabelClicked (object sender, EventArgs args)
        {
            var preset = SelbevioPlayerFrontend.Station.AvailablePresets.First ();
            if (preset.DisabledForDMCA) {
                ShowPresetTuneUpsell ();
            } else if (preset.Enabled) {
                SelbevioPlayerFrontend.SetStationPreset (0);
                View.SetCurrentPresetIndex (0);
            }
        }


        void view_MaximumPresetLabelClicked (object sender, EventArgs args)
        {
            // The last preset's index is Count - 1. With four presets that is index 3.
            var preset = SelbevioPlayerFrontend.Station.AvailablePresets.Last ();
            if (preset.DisabledForDMCA) {
                ShowPresetTuneUpsell ();
            } else if (preset.Enabled) {
                var index = SelbevioPlayerFrontend.Station.AvailablePresets.Count - 1;
                SelbevioPlayerFrontend.SetStationPreset (index);
                View.SetCurrentPresetIndex (index);
            }
        }

        /// <summary>
        /// Flips the session setting and redraws the time label at once, rather than waiting for
        /// the next position event.
        /// </summary>
        void view_DurationTimeLabelClicked (object sender, EventArgs args)
        {
            Session.ShowRemainingTrackTime = !Session.ShowRemainingTrackTime;
            UpdatePosition ();
        }

        /// <summary>
        /// The tracking context depends on the station kind: collection-based, artist, song or
        /// album-based, or any other disabled preset.
        /// </summary>
        void ShowPresetTuneUpsell ()
        {
            var station = SelbevioPlayerFrontend.Station;
            var originatingContext = string.Empty;
            if (station is UserCollectionStation || station is TasteProfileStation) {
                originatingContext = "tune_collection_only";
            } else if (station is ArtistStation || station is SongStation || station is AlbumStation) {
                originatingContext = "tune_artist_only";
            } else {
                originatingContext = "disabled_preset";
            }
            var message = Vernacular.Catalog.GetString ("Listen to stations, your way.");
            SubscriptionHelper.ShowTrackedNotification (SelbevioCatalog.PresetTuneUpgradeMessage, message, originatingContext);
        }

        #endregion

        #region Updaters

        /// <summary>
        /// The ad image is sent only when it differs from the last one and the ad is not live.
        /// Otherwise, including a repeat of the same image, an IFrame resource is sent if present.
        /// Presets, scrubbing and thumbs are then disabled through one delegate loop. Previous and
        /// next are disabled, with their second argument false for live ads.
        /// </summary>
        void UpdateViewForAd ()
        {
            Uri iconUri = null;
            Ad currentAd = ad_player_frontend.CurrentAd;
            bool isLiveAd = ad_player_frontend.IsCurrentAdLive;

            if (currentAd != null) {
                iconUri = currentAd.IconUri;
                if (iconUri != null && ad_image_uri != iconUri && !isLiveAd) {
                    View.SetAdImageUri (iconUri);
                    ad_image_uri = iconUri;
                } else if (!string.IsNullOrEmpty (currentAd.IFrameResource)) {
                    View.SetAdIFrameURL (currentAd.IFrameResource);
                }
                View.SetAdUpgradeButtonVisibility (true);
            }

            foreach (var action in new Action<bool>[] { View.SetPresetControlVisible,
                View.SetScrubbingEnabled, View.SetThumbsEnabled }) {
                    action (false);
            }

            View.SetPreviousEnabled(false, !isLiveAd);
            View.SetNextEnabled(false, !isLiveAd);
            View.SetThumbState(false, false, false);
            View.SetMoreEnabled(false);
            View.SetFavoriteEnabled(false, false);
        }

        /// <summary>
        /// Ad mode shows the ad layout and stops, unless this is the first refresh. The normal
        /// chain runs UpdatePlayerSource before UpdatePlayerTrack, so UpdateThumbState still sees
        /// the old displayed track and can reset the thumbs for a new one. UpdateLiveControls runs
        /// last so its live-radio disables override the earlier previous and next settings.
        /// </summary>
        void UpdatePlayerView (bool initialize = false)
        {
            if (Disposed) {
                return;
            }

            if (SelbevioPlayerFrontend.CurrentSource != null) {
                View.SetShuffleRepeatEnabled (SelbevioPlayerFrontend.CurrentSource.SupportsShuffleRepeat ());
            }

            bool isAd = playback_control_proxy.IsControllingAd;
            View.SetAdVisible (isAd);

            // On the first refresh the normal chain runs after the ad layout, so controls not
            // touched by the ad layout also start in a defined state.
            if (isAd) {
                UpdateViewForAd ();
                if (initialize == false) {
                    return;
                }
            }

            UpdateSubscriptionInfo ();
            UpdateCastButton ();
            UpdateRemote (initialize);
            UpdatePosition ();
            UpdateDownloadProgress ();
            UpdateShuffleRepeat ();
            UpdatePlayPause ();
            UpdatePlayerSource ();
            UpdatePlayerTrack ();
            UpdateBufferingState ();
            UpdatePresets ();
            UpdateCanSkip ();
            UpdateLiveControls ();
        }

        /// <summary>
        /// Returns null for a missing source, unloaded tracks or an index outside 0 to Count - 1.
        /// Example: index -1 at the first track gives null.
        /// </summary>
        Track GetTrackAtIndex (int index)
        {
            Track track = null;
            var currentSource = SelbevioPlayerFrontend.CurrentSource;
            if (currentSource != null && currentSource.HasLoadedTracks && index >= 0 && index < currentSource.Tracks.Count) {
                track = currentSource.Tracks[index];
            }
            return track;
        }

        protected Track CurrentTrack 
        {
            get { return SelbevioPlayerFrontend.CurrentTrack; }
        }

        /// <summary>
        /// The favorite flag is reset first, and UpdateTrackBadgeState restores it from
        /// IsInFavorites. A station shows previous, current and next tracks, with next hidden for
        /// free radio. Other sources show only the current one. For live radio with remaining time
        /// shown, the method returns before the duration, index and track watches are set.
        /// </summary>
        protected virtual void UpdatePlayerTrack ()
        {
            if (Disposed) {
                return;
            }

            current_track_favorited = false;

            var currentTrack = CurrentTrack;
            if (currentTrack != null) {
                var playbackKey = SelbevioPlayerFrontend.CurrentPlaybackKey;
                currently_displayed_playbackkey = playbackKey;

                var station = SelbevioPlayerFrontend.CurrentSource as Station;
                if (station != null) {
                    var hideNextTrack = Session.CurrentUser != null && Session.CurrentUser.IsFreeRadio;
                    var nextTrackInfo = TrackInfo.FromTrack(NextTrack);
                    nextTrackInfo.Hidden = hideNextTrack;

                    View.SetTrackInfo(
                        TrackInfo.FromTrack(PreviousTrack),
                        TrackInfo.FromTrack(CurrentTrack),
                        nextTrackInfo
                    );
                }   else {
                        View.SetTrackInfo(TrackInfo.FromTrack (CurrentTrack));
                }

                View.SetFooterIconUri (currentTrack.IconUri);
                if (Session.ShowRemainingTrackTime && SelbevioPlayerFrontend.CurrentSource is LiveRadioStream) {
                    return;
                }
                View.SetDuration (currentTrack.Duration.ToPlayerString (false), false);
                View.SetCurrentTrackIndex (playbackKey.SequencerIndex);

                // Unsubscribe from events on the tracks that were just
                // in the previous, current, and next track so that we
                // don't have events on our old "next" tracks
                foreach (var track in property_changed_tracks) {
                    track.PropertyChanged -= track_PropertyChanged;
                }

                if (station != null) {
                    property_changed_tracks = new Track[] {PreviousTrack, CurrentTrack, NextTrack};
                } else {
                    property_changed_tracks = new Track[] {CurrentTrack};
                }

                // Missing neighbours are dropped. The query is lazy, but it always yields the same
                // tracks because the array behind it does not change.
                property_changed_tracks = property_changed_tracks.Where (t => t != null);
                foreach (var track in property_changed_tracks) {
                    track.PropertyChanged += track_PropertyChanged;
                    UpdateTrackBadgeState (track);
                }

                currently_displayed_track = currentTrack;
            } else if (SelbevioPlayerFrontend.CurrentSource is LiveRadioStream){
                SetUnknownLiveStreamState ();
            }

            View.UpdatePlayerListVisibility ();
        }

        /// <summary>
        /// Finds the view slot by identity against the previous, current and next track. A track in
        /// none of the slots is ignored. Any slot update also reloads the favorite flag from the
        /// current track and refreshes the live-radio favorite button.
        /// </summary>
        void UpdateTrackBadgeState (Track track)
        {
            if (Disposed) {
                return;
            }

            Action<SourceBadgeState> action = null;
            if (track == PreviousTrack) {
                action = View.SetPreviousTrackBadgeState;
            } else if (track == CurrentTrack) {
                action = View.SetCurrentTrackBadgeState;
            } else if (track == NextTrack) {
                action = View.SetNextTrackBadgeState;
            }

            if (track != null && action != null) {
                action (track.GetBadgeState ());

                var currentTrack = SelbevioPlayerFrontend.CurrentTrack;
                if (currentTrack != null) {
                    current_track_favorited = currentTrack.IsInFavorites;
                    UpdateLiveControls();
                }
            }
        }

        /// <summary>
        /// Set by UpdatePlayerSource from the last source shown. End of source reads it.
        /// </summary>
        bool MostRecentSourceIsLiveStream;
        void UpdatePlayerSource ()
        {
            if (Disposed) {
                return;
            }

            var source = SelbevioPlayerFrontend.CurrentSource;
            MostRecentSourceIsLiveStream = source is LiveRadioStream;
            if (source != null) {
                View.SetSourceName (source.Name);
                View.SetShouldTruncateSourceMiddle (source.ShouldTruncateMiddle ());

                if (supports_station_catalog) {
                    View.SetShowStationCatalogButton (source.ShowsStationCatalogButton () && Session.IsSelbevioServiceAccessible);
                }

                // Creator text depends on the source type, with Album checked first. Unknown types
                // show an empty string.
                string creatorName = string.Empty;
                if (source is Album) {
                    creatorName = (source as Album).ArtistDisplayName;
                } else if (source is Track) {
                    creatorName = (source as Track).ArtistDisplayName;
                } else if (source is Playlist) {
                    creatorName = SelbevioCatalog.GetPlaylistCreatorString(source as Playlist);
                } else if (source is Station) {
                    creatorName = Vernacular.Catalog.GetString("Station");
                } else if (source is LiveRadioStream) {
                    creatorName = Vernacular.Catalog.GetString("Live Station");
                }

                View.SetSourceCreatorName (creatorName);

                var station = source as Station;
                var allowVoting = false;

                // A station's AllowVoting enables thumbs on its own. Otherwise the source's
                // SupportsVoting decides.
                if (station != null && station.AllowVoting) {
                    allowVoting = true;
                } else {
                    allowVoting = source.SupportsVoting ();
                }

                UpdateThumbState (allowVoting);

                UpdateAutoPlayToggle (source);

                // On a new source the list scrolls back to the top, and the skip baseline is
                // seeded from the station so the first count report is not mistaken for a refill.
                if (source != currently_displayed_source) {
                    View.ResetScrollPosition ();
                    currently_displayed_source = source;
                    if (station != null) {
                        initial_station_skips = station.Skips;
                    }
                }

                UpdateSubscriptionInfo ();
            }
        }

        /// <summary>
        /// The autoplay toggle needs both source support and service access.
        /// </summary>
        void UpdateAutoPlayToggle (Source currentSource)
        {
            if (currentSource != null) {
                var showAutoPlayToggle = currentSource.SupportsAutoPlay () && Session.IsSelbevioServiceAccessible;
                View.SetShowAutoplayToggle (showAutoPlayToggle);
            }
        }

        void UpdatePlayPause ()
        {
            UpdatePlayPause (playback_control_proxy.IsPlaying);
        }

        void UpdatePlayPause (bool playing)
        {
            if (Disposed) {
                return;
            }

            View.SetPlayPause (playing);
        }

        /// <summary>
        /// Progress is a fraction scaled to a whole percent and truncated. Example: 0.456 gives 45.
        /// </summary>
        void UpdateDownloadProgress ()
        {
            if (Disposed) {
                return;
            }

            View.SetDownloadProgress ((int) (100 * SelbevioPlayerFrontend.DownloadProgress));
        }
        
        /// <summary>
        /// Allows one update with zero duration and then drops further zero-duration updates. Only
        /// the live-radio branch of UpdatePosition sets it back to true.
        /// </summary>
        bool shouldDisplayPosition = true;
        /// <summary>
        /// Live radio disables scrubbing and leaves the labels to UpdateLiveControls. A drag in
        /// progress or an unfinished seek holds updates. Example: position 1:30 and duration 4:00
        /// give progress 0.375, with 2:30 as the remaining time.
        /// </summary>
        void UpdatePosition ()
        {
            if (Disposed) {
                return;
            }

            if (SelbevioPlayerFrontend.CurrentSource is LiveRadioStream) {
                View.SetScrubbingEnabled (false);
                shouldDisplayPosition = true;
                return;
            }

            if (is_user_seeking) {
                return;
            }
            if (ignore_position_events) {
                // Distance in seconds between the seek target and the reported position, in either
                // direction.
                var waitedUpTo = Math.Abs ((user_seeked_to_position - playback_control_proxy.Position).TotalSeconds);
                if (waitedUpTo <= SEEK_WAIT_TIME_AND_VARIANCE.TotalSeconds) {
                    ignore_position_events = false;
                } else {
                    return;
                }
            }

            double progress = 0.0;
            var position = playback_control_proxy.Position;
            var duration = playback_control_proxy.Duration;
            
            if (duration == TimeSpan.Zero) {
                if (shouldDisplayPosition) {
                    shouldDisplayPosition = false;
                } else {
                    return;
                }
            }

            // A position past the duration stretches the duration. Example: 4:05 on a 4:00 track
            // gives progress 1.0 and zero remaining.
            if (position > duration) {
                duration = position;
            }

            var remaining = duration - position;

            // Zero duration leaves progress at 0 so the division never runs.
            if (duration > TimeSpan.Zero) {
                progress =  (double) position.Ticks / duration.Ticks;
            }
            var durationString = Session.ShowRemainingTrackTime ? remaining.ToPlayerString (true) : duration.ToPlayerString (false);

            View.SetPosition (position.ToPlayerString (false), durationString, progress);
        }

        void UpdateShuffleRepeat ()
        {
            if (Disposed) {
                return;
            }

            View.SetShuffleState (SelbevioPlayerFrontend.Shuffle);
            View.SetRepeatModeState (SelbevioPlayerFrontend.Repeat);
        }

        /// <summary>
        /// Thumbs show when voting is allowed and are enabled outside ads. A track change not yet
        /// shown resets them to the third state.
        /// </summary>
        void UpdateThumbState (bool allowVoting)
        {
            if (Disposed) {
                return;
            }

            View.SetShowThumbs (allowVoting);
            if (allowVoting) {
                View.SetThumbsEnabled (!playback_control_proxy.IsControllingAd);
            }

            // This desync case mostly will happen when the currently_displayed_track is null, i.e. for playlists
            if (allowVoting && currently_displayed_track != SelbevioPlayerFrontend.CurrentTrack) {
                View.SetThumbState (false, false, true);
            }
        }

        void UpdateBufferingState ()
        {
            if (Disposed) {
                return;
            }
            View.SetBufferingState (SelbevioPlayerFrontend.IsBuffering);
        }

        /// <summary>
        /// Only users with advanced settings see stream quality.
        /// </summary>
        void UpdateStreamQuality ()
        {
            if (Disposed || Session.CurrentUser == null || !Session.CurrentUser.HasAdvancedSettings) {
                return;
            }

            View.SetStreamQuality (SelbevioPlayerFrontend.StreamQuality);
        }

        /// <summary>
        /// Hides the control unless the source supports presets and the station has some. Each
        /// preset's enabled state requires Enabled and not DMCA-disabled. Index 0 also sets the
        /// minimum label and the last index the maximum label. Empty label names are sent as null,
        /// others upper-cased.
        /// </summary>
        void UpdatePresets ()
        {
            var source = SelbevioPlayerFrontend.CurrentSource;
            if (!source.SupportsPresetControl () || SelbevioPlayerFrontend.Station == null || !SelbevioPlayerFrontend.Station.HasPresets) {
                View.SetPresetControlVisible (false);
                return;
            }

            var presetCount = SelbevioPlayerFrontend.Station.AvailablePresets.Count;
            View.SetPresetControlVisible (true);
            View.SetPresetCount (presetCount);
            View.SetCurrentPresetIndex (SelbevioPlayerFrontend.PresetIndex);

            var minName = !string.IsNullOrEmpty (SelbevioPlayerFrontend.Station.PresetMinimumName) ? SelbevioPlayerFrontend.Station.PresetMinimumName.ToUpper() : null;
            var maxName = !string.IsNullOrEmpty (SelbevioPlayerFrontend.Station.PresetMaximumName) ? SelbevioPlayerFrontend.Station.PresetMaximumName.ToUpper() : null;
            View.SetPresetLabels (minName, maxName);

            for (int i = 0; i < presetCount; i++) {
                var preset = SelbevioPlayerFrontend.Station.AvailablePresets [i];
                var enabled = preset.Enabled && !preset.DisabledForDMCA;
                View.SetPresetEnabled (i, enabled);
                if (i == 0) {
                    View.SetPresetMinEnabled (enabled);
                } else if (i == presetCount - 1) {
                    View.SetPresetMaxEnabled (enabled);
                }
            }
        }

        /// <summary>
        /// Live radio disables next, previous and both swipes outright. For free radio users, next
        /// needs no ad in control and, on a station, the station's CanSkip. Everyone else can
        /// always skip forward. Previous is set in UpdateSubscriptionInfo.
        /// </summary>
        void UpdateCanSkip ()
        {
            var currentSource = SelbevioPlayerFrontend.CurrentSource;
            if (currentSource == null) { 
                return;
            }

            if (currentSource is LiveRadioStream) {
                View.SetSwipeForwardEnabled(false);
                View.SetNextEnabled(false, false);
                View.SetPreviousEnabled(false, false);
                View.SetSwipeBackEnabled(false);

                return;
            }
            var currentUser = Session.CurrentUser;
            var canSkip = true;

            if (currentUser != null && currentUser.IsFreeRadio) {
                    if (currentSource is Station) {
                        canSkip = ((Station) currentSource).CanSkip && !playback_control_proxy.IsControllingAd;
                    } else {
                        canSkip = !playback_control_proxy.IsControllingAd;
                    }
            }

            View.SetSwipeForwardEnabled(canSkip);
            View.SetNextEnabled(canSkip, true);
        }

        /// <summary>
        /// Live radio gets an empty duration, a "LIVE" label in place of the time and fixed control
        /// visibility. Favorite and more are enabled only when a track is known. Other sources just
        /// hide favorite and more.
        /// </summary>
        void UpdateLiveControls (bool inUnknownState = false)
        {
            var currentSource = SelbevioPlayerFrontend.CurrentSource;
            if (currentSource is LiveRadioStream) {
                View.SetDuration (string.Empty, true);
                var liveLabel = Vernacular.Catalog.GetString ("LIVE");
                View.SetPosition ("-:--", liveLabel, 0.0);
                var track = SelbevioPlayerFrontend.CurrentTrack;
                var trackFavorited = false;
                if (track != null && current_track_favorited) {
                    trackFavorited = true;
                }

                View.SetShowMore (true);
                View.SetShowFavorite (true);
                View.SetShowThumbs (false);
                View.SetShowShuffleButton (false);
                View.SetShowRepeatButton (false);
                View.SetPreviousEnabled (false, false);
                View.SetNextEnabled (false, false);
                var hasTrack = track != null;
                View.SetFavoriteEnabled (hasTrack, trackFavorited);
                View.SetMoreEnabled (hasTrack);
            } else {
                View.SetShowMore (false);
                View.SetShowFavorite (false);
            }
        }

        /// <summary>
        /// Opens the tuning view only after a thumbs-up, when the feature is supported, the user's
        /// setting allows it and a track is playing. Booleans are passed as strings through
        /// Convert.ToString. The download option is offered to any user who is not free radio.
        /// </summary>
        void ShowStationVotingOptions (bool isThumbsUp)
        {
            if (supports_station_tuning_view && Session.CurrentUser != null && Session.CurrentUser.ShowStationVotingOptions && isThumbsUp) {
                var track = SelbevioPlayerFrontend.CurrentTrack;
                if (track == null) {
                    return;
                }

                var isPlusUser = Session.CurrentUser != null && !Session.CurrentUser.IsFreeRadio;
                var extras = new Dictionary<string, string> () {
                    { NavigationManager.EXTRAS_IS_UP_VOTING, Convert.ToString (isThumbsUp) },
                    { NavigationManager.EXTRAS_KEY, CurrentTrack.ObjectKey },
                    { NavigationManager.EXTRAS_ARTIST_KEY, CurrentTrack.ArtistKey },
                    { NavigationManager.EXTRAS_PRIMARY_TEXT, CurrentTrack.Name },
                    { NavigationManager.EXTRAS_SECONDARY_TEXT, CurrentTrack.ArtistDisplayName },
                    { NavigationManager.EXTRAS_IS_FAVORITED, Convert.ToString (CurrentTrack.IsInFavorites) },
                    { NavigationManager.EXTRAS_IS_DOWNLOADED, Convert.ToString (CurrentTrack.IsSetAvailableOffline) },
                    { NavigationManager.EXTRAS_SHOW_DOWNLOAD, Convert.ToString (isPlusUser) }
                };

                NavigationManager.Navigate (typeof(IStationTuningView),
                    extras);
            }

        }

        #endregion
    }
}
