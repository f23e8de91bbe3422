/*
 * Routes every navigation request in the app through one static entry point. That entry point
 * checks authentication, subscription and connectivity rules before handing the request to a
 * platform-specific implementation object, and it starts playback for models that open the player
 * instead of a view. The Navigate overloads converge on Navigate(Type, ObjectModel, IDictionary),
 * which records the current top-level view and its string extras in static state when the extras
 * mark it as a top view. PersistCurrentNavigationData saves that state to settings with a
 * timestamp, and GetInitialNavigationViewType and GetInitialNavigationExtras read it back on the
 * next launch while it is under ten hours old. The implementation base class below declares the
 * view operations and exposes a DidNavigate event that subclasses raise through OnDidNavigate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;
using Hyena;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Localization;
using Vernacular;

namespace Syroza.Selbevio.UI
{
    /// <summary>
    /// Every member is static, and the view changes are forwarded to Implementation, the
    /// NavigationManagerImplementationBase instance supplied through the container base type.
    /// </summary>
    public sealed class NavigationManager : ImplementationContainer<NavigationManagerImplementationBase>
    {
        private const string TAG = "NavigationManager";

        #region NavigationExtrasKeys

        /// <summary>
        /// Keys for the string-to-string extras dictionaries passed with each navigation. Boolean
        /// values are written with ToString or Convert.ToString, which give "True" or "False", and
        /// the modal check below compares against bool.TrueString exactly.
        /// </summary>
        public static string EXTRAS_KEY                     = "key";
        public static string EXTRAS_TYPE                    = "type";
        public static string EXTRAS_QUERY                   = "query";
        public static string EXTRAS_TOP_VIEW                = "top";
        public static string EXTRAS_PREVENT_RELOAD          = "prevent_reload";
        public static string EXTRAS_USER_KEY                = "user_key";
        public static string EXTRAS_ARTIST_KEY              = "artist_key";
        public static string EXTRAS_LIST_TYPE               = "list_type";
        public static string EXTRAS_SYNCED_ONLY             = "synced_only";
        public static string EXTRAS_SELECTED_KEY            = "selected_key";
        public static string EXTRAS_TRANSITION_TYPE         = "transition_type";
        /// <summary>
        /// A value for EXTRAS_TRANSITION_TYPE rather than a key.
        /// </summary>
        public static string TRANSITION_TYPE_FADE           = "fade";
        public static string EXTRAS_SELECT_NAVIGATION_ROW   = "should_select";
        public static string EXTRAS_DESELECT_NAVIGATION_ROW = "should_deselect";
        public static string EXTRAS_DISABLE_MORE_BY_ARTIST  = "disable_more_artist";
        public static string EXTRAS_SIGNUP_CONFIRMATION_CODE = "confirmation_code";
        public static string EXTRAS_SHOW_AS_MODAL           = "show_as_modal";
        public static string EXTRAS_SEARCH_TEXT             = "search_text";
        public static string EXTRAS_KEEP_NAV_OPEN           = "keep_nav_open";
        public static string EXTRAS_IS_ORIGIN_COLLECTION_PRESENTER = "is_collection_presenter";
        public static string EXTRAS_IS_STARTING_PLAYBACK = "is_starting_playback";
        public static string EXTRAS_IS_STATION_SEARCH = "is_station_search";
        public static string EXTRAS_NAVIGATE_AFTER_POST = "navigate_after_post";
        public static string EXTRAS_EMAIL                   = "email";
        public static string EXTRAS_PRIMARY_TEXT            = "primary_text";
        public static string EXTRAS_SECONDARY_TEXT          = "secondary_text";
        public static string EXTRAS_IS_UP_VOTING            = "is_up_voting";
        public static string EXTRAS_IS_FAVORITED            = "is_favorited";
        public static string EXTRAS_IS_DOWNLOADED           = "is_downloaded";
        public static string EXTRAS_SHOW_DOWNLOAD           = "show_download";
        public static string EXTRAS_INTRO_ACTION            = "intro_action";
		public static string EXTRAS_FOLLOW_USER             = "follow_user";
        public static string EXTRAS_OBJECT_MODEL_LIST        = "object_model_list";

        #endregion

        /// <summary>
        /// Settings keys under which PersistCurrentNavigationData stores three things: the last top
        /// view's type name, its extras as a JSON object, and the save time in seconds since the
        /// epoch.
        /// </summary>
        public const string LAST_NAVIGATION_ROOT = "LAST_NAVIGATON_ROOT";
        public const string LAST_NAVIGATION_EXTRAS = "LAST_NAVIGATION_EXTRAS";
        public const string LAST_NAVIGATION_TIMESTAMP = "LAST_NAVIGATION_TIMESTAMP";

        // Persisted navigation should only be valid for 10 hours
        public const int PERSISTED_NAVIGATION_EXPIRY_SECONDS = 36000;

        // A list of views that are allowed to be accessed offline without redirecting to the welcome screen.
        // Offline itself is not connected to the current connectivity state, and offline navigation will prompt the user
        // to enter the USER_OFFLINE connection state
        public static readonly List<Type> Offline = new List<Type>()
        {
            typeof(IWelcomeView),
            typeof(IIntroView),
            typeof(ISignUpView),
            typeof(IForgotPasswordView),
            typeof(IEmailSentView),
            typeof(ISignInView),
            typeof(IAlbumsAndTracksListView),
            typeof(IDownloadAlbumAndTracksListView),
            typeof(ISourceListView),
            typeof(IGroupedPlaylistsView),
            typeof(ISettingsView),
            typeof(IPlayerView),
            typeof(IPlaylistView),
            typeof(ISyncManagerView),
            typeof(IHelpView),
            typeof(IPlayerListView),
            typeof(ISearchView),
            typeof(ISearchResultsView),
            typeof(ISearchResultListView),
            typeof(IAudioFxSettingsView),
            typeof(IDownloadsView),
            typeof(IAutomotiveCollectionView),
            typeof(IAutomotiveSearchView),
            typeof(IAutomotiveRoadblockView)
        };

        // These views do not get saved in persisted navigation.
        private static readonly HashSet<Type> navigation_blacklist = new HashSet<Type>()
        {
            typeof(IHelpView), typeof(ISettingsView), typeof(ISelbevioSelectTakeoverView)
        };

        /// <summary>
        /// Type of the last view navigated to with the top flag; Navigate sets it and
        /// PersistCurrentNavigationData reads it. The setter drops writes while no session is
        /// authenticated, so the previous value stays in place rather than being cleared.
        /// </summary>
        private static Type current_navigation_root;
        public static Type CurrentNavigationRoot
        {
            get { return current_navigation_root; }
            set
            {
                if (Session.IsAuthenticated)
                {
                    current_navigation_root = value;
                }
                else
                {
                    Log.Warning(TAG, "Attempted to set CurrentNavigationRoot when not authenticated, ignoring.");
                }
            }
        }

        /// <summary>
        /// Copy of the extras that came with CurrentNavigationRoot, plus the model's key and type;
        /// it has the same authentication guard, and Navigate assigns both together.
        /// </summary>
        private static IDictionary<string, string> current_navigation_extras;
        public static IDictionary<string, string> CurrentNavigationExtras
        {
            get { return current_navigation_extras; }
            set
            {
                if (Session.IsAuthenticated)
                {
                    current_navigation_extras = value;
                }
                else
                {
                    Log.Warning(TAG, "Attempted to set CurrentNavigationExtras when not authenticated, ignoring.");
                }
            }
        }

        /// <summary>
        /// Passes no model and no extras, so no top-view record is made and the destination only
        /// goes through the paywall, unlock and connectivity checks in the main overload.
        /// </summary>
        public static void Navigate(Type destination)
        {
            Navigate(destination, null, null);
        }

        /// <summary>
        /// Opens the player view with a slide-up transition, and startingPlayback is stored as
        /// "True" or "False". Each Play overload and PlaySource ends with this call after loading
        /// the player.
        /// </summary>
        public static void NavigateToNowPlaying(bool startingPlayback = true)
        {
            Navigate(typeof(IPlayerView), new Dictionary<string, string>
            {
                {EXTRAS_TRANSITION_TYPE, "slide_up"},
                {EXTRAS_IS_STARTING_PLAYBACK, startingPlayback.ToString()}
            });
        }

        public static void NavigateAfterManualOffline()
        {
            Implementation.NavigateAfterManualOffline();
        }

        /// <summary>
        /// Marked modal with Convert.ToString(true), which equals bool.TrueString, so the main
        /// overload treats it as modal and never records it as the top view; a null title or
        /// subtitle is stored as a null value.
        /// </summary>
        public static void NavigateToWebView(string url, string title = null, string subtitle = null)
        {
            var extras = new Dictionary<string, string>()
            {
                { "url", url },
                { "title", title },
                { "subtitle", subtitle },
                { EXTRAS_SHOW_AS_MODAL, Convert.ToString(true) }
            };

            NavigationManager.Navigate(typeof(IWebView), null, extras);
        }

        /// <summary>
        /// Chooses a destination from the runtime type of the model. Branches are tested in order
        /// and the first match wins, so the specific types above the Source branch are handled
        /// there even if they are also Sources. For example, an Artist goes to the artist view when
        /// the service is reachable and to the downloaded albums and tracks list otherwise. A null
        /// model is only logged.
        /// </summary>
        public static void Navigate(ObjectModel model, IDictionary<string, string> extras = null)
        {
            var track = model as Track;
            // A track that cannot be streamed gets an error toast and no playback; streamable
            // tracks reach the next branch and start playing at once.
            if (track != null && !track.CanStream)
            {
                Log.Info(TAG, "Can't stream track: {0}", track.Name);
                DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Unavailable for streaming"), true);
            }
            else if (model is Track)
            {
                NavigationManager.PlaySource(model as Source);
            }
            else if (model is Station)
            {
                // No new stations as Autoplay
                if (!(model is AutoPlayStation))
                {
                    // Stations open through the implementation, whose default just plays them;
                    // AutoPlayStation instances fall through and nothing happens.
                    Implementation.NavigateToStation(model as Station, extras);
                }
            }
            else if (model is LiveRadioStream)
            {
                Implementation.NavigateToLiveRadio(model as LiveRadioStream, extras);
            }
            else if (model is Artist)
            {
                var destination = Session.IsSelbevioServiceAccessible ? typeof(IArtistView) : typeof(IDownloadAlbumAndTracksListView);
                NavigationManager.Navigate(destination, model, extras);
            }
            else if (model is User)
            {
                NavigationManager.Navigate(typeof(IUserView), model, extras);
            }
            else if (model is Label)
            {
                NavigationManager.Navigate(typeof(ILabelView), model, extras);
            }
            else if (model is Playlist)
            {
                NavigationManager.Navigate(typeof(IPlaylistView), model, extras);
            }
            else if (model is LimitedDownloads)
            {
                // Goes through the two-argument dictionary overload, so the model itself is not
                // passed on.
                NavigationManager.Navigate(typeof(IDownloadsView), extras);
            }
            else if (model is AlbumFromCollection)
            {
                // Collection albums ignore the caller's extras and open the source list from the
                // model's root key with type "a".
                var extrasAlbum = new Dictionary<string, string>() { { EXTRAS_KEY, model.RootObjectKey }, {EXTRAS_TYPE, "a"}};
                NavigationManager.Navigate(typeof(ISourceListView), extrasAlbum);
            }
            else if (model is Source)
            {
                NavigationManager.Navigate(typeof(ISourceListView), model, extras);
            }
            else if (model is LiveEvent)
            {
                NavigationManager.Navigate(typeof(IWebView), model, extras);
            }
            else if (model is Topic)
            {
                NavigationManager.Navigate(typeof(ITopicView), model, extras);
            }
            else if (model != null)
            {
                Log.Warning(TAG, "Failed to navigate to ObjectModel of type: {0}", model.Type);
            }
            else
            {
                Log.Error(TAG, "Failed to navigate to null ObjectModel");
            }
        }

        /// <summary>
        /// Loads a source into the player and opens Now Playing. Labels and artists are swapped for
        /// their radio key and loaded with the station flag set.
        /// </summary>
        public static void Play(Source source)
        {
            var isStation = source is Station;
            var isLiveRadio = source is Syroza.Selbevio.Data.LiveRadioStream;

            var objectKey = source.ObjectKey;
            if (source is Label || source is Artist)
            {
                //let the player know we are playing radio
                objectKey = source.RadioKey;
                isStation = true;
            }

            // The argument order matches the overload below: key, track index, station flag,
            // synced-only scope, then the live radio flag.
            Player.SelbevioPlayerFrontend.Load(objectKey, -1, isStation, false, isLiveRadio);

            NavigateToNowPlaying();
        }

        /// <summary>
        /// Loads by key with the caller's track index, station flag and synced-only flag; live
        /// radio is always off on this path.
        /// </summary>
        public static void Play(Syroza.Data.ObjectKey key, int trackIndex = -1, bool isStation = false, bool isSyncedOnlyScope = false)
        {
            Player.SelbevioPlayerFrontend.Load(key, trackIndex, isStation, isSyncedOnlyScope, false);

            NavigateToNowPlaying();
        }

        /// <summary>
        /// When shuffled is set and the source has a track list, a random start index replaces
        /// trackIndex; with 12 tracks, Random.Next(0, 12) yields 0 to 11. With an empty list,
        /// Next(0, 0) returns 0, and with no list the caller's index is kept.
        /// </summary>
        public static void PlaySource(Source source, int trackIndex = -1, bool isSyncedOnlyScope = false, bool shuffled = false)
        {

            // This is a little bit questionable since we're kind of using the concept of playback
            // within navigation land.  However, for the shake to play experience we immediately
            // want to start playing tracks on device shake, so jumping right to what will be the
            // first track of the source track list is preferrable instead of going through the UI.
            if (shuffled && source.Tracks != null)
            {
                // Between [0, tracks-1]
                trackIndex = new Random().Next(0, source.Tracks.Count);
            }

            // The shuffle flag is assigned on every call before Load, so a non-shuffled call also
            // turns shuffling off.
            SelbevioPlayerFrontend.Shuffle = shuffled;
            SelbevioPlayerFrontend.Load(source, trackIndex, false);

            NavigateToNowPlaying();
        }

        public static void Navigate(Type destination, ObjectModel model)
        {
            Navigate(destination, model, null);
        }

        public static void Navigate(Type destination, IDictionary<string, string> extras)
        {
            Navigate(destination, null, extras);
        }

        /// <summary>
        /// The generic forms take the destination from the type argument; TView has no constraint.
        /// </summary>
        public static void Navigate<TView>(ObjectModel model = null, IDictionary<string, string> extras = null)
        {
            Navigate(typeof(TView), model, extras);
        }

        public static void Navigate<TView>(IDictionary<string, string> extras)
        {
            Navigate(typeof(TView), null, extras);
        }

        /// <summary>
        /// Either opens a station view for the model or plays its station in place, depending on
        /// canNavigate. Sources that report they should not carry station data skip both and go
        /// through Navigate(ObjectModel), which picks the view from the type. Models that are not
        /// Sources always take the station path.
        /// </summary>
        public static void NavigateToOrPlaySource(ObjectModel model, bool canNavigate)
        {
            var source = model as Source;

            // If we can't or shouldn't go to a station no matter what, we should just navigate to the source.
            // Navigate to a source will just move to the station instead as appropriate.
            if (source != null && !source.ShouldIncludeStationDataOnNavigate())
            {
                Navigate(model);
                return;
            }

            // Opening the station view needs both the key and the type; playing in place below
            // uses only the key.
            var stationKey = model.GetStationKey();
            var stationType = model.GetStationType();

            // Go to a station
            if (canNavigate)
            {
                // ObjectKey.Empty and ObjectType.Empty mark a model without a usable station, and
                // the failure toast names the model.
                if (stationKey != Syroza.Data.ObjectKey.Empty && stationType != ObjectType.Empty)
                {
                    var extrasStation = new Dictionary<string, string>() { { NavigationManager.EXTRAS_KEY, stationKey }, { NavigationManager.EXTRAS_TYPE, stationType } };
                    NavigationManager.Navigate(typeof(IStationView), extrasStation);
                }
                else
                {
                    Log.Error(TAG, "RadioActivated on model without valid station key or type");
                    var text = Catalog.Format(Catalog.GetString("Sorry, but we can't navigate to a station based on {0}.", "Navigate to station failure, {0} is the name of a source"), model.Name);
                    DialogManager.ShowToast(ToastType.Error, text, true);
                }
            }
            // Play the station (in place)
            else
            {
                // Loads the station key as a station at index -1, with no synced-only or live
                // radio scope, then shows the player.
                SelbevioPlayerFrontend.Load(stationKey, -1, true, false, false);
                NavigateToNowPlaying();
            }

        }

        public static void PopView()
        {
            Implementation.PopView();
        }

        /// <summary>
        /// Central overload that every Navigate form reaches. Steps run in a fixed order: record
        /// the top view, the downloads paywall, the taste profile unlock check, then the
        /// connectivity gate. Because the record runs first, a call later stopped by the paywall,
        /// an error toast or the offline gate has still updated CurrentNavigationRoot and
        /// CurrentNavigationExtras.
        /// </summary>
        public static void Navigate(Type destination, ObjectModel model, IDictionary<string, string> extras)
        {
            var show_as_modal = false;
            string top;

            if (extras != null && extras.ContainsKey(EXTRAS_SHOW_AS_MODAL))
            {
                // Only the exact string "True" counts; "true" or "1" leave the view non-modal.
                show_as_modal = extras[EXTRAS_SHOW_AS_MODAL] == bool.TrueString;
            }

            // Modal views are never recorded as the top view. Convert.ToBoolean accepts "True" and
            // "true" alike, returns false for null and throws FormatException for other text such
            // as "yes".
            if (!show_as_modal && extras != null && extras.TryGetValue(EXTRAS_TOP_VIEW, out top)
                    && Convert.ToBoolean(top) && Session.IsAuthenticated)
            {
                CurrentNavigationRoot = destination;
                // The extras are copied, so later changes by the caller do not alter the recorded
                // set, and the key and type written next go into the copy only.
                CurrentNavigationExtras = new Dictionary<string, string>(extras);
                if (model != null)
                {
                    // The model's key and type overwrite any EXTRAS_KEY or EXTRAS_TYPE already in
                    // the copy, so the record names the model that was opened.
                    CurrentNavigationExtras[EXTRAS_KEY] = model.ObjectKey;
                    CurrentNavigationExtras[EXTRAS_TYPE] = model.Type;
                }
            }

            // Free users trying to reach the downloads view are redirected to the upgrade paywall.
            if (destination == typeof(IDownloadsView))
            {
                // With no current user the check is skipped and navigation continues to the gate
                // below.
                var user = Session.CurrentUser;
                if (user != null)
                {
                    // Free users get a notification instead of the view. The title is picked in
                    // priority order: mobile trial, then negative option trial, then a plain
                    // upgrade prompt. The message is the same in every case.
                    if (user.IsFreeRadio || user.IsFreeUserWithNoAccess)
                    {
                        var title = String.Empty;
                        var message = Catalog.GetString("Play even when you're offline.");

                        // Skip the newer bullet-driven paywall UI inherent in IDownloadsView and instead
                        // direct the user straight to a paywall.
                        if (user.CanGetMobileTrial) // We can get mobile trial
                        {
                            title = Catalog.GetString("Try [product_name] Unlimited to download music.");
                        }
                        else if (user.CanGetNegativeOptionTrial) // We can get trial
                        {
                            title = Catalog.GetString("Start a free trial to download music.");
                        }
                        else // Enhanced upsell
                        {
                            title = Catalog.GetString("Upgrade to download music.");
                        }

                        SubscriptionHelper.ShowTrackedNotification(title, message, "attempt to navigate to downloads");
                        // Returning here means the downloads view is never opened for these users.
                        return;
                    }
                }
            }

            if (destination == typeof(IUnlockTasteProfileView))
            {
                // With no user, or with a station unlock count of zero or below, the view is not
                // opened and an error toast appears instead.
                if(Session.CurrentUser == null || Session.CurrentUser.StationUnlockCount <= 0)
                {
                    DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Error navigating to station"), true);
                    return;
                }
            }

            // When the service is reachable, any destination goes through; otherwise only types
            // listed in Offline do. For example, the player view opens offline but the artist view
            // does not.
            if (Session.IsSelbevioServiceAccessible || Offline.Contains(destination))
            {
                Implementation.Navigate(destination, model, extras);
            }
            else if (Session.IsManuallyOfflineAndCanGoOnline)
            {
                // When the user chose offline mode and can go back online, the request waits on a
                // dialog. Only the positive button clears the manual offline flag and then replays
                // the captured destination, model and extras; Cancel drops the request.
                EventHandler<DialogButtonEventArgs> go_online = (o, args) =>
                {
                    Session.IsManuallyOffline = false;
                    Implementation.Navigate(destination, model, extras);
                };

                var buttons = new Dictionary<DialogButtonType, DialogButtonAttributes>
                {
                    { DialogButtonType.Positive, new DialogButtonAttributes {Title = SelbevioCatalog.Ok, Activated = go_online}},
                    { DialogButtonType.Negative, new DialogButtonAttributes {Title = SelbevioCatalog.Cancel}}
                };

                DialogManager.Show(SelbevioCatalog.DialogGoOnline, SelbevioCatalog.DialogGoOnlineText, buttons, true);
            }
            else
            {
                // Any other case drops the request, leaving only an info log with the connection
                // status.
                Log.Info(TAG, "Failed to navigate to destination: {0}, with connection status: [{1}]", destination, Session.CurrentConnectionStatus);
            }
        }

        public static void NavigateToExternalUri(Uri uri)
        {
            Implementation.NavigateToExternalUri(uri);
        }

        /// <summary>
        /// Saves the recorded top view for the next launch. Nothing is written without an
        /// authenticated session and a user, for free radio users, or when the root is the player
        /// view. Blacklisted and modal roots are skipped too, leaving earlier saved values as they
        /// were.
        /// </summary>
        public static void PersistCurrentNavigationData()
        {
            if (!Session.IsAuthenticated || CurrentNavigationRoot == typeof(IPlayerView))
            {
                return;
            }

            if (Session.CurrentUser == null)
            {
                return;
            }

            // Don't persist for free users
            if (Session.CurrentUser != null && Session.CurrentUser.IsFreeRadio)
            {
                return;
            }

            var show_as_modal = false;
            if (CurrentNavigationExtras != null && CurrentNavigationExtras.ContainsKey(EXTRAS_SHOW_AS_MODAL))
            {
                show_as_modal = CurrentNavigationExtras[EXTRAS_SHOW_AS_MODAL] == bool.TrueString;
            }

            // Root and timestamp are written as a pair, so the expiry check dates the root that
            // was saved with it.
            if (CurrentNavigationRoot != null && !navigation_blacklist.Contains(CurrentNavigationRoot) && !show_as_modal)
            {
                // Persist CurrentNavigationRoot
                Services.Settings[LAST_NAVIGATION_ROOT] = CurrentNavigationRoot.ToString();

                // Persist timestamp
                Services.Settings[LAST_NAVIGATION_TIMESTAMP] = DateTime.UtcNow.ToSecondsSinceEpoch();
            }

            // Extras need their own null check; when they are null, only the root and timestamp
            // are saved.
            if (CurrentNavigationExtras != null && CurrentNavigationRoot != null && !navigation_blacklist.Contains(CurrentNavigationRoot) && !show_as_modal)
            {
                // Persist CurrentNavigationExtras
                var jsonObject = new Hyena.Json.JsonObject();

                // Every value is a string, which is what lets GetInitialNavigationExtras cast each
                // JSON value back to string.
                foreach (string key in CurrentNavigationExtras.Keys) {
                    jsonObject[key] = CurrentNavigationExtras[key];
                }

                Services.Settings[LAST_NAVIGATION_EXTRAS] = jsonObject.ToString();
            }
        }

        /// <summary>
        /// Picks the first view at launch, and a forced home wins over everything else. Otherwise a
        /// saved root under ten hours old is reused when the user is authenticated and the service
        /// is reachable; free radio users are sent home instead of to a downloads view. Without a
        /// usable saved root, the fallback depends on the user and connectivity.
        /// </summary>
        public static Type GetInitialNavigationViewType()
        {
            if (Session.ForceUserToHome)
            {
                return typeof(ISpotlightView);
            }

            // Expired data is cleared before the read below, so a stale root is not returned.
            if (!IsPersistedNavigationValid)
            {
                ClearPersistedNavigationData();
            }

            // Check to see if we have some persisted navigation to take to
            String navigationRootString = Services.Settings.Get(LAST_NAVIGATION_ROOT, (string)null);
            if (navigationRootString != null
                && Session.IsAuthenticated
                && Session.IsSelbevioServiceAccessible)
            {
                // The stored text comes from Type.ToString, a namespace-qualified name without the
                // assembly. Type.GetType returns null when it cannot resolve that name, and the
                // method then falls through to the defaults.
                var destination = Type.GetType(navigationRootString);
                if (destination != null)
                {
                    // If you are a free user, don't take them to downloads, take them to Home
                    if (Session.CurrentUser != null
                        && Session.CurrentUser.IsFreeRadio)
                    {
                        if (destination == typeof(IDownloadsView) || destination == typeof(ISelectDownloadsView))
                        {
                            return typeof(ISpotlightView);
                        }
                    }

                    // Returns the last thing destination that wasn't blacklisted
                    return destination;
                }
            }

            // Fallbacks in order: no user opens settings, and a reachable service lets the user
            // object choose the home view. An offline free radio user sees a dialog whose only
            // button exits the app, and lands on settings. Any other offline user opens downloads.
            if (Session.CurrentUser == null)
            {
                // Without a current user, the user has not logged in yet. Take them somewhere where they can log in.
                return typeof(ISettingsView);
            }
            else if (Session.IsSelbevioServiceAccessible)
            {
                // Take them to a different home page based on type of user
                return Session.CurrentUser.GetInitialOnlineNavigationType();
            }
            else if (Session.CurrentUser.IsFreeRadio)
            {
                var title = Catalog.GetString("You don't have an Internet connection.");
                var message = Catalog.GetString("Upgrade to [product_name] Unlimited to listen offline.");

                var offlineButtons = new Dictionary<DialogButtonType, DialogButtonAttributes>();

                offlineButtons[DialogButtonType.Positive] = new DialogButtonAttributes
                {
                    Title = Catalog.GetString("Close [product_name]"),
                    Activated = (o, args) => Session.ExitApplication()
                };

                DialogManager.Show(title, message, offlineButtons, false);

                // Take them to the Settings view
                return typeof(ISettingsView);
            }

            return typeof(IDownloadsView);
        }

        /// <summary>
        /// Returns the extras saved with the root, or null when unauthenticated, offline, expired
        /// or nothing was saved. Expired data is cleared here as well, so either initial getter may
        /// run first.
        /// </summary>
        public static IDictionary<string, string> GetInitialNavigationExtras()
        {
            if (!Session.IsAuthenticated || !Session.IsSelbevioServiceAccessible)
            {
                return null;
            }

            if (!IsPersistedNavigationValid)
            {
                ClearPersistedNavigationData();
                return null;
            }

            var jsonString = Services.Settings.Get(LAST_NAVIGATION_EXTRAS, (string) null);
            if (string.IsNullOrEmpty(jsonString))
            {
                return null;
            }

            // Values are cast back to string, matching how PersistCurrentNavigationData wrote them
            // from a string dictionary.
            var jsonObject = Hyena.Json.JsonObject.FromString(jsonString);
            var extras = new Dictionary<string, string>(jsonObject.Count);

            foreach (string key in jsonObject.Keys)
            {
                extras[key] = (string)jsonObject[key];
            }

            return extras;
        }

        /// <summary>
        /// Clears all three keys by assigning null to each.
        /// </summary>
        public static void ClearPersistedNavigationData()
        {
            Services.Settings[LAST_NAVIGATION_ROOT] = null;
            Services.Settings[LAST_NAVIGATION_EXTRAS] = null;
            Services.Settings[LAST_NAVIGATION_TIMESTAMP] = null;
        }

        /// <summary>
        /// True while the saved timestamp is younger than PERSISTED_NAVIGATION_EXPIRY_SECONDS. A
        /// save at 1,000 seconds checked at 36,999 gives an age of 35,999 and is valid. Checked at
        /// 37,000, the age is exactly 36,000 and the strict comparison fails, so the data expires
        /// at exactly ten hours.
        /// </summary>
        private static bool IsPersistedNavigationValid
        {
            get
            {
                // If the 0L default is returned, the age equals the full epoch seconds, far beyond
                // the limit, so the data counts as expired.
                var timestamp = Services.Settings.Get(LAST_NAVIGATION_TIMESTAMP, 0L);
                var now = DateTime.UtcNow.ToSecondsSinceEpoch();

                // If the difference between the timestamps is greater than the expiry interval, then
                // the navigation is not valid.
                return (now - timestamp) < PERSISTED_NAVIGATION_EXPIRY_SECONDS;
            }
        }

        /// <summary>
        /// Delegates to the implementation, whose base answer is false.
        /// </summary>
        public static bool IsShowingModal
        {
            get { return Implementation.IsShowingModal; }
        }
    }

    /// <summary>
    /// Base for the platform navigators: subclasses must implement the four abstract operations.
    /// Station and live radio navigation default to starting playback, and modal state defaults to
    /// false.
    /// </summary>
    public abstract class NavigationManagerImplementationBase
    {
        protected const string TAG = "NavigationManager";

        /// <summary>
        /// Raised through OnDidNavigate with the destination and extras.
        /// </summary>
        public event EventHandler<DidNavigateEventArgs> DidNavigate;

        public abstract void Navigate(Type destination, ObjectModel item, IDictionary<string, string> extras);
        public abstract void NavigateToExternalUri(Uri uri);
        public abstract void NavigateAfterManualOffline();
        public abstract void PopView();

        protected void OnDidNavigate(Type destination, IDictionary<string, string> extras)
        {
            // Copying the delegate to a local first means a handler removed on another thread
            // between the null check and the call cannot cause a null reference.
            var handler = DidNavigate;
            if (handler != null)
            {
                handler(this, new DidNavigateEventArgs(destination, extras));
            }
        }

        /// <summary>
        /// The default ignores extras and plays the station through PlaySource, which also opens
        /// Now Playing.
        /// </summary>
        public virtual void NavigateToStation(Station station, IDictionary<string, string> extras)
        {
            NavigationManager.PlaySource(station);
        }

        /// <summary>
        /// Same default for live radio streams.
        /// </summary>
        public virtual void NavigateToLiveRadio(Syroza.Selbevio.Data.LiveRadioStream stream, IDictionary<string, string> extras)
        {
            NavigationManager.PlaySource(stream);
        }

        public virtual bool IsShowingModal
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Event data for DidNavigate. The properties can only be set by the constructor, and the
    /// extras reference is stored as passed, so later changes to that dictionary show through.
    /// </summary>
    public class DidNavigateEventArgs : EventArgs
    {
        public DidNavigateEventArgs(Type destination, IDictionary<string, string> extras)
        {
            Destination = destination;
            Extras = extras;
        }

        public Type Destination { get; private set; }
        public IDictionary<string, string> Extras { get; private set; }
    }
}
