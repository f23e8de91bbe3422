/*
 * Sends analytics to the Segment service and keeps a local user event log. The constructor
 * initializes the Segment client and subscribes to Session.Authenticated, so that the first
 * authentication that yields a user key sends one identify call. Track and screen events pass
 * through SendSegmentEvent and SendSegmentScreenViewedEvent. Each adds device and app properties
 * (SegmentProperties) and a device/app/OS context (SegmentOptions), and logs Segment errors
 * instead of throwing them. Subclasses must call the protected Initialize: it tracks connectivity
 * into IsOnline and relays SegmentIOMessage items from the message bus as track events. LogEvent
 * and TrackPlayed hand events to the UserEventLog instance.
 */
using System;
using System.Collections.Generic;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Ipc.Messages;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.Util;
using Segment;
using Segment.Model;

namespace Syroza.Selbevio.Net.Secret
{
	public abstract class Metrics: IMetrics
	{
        const string TAG="Metrics";

        /// <summary>
        /// Settings keys for one-way flags: Registered and UserFollowed switch the first two from
        /// false to true and never back.
        /// </summary>
        const string HAS_MOBILE_REGISTERED="hasMobileRegistered";
        const string HAS_MOBILE_FOLLOWED="hasMobileFollowed";
        const string HAS_STREAMED_TRACK="hasStreamedTrack";

        /// <summary>
        /// Stays false until Initialize runs, then mirrors Session.IsSelbevioServiceAccessible.
        /// </summary>
        protected bool IsOnline { get; set; }

        public const string MAT_ADVERTISER_ID = "YOUR_MAT_ADVERTISER_ID";

        public const string FreeRadioUpsellPrompt = "free_radio_upsell_prompt";
        public const string FreeRadioUpsellSubscribePressed = "free_radio_upsell_subscribe_pressed";
        public const string FreeRadioUpsellDismissed = "free_radio_upsell_dismissed";

        public const string UpsellType = "upselltype";

        /// <summary>
        /// These strings are the exact names that end up in events, so renaming a value changes
        /// what gets recorded; the constant names can change freely.
        /// </summary>
        public const string SkipTrackStart = "skip_track_start";
        public const string SkipTrackEnd = "skip_track_end";
        public const string TuneCollectionOnly = "tune_collection_only";
        public const string TuneArtistOnly = "tune_artist_only";
        public const string ReplaySong = "replay_song";
        public const string DisabledPreset = "disabled_preset";
        public const string TryOffline = "try_offline";
        public const string TrySync = "try_sync";
        public const string TryGapless = "try_gapless";
        public const string NavBarUpgrade = "nav_bar_upgrade";
        public const string PlayAlbum = "play_album";
        public const string PlaySong = "play_song";
        public const string PlayPlaylist = "play_playlist";
        public const string PlayVariousArtists = "play_various_artists";
        public const string OnDemandPlayAttempt = "On-demand play attempt";
        public const string SourceCardUpgrade = "source_card_upgrade";

        public const string DownloadNavigationAttempt = "attempt to navigate to downloads";
        public const string DownloadNonSponsoredPlaylistAttempt = "attempt to download non-sponsored playlist";

        /// <summary>
        /// Platform-specific subclasses implement these; nothing in this class calls them.
        /// </summary>
        public abstract void SendMobileAppTrackingEvent (string eventName);

        public abstract void SetMobileAppTrackingUserId (string userId);

        public void Subscribed ()
        {
        }

        public void Registered ()
        {
            // Writes only when the flag is still false, so repeated calls cost one read each.
            if (!Services.Settings.Get<bool> (HAS_MOBILE_REGISTERED, false)) {
                Services.Settings.Set<bool> (HAS_MOBILE_REGISTERED, true);
            }
        }

        public void UserFollowed() {
            #pragma warning disable
            bool hasFollowed = Services.Settings.Get<bool> (HAS_MOBILE_FOLLOWED, false);
            if (!hasFollowed)
            {
                Services.Settings.Set<bool> (HAS_MOBILE_FOLLOWED, true);
            }
        }
        #pragma warning restore

        /// <summary>
        /// Returns whatever the event log reports about accepting the event.
        /// </summary>
        public bool LogEvent(JsonObject eventDescription)
        {
            return event_log.EnqueueEvent (eventDescription);
        }

        /// <summary>
        /// The field initializer runs before the constructor body, so the log exists before any
        /// event handler is wired.
        /// </summary>
        Syroza.Selbevio.Reporting.UserEventLog event_log = new Syroza.Selbevio.Reporting.UserEventLog();

        public void TrackPlayed (Syroza.Selbevio.Reporting.TrackPlayEvent playEvent)
        {
            // Unlike LogEvent, the enqueue result is ignored here.
            event_log.EnqueueEvent (playEvent);
        }

        /// <summary>
        /// The user key as a string, or null when there is no current user or its key equals the
        /// one converted from a null string. A null id still reaches Segment, and SegmentOptions
        /// supplies DeviceId as the anonymous id.
        /// </summary>
        protected string SegmentUserID {
            get {

                var user = Session.CurrentUser;
                if (user != null && user.ObjectKey != (Syroza.Data.ObjectKey)(string)null) {
                    return user.ObjectKey.ToString ();
                }

                return null;
            }
        }

        readonly string SEGMENT_IO_CLIENT_ID = "YOUR_SEGMENT_WRITE_KEY";

        /// <summary>
        /// Each new instance calls Analytics.Initialize again with the write key.
        /// </summary>
        public Metrics()
        {
            Analytics.Initialize (SEGMENT_IO_CLIENT_ID);
            // This subscribes before any user is known. The Authenticated handler removes itself
            // after the first identify it sends.
            Session.Authenticated += Authenticated;
        }

        public void IdentifySegmentUser(User user)
        {
            // For subscription access the value is the subscription type's enum name; otherwise it
            // is the access type's name. For example, a Comp user gets subStatus "Comp", with
            // compd true.
            var subStatusString = user.SubscriptionAccessType == SubscriptionAccessType.Subscription ? user.SubscriptionType.ToString() : user.SubscriptionAccessType.ToString();

            try {
                var client = Analytics.Client;
                var userID = this.SegmentUserID;

                // created and birthYear go out as empty strings; the zuul_ traits copy the user's
                // feature flags one for one.
                var metadata = new Traits () {
                    { "created"                         , string.Empty},
                    { "email"                           , user.Email },
                    { "username"                        , user.Username},
                    { "gender"                          , user.Gender.ToString()},
                    { "locale"                          , Session.CurrentLanguage },
                    { "compd"                           , user.SubscriptionAccessType == SubscriptionAccessType.Comp},
                    { "subStatus"                       , subStatusString},
                    { "location"                        , user.Location},
                    { "birthYear"                       , string.Empty },
                    { "zuul_landing_page_is_browse"     , user.LandingPageIsBrowse },
                    { "zuul_new_onboarding_screen"      , user.CanShowNewOnboardingScreen},
                    { "zuul_mobile_catalog_labels"      , user.ShowCatalogLabels },
                    { "zuul_mobile_inapp_notifications" , user.CanViewInappNotifications },
                    { "zuul_mobile_station_voting_options"  , user.ShowStationVotingOptions },
                    { "zuul_browse_rename"              , user.BrowseRename },
                    { "zuul_browse_on"                  , user.BrowseOn }
                };
                // Called with no extra traits, so the context sent here carries device, app and OS
                // only.
                client.Identify(userID, metadata, SegmentOptions());
            }
            catch(Exception e)
            {
                Log.Error (TAG, e, "Unable to send user identify to segment.io");
            }
        }

        /// <summary>
        /// The event name is the enum's string value from StringEnum. Any exception from building
        /// the payload or from the client is logged and swallowed, so callers never see analytics
        /// failures.
        /// </summary>
        public void SendSegmentEvent (SegmentIOEventType eventType, Dictionary<String, object> eventData, Dictionary<string, object> UserPropertyUpdates = null)
        {
            try
            {
                Analytics.Client.Track(SegmentUserID, StringEnum.GetStringValue(eventType), SegmentProperties(eventData), SegmentOptions(UserPropertyUpdates));
            }
            catch (Exception e)
            {
                Log.Error (TAG, e, "Unable to send message to segment.io");

            }
        }

        /// <summary>
        /// Same payload and error handling as SendSegmentEvent, but it records a screen view
        /// instead of a track event.
        /// </summary>
        public void SendSegmentScreenViewedEvent(SegmentIOEventType eventType, Dictionary<String, object> eventData, Dictionary<string, object> UserPropertyUpdates = null)
        {
            try
            {
                Analytics.Client.Screen(SegmentUserID, StringEnum.GetStringValue(eventType), SegmentProperties(eventData), SegmentOptions(UserPropertyUpdates));
            }
            catch (Exception e)
            {
                Log.Error (TAG, e, "Unable to send message to segment.io");

            }
        }

        /// <summary>
        /// The caller's entries are copied first, and the three device/app fields are added after
        /// them with Add, so callers should not use those three keys themselves. A null eventData
        /// yields only the three fields.
        /// </summary>
        Segment.Model.Properties SegmentProperties(Dictionary<string, object> eventData) {
            var something = new Segment.Model.Properties ();
            if (eventData != null) {
                foreach (var item in eventData) {
                    something.Add (item.Key, item.Value);
                }
            }

            something.Add ("deviceType", Session.DeviceType.ToString().ToLower());   
            something.Add ("deviceId", Session.DeviceId);      

            something.Add ("appVersion", Session.AppVersion);

            return something;
        }

        /// <summary>
        /// Builds the Segment context from Session on every call. UserPropertyUpdates, when given,
        /// is attached as traits next to the device, app and OS sections.
        /// </summary>
        Segment.Model.Options SegmentOptions(Dictionary<string, object> UserPropertyUpdates = null)
        {

            var context = new Segment.Model.Context ();

            //Device
            string deviceType = Session.DeviceType.ToString();
            // iPhone and iPad both count as iOS. Any other type is neither iOS nor Android.
            bool isIos = (Session.DeviceType == SelbevioDeviceType.iPhone || Session.DeviceType == SelbevioDeviceType.iPad);
            bool isAndroid = Session.DeviceType == SelbevioDeviceType.Android;

            // Stays empty when SystemExtendedInfo is null.
            string manufacturer = string.Empty;
            if( Session.SystemExtendedInfo is object )
            {
                Session.SystemExtendedInfo.TryGetValue("manufacturer", out manufacturer);
            }

            // device.type becomes "ios" for iPhone/iPad and the lowercased enum name for Android
            // (e.g. "android"). Any other type passes its enum name unchanged.
            context.Add("device", new Segment.Model.Dict {
                                                            {"idfv", Session.IDFV},
                                                            {"adTrackingEnabled",  Session.AdvertisingEnabled},
                                                            {"manufacturer", manufacturer },
                                                            {"model", Session.SystemModel},
                                                            {"id", Session.DeviceId},
                                                            {"advertisingId", Session.AdvertisingId},
                                                            { "type", (isIos? "ios" : isAndroid ? deviceType.ToLower() : deviceType) }
                                                        });
                                                   
            //App
            string appName = isIos? "iOS" : "Android";

            ////indicate brazil
            if (Session.AppIdentifier.Contains (".oi")) {
                // Anything not iOS is named "Android" here. An identifier containing ".oi" gives,
                // for example, "Android Brazil".
                appName += string.Format (" {0}", "Brazil");
            }
            context.Add("app", new Segment.Model.Dict {
                {"name", appName},
                {"namespace", Session.AppIdentifier},
                {"version", Session.AppVersion},
            });

            //OS
            context.Add("OS", new Segment.Model.Dict {
                {"name", ( isIos? "iOS" : deviceType)},
                {"version", Session.SystemVersion},

            });

            //User Property Updates
            if (UserPropertyUpdates != null)
            {   
                // The dictionary is added as-is under traits; without updates the context has no
                // traits entry.
                context.Add ("traits", UserPropertyUpdates);
            }


            // Using DeviceId as the anonymous id lets events be tied to the device even when
            // SegmentUserID is null.
            var options = new Options ()
                .SetContext (context)
                .SetAnonymousId(Session.DeviceId);

            return options;
        }

        /// <summary>
        /// Subclasses must call this once. Without it, IsOnline stays false and bus messages are
        /// never forwarded; a second call would attach each handler twice.
        /// </summary>
        protected void Initialize ()
        {
            IsOnline = Session.IsSelbevioServiceAccessible;
            Session.ConnectionStatusChanged += HandleConnectionStatusChanged;

            Session.MessageBus.MessagesAvailable += OnMessageAvailable;
        }

        protected void HandleConnectionStatusChanged (object sender, ConnectionStatusArgs e)
        {
            // Unchanged statuses are ignored. On a real change, the value is re-read from Session
            // rather than taken from the event args.
            if (e.CurrentStatus == e.PreviousStatus) {
                return;
            }

            IsOnline = Session.IsSelbevioServiceAccessible;
        }

        /// <summary>
        /// Only SegmentIOMessage items are handled; other message types are skipped. SegmentData
        /// must be a JSON object, and its members become the event data.
        /// </summary>
        void OnMessageAvailable (object sender, Syroza.Selbevio.Ipc.MessagesAvailableEventArgs e)
        {
            foreach (var message in e) {
                var segmentMessage = message as SegmentIOMessage;
                if (segmentMessage != null) {
                    var jsonObject = JsonObject.FromString(segmentMessage.SegmentData);

                    Dictionary<string, object> eventData = new Dictionary<string, object>(jsonObject.Count);

                    foreach (var item in jsonObject)
                    {
                        eventData.Add(item.Key, item.Value);
                    }

                    // SegmentType must exactly match a SegmentIOEventType member name, case
                    // included. This parse runs outside SendSegmentEvent's try.
                    SegmentIOEventType evType = (SegmentIOEventType)Enum.Parse(typeof(SegmentIOEventType),segmentMessage.SegmentType);
                    SendSegmentEvent(evType, eventData);
                }
            }
        }

        //Skeleton for user based performance metrics
        public static void ModelRequested() {
        }
        /// <summary>
        /// The key is ignored; the call goes to the static no-op.
        /// </summary>
        public void ModelRequested (Syroza.Data.ObjectKey key) {
            ModelRequested ();
        }

        public static void CacheHitOnModel() {
        }
        /// <summary>
        /// As above, the key is dropped and the empty static method runs.
        /// </summary>
        public void CacheHitOnModel (Syroza.Data.ObjectKey key) {
            CacheHitOnModel();
        }

        void Authenticated (object sender, SessionStatusArgs e)
        {
            // Until a user key is available, the handler stays attached and retries on the next
            // Authenticated event. After one identify it unsubscribes, so later logins are not
            // re-identified by this handler.
            if (!string.IsNullOrEmpty(SegmentUserID)) {

                IdentifySegmentUser (Session.CurrentUser);
                Session.Authenticated -= Authenticated;
            }
        }
	}
}
