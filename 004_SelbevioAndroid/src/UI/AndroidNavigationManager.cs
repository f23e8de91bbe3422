/*
 * Routes abstract view-interface destinations to Android screens: a view type is looked up in a
 * class map and the match's name decides whether a new activity is started or a fragment is put
 * into the foreground activity. Navigate is the main entry point. It handles search specially,
 * falls back to the initial view for unknown destinations, and chooses between relaunching into
 * the general or unauthorized-user host activity and swapping fragments in place. Which map
 * applies is re-read from the current foreground activity on every access, so automotive and
 * regular screens resolve the same view type differently. Fragment navigation manages the support
 * back stack, modal presentation, player visibility and transition animations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using Hyena;
using Hyena.Collections;
using Hyena.Json;
using Java.Interop;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using static Syroza.Selbevio.UI.NavigationManager;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.Fragments;
using Selbevio.Android.Util;
using Activity = Android.App.Activity;
using ActionBarActivity = Android.Support.V7.App.ActionBarActivity;
using Debug = System.Diagnostics.Debug;
using DialogFragment = Android.Support.V4.App.DialogFragment;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentActivity = Android.Support.V4.App.FragmentActivity;
using IWindowManager = Android.Views.IWindowManager;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// Android implementation of the shared navigation base; it keeps the Context given at
    /// construction for building intents, and reads Application.Instance.ForegroundActivity for all
    /// per-screen decisions.
    /// </summary>
    class AndroidNavigationManager : NavigationManagerImplementationBase
    {
        /// <summary>
        /// Static, so resolved type names are shared across every manager instance; sized at 7
        /// entries.
        /// </summary>
        static LruCache<string, Type> typeCache = new LruCache<string, Type>(7);
        private readonly Context context;

        /// <summary>
        /// Intent extra key under which the launched host activity receives the assembly-qualified
        /// name of the destination view type.
        /// </summary>
        public const string ADD_FRAGMENT_KEY = "shouldReplaceFragmentContainerWithThisType";

        /// <summary>
        /// Destinations in this list count as unauthenticated in Navigate and are sent to
        /// GeneralUnauthorizedUserFragmentActivity, while every other fragment destination is
        /// treated as authenticated.
        /// </summary>
        private readonly List<Type> UNAUTHORIZED_CLASS_MAP = new List<Type>
        {
            typeof(IIntroView),
            typeof(ISignUpView),
            typeof(ISignInView),
            typeof(IEmailSentView),
            typeof(ISignUpRegistrationView),            
            typeof(IInvalidRegionEmailSubmittedView),            
            typeof(IInvalidRegionView)
        };

        /// <summary>
        /// The list of fragment types that will be presented as a modal window on the device's navigation stack.
        /// </summary>
        private readonly List<Type> MODAL_CLASSES = new List<Type>
        {
            typeof (IFreeRadioTakeoverView),
            typeof (IStartTrialView),
            typeof (ITrialEndedView),
            typeof (ITrialEndedMultipleProductsView),
            typeof (IUpgradeMultipleProductsView),
            typeof (INegativeOptionUpsellView),
            typeof (IUnlimitedUpsellView),
            typeof (ISelbevioSelectStationTakeoverView),
            typeof (ISelbevioSelectTakeoverView),
        };

        /// <summary>
        /// Regular-mode map from view interface to concrete screen; the value's name suffix
        /// ("Activity" or "Fragment") selects the navigation path. Device-dependent entries are
        /// evaluated once when the manager is constructed, and the IDownloadsView entry is
        /// rewritten at run time by Navigate.
        /// </summary>
        private readonly Dictionary<Type, Type> CLASS_MAP = new Dictionary<Type, Type>
        {
            {typeof(IOAuthAuthorizationView), typeof (OAuthAuthorizationActivity)},
            {typeof(IActivityStreamView), typeof(ActivityStreamFragment)},
            {typeof(IAddToPlaylistView), typeof(AddToPlaylistFragment)},
            {typeof(IAlbumPlaylistsView), typeof(AlbumPlaylistsFragment)},
            {typeof(IArtistMoreSourcesView), typeof(ArtistMoreSourcesFragment)},           
            {typeof(IArtistMoreLiveEventsView), typeof(ArtistMoreLiveEventsFragment)},
            {typeof(IArtistView), typeof(ArtistFragment)},
            {typeof(IAudioFxSettingsView), typeof(AudioFxSettingsFragment)},
            {typeof(ICommentsView), typeof(CommentsFragment)},
            {typeof(ICommentLikeListView), typeof(CommentLikeListFragment)},
            {typeof(ICommentWriterView), typeof (CommentWriterFragment)},
            {typeof(ICommentThreadView), typeof (CommentThreadFragment)},
            {typeof(IEmailSentView), typeof(SignUpEmailSentFragment)},
            {typeof(IFreeRadioTakeoverView), typeof(FreeRadioTakeoverFragment)},
            {typeof(IFavoritesView), typeof(FavoritesFragment)},
            {typeof(IDownloadsView), typeof(DownloadsFragment)},
            {typeof(IHeavyRotationView), typeof(HeavyRotationFragment)},
            {typeof(IHistoryView), typeof(HistoryFragment)},
            {typeof(IHelpView), typeof(HelpFragment)},
            {typeof(IIntroView), typeof(IntroFragment)},
            {typeof(IInvalidRegionView), typeof(InvalidRegionFragment)},
            {typeof(IInvalidRegionEmailSubmittedView), typeof(InvalidRegionEmailSubmittedFragment)},
            {typeof(ILabelMoreSourcesView), typeof(LabelMoreSourcesFragment)},
            {typeof(ILabelView), typeof(LabelFragment)},
            {typeof(ILiveRadioView), typeof(LiveRadioDetailFragment)},
            {typeof(INewReleasesView), typeof(NewReleasesFragment)},
            {typeof(IPlayerView), typeof(PlayerFragment)},
            { typeof(IPlaylistView), DeviceHelper.IsGingerbreadOrLower ? typeof(SourceFragment) : typeof(PlaylistFragment) },
            {typeof(IPlaylistsView), typeof(PlaylistsFragment)},
            {typeof(IPlayerListView), typeof(PlayerListFragment)},
            {typeof(IPopularView), typeof(PopularFragment)},
            {typeof(IRecentListenersView), typeof(RecentListenersFragment)},
            { typeof(IRecommendedView), DeviceHelper.IsTablet ? typeof(RecommendationTabletFragment) : typeof(RecommendationFragment) },
            {typeof(ISearchResultsView), typeof(SearchResultsFragment)},
            {typeof(ISearchResultListView), typeof(SearchResultListFragment)},
            {typeof(ISettingsView), typeof(SettingsFragment)},
            {typeof(ISharingView), typeof(SharingFragment)},
            {typeof(ISignInView), typeof(IntroFragment)},
            {typeof(ISignUpView), typeof(IntroFragment)},
            {typeof(ISignUpRegistrationView), typeof(SignUpRegistrationFragment)},
            {typeof(ISourceListView), typeof(SourceFragment)},
            { typeof(ISpotlightView), DeviceHelper.IsTablet ? typeof(PopularFragment) : typeof(SpotlightFragment) },
            {typeof(IStartTrialView), typeof(StartTrialFragment)},         
            {typeof(IStationSearchResultsView), typeof(SearchResultsFragment)},
            {typeof(IStationView), typeof(StationDetailFragment)},
            {typeof(IStationTuningView), typeof(StationTuningFragment)},
            {typeof(IStationsView), typeof(StationsFragment)},
            {typeof(ISuggestedUsersView), typeof(SuggestedUsersFragment)},
            {typeof(ISyncManagerView), typeof(SyncManagerFragment)},
            {typeof(ITopChartsView), typeof(TopChartsFragment)},
            {typeof(ITopicsView), typeof(TopicsFragment)},
            {typeof(ITopicView), typeof(TopicFragment)},
            {typeof(ITutorialView), typeof(TutorialFragment)},
            {typeof(IUnlockTasteProfileView), typeof(UnlockTasteProfileFragment)},
            {typeof(IUserView), typeof(UserFragment)},
            {typeof(IUsersView), typeof(UsersFragment)},
            {typeof(INegativeOptionUpsellView), typeof(NegativeOptionUpsellFragment)},
            {typeof(ITrialEndedView), typeof(TrialEndedFragment)},
            {typeof(ITrialEndedMultipleProductsView), typeof(TrialEndedMultipleProductsFragment)},
            {typeof(IUpgradeMultipleProductsView), typeof(UpgradeMultipleProductsFragment)},
            {typeof(IUnlimitedUpsellView), typeof(UnlimitedUpsellFragment)},
            {typeof(IFavoriteAlbumAndTracksListView), typeof(FavoritesAlbumAndTracksListFragment)},
            {typeof(IDownloadAlbumAndTracksListView), typeof(DownloadsAlbumAndTracksListFragment)},
            {typeof(ISelbevioSelectStationTakeoverView), typeof(SelbevioSelectStationTakeoverFragment)},
            {typeof(ISelbevioSelectTakeoverView), typeof(SelbevioSelectTakeoverFragment)},
            {typeof(IWebView), typeof(WebViewFragment)}
        };

        /// <summary>
        /// Used instead of CLASS_MAP while an AutomotiveActivity is in the foreground; every value
        /// here is a fragment, several playback views collapse onto AutomotivePlayerFragment, and
        /// view types absent from it resolve to the initial navigation view.
        /// </summary>
        private readonly Dictionary<Type, Type> AUTOMOTIVE_CLASS_MAP = new Dictionary<Type, Type>
        {
            { typeof(ITopicsView), typeof(AutomotiveTopicsFragment) },
            { typeof(ITopicView), typeof(AutomotiveTopicFragment) },
            { typeof(IPlayerView), typeof(AutomotivePlayerFragment) },
            { typeof(IStationView), typeof(AutomotivePlayerFragment) },
            { typeof(ISourceListView), typeof(AutomotivePlayerFragment) },
            { typeof(IPlaylistView), typeof(AutomotivePlayerFragment) },
            { typeof(ILiveRadioView), typeof(AutomotivePlayerFragment) },
            { typeof(ISpotlightView), typeof(AutomotiveHomeFragment) },
            { typeof(IAutomotiveHomeView), typeof(AutomotiveHomeFragment) },
            { typeof(ITopAlbumsView), typeof(PersonalTopAlbumsFragment) },
            { typeof(IAutomotiveSearchView), typeof(AutomotiveSearchFragment) },
            { typeof(ISearchResultsView), typeof(AutomotiveSearchResultFragment) },
            { typeof(IAutomotiveCollectionView), typeof(AutomotiveCollectionFragment) },
            { typeof(IFavoritesView), typeof(AutomotiveFavoritesFragment) },
            { typeof(IDownloadsView), typeof(AutomotiveDownloadsFragment) },
            { typeof(IPlaylistsView), typeof(AutomotivePlaylistsFragment) },
            { typeof(IIntroView), typeof(AutomotiveUnauthedUserRoadblockFragment) },
            { typeof(IAutomotiveRoadblockView), typeof(AutomotiveRoadblockFragment) }
        };

        /// <summary>
        /// Recomputed on each access, so a foreground-activity change between two reads inside one
        /// Navigate call can switch maps.
        /// </summary>
        private Dictionary<Type, Type> ActiveClassMap
        {
            get
            {
                return Application.Instance.ForegroundActivity is AutomotiveActivity ? AUTOMOTIVE_CLASS_MAP : CLASS_MAP;
            }
        }

        /// <summary>
        /// Context is used for every StartActivity and system-service lookup; because it may not be
        /// an activity, launched intents carry NewTask.
        /// </summary>
        public AndroidNavigationManager(Context context)
        {
            this.context = context;
        }

        /// <summary>
        /// Resolves a type name through the cache, and an unknown name falls back to the initial
        /// navigation view type instead of returning null.
        /// </summary>
        public static Type GetTypeFromString(string typeString)
        {
            if (typeCache.ContainsKey(typeString))
            {
                return typeCache[typeString];
            }

            // Non-throwing and case-insensitive lookup; a name that does not resolve yields null
            // rather than an exception.
            var type = Type.GetType(typeString, false, true);
            if (type != null)
            {
                // Only successful resolutions are cached, so a bad name is looked up and logged
                // again on each call.
                typeCache.Add(typeString, type);
            }
            else
            {
                Log.Warning("NavigationManager", "Did not find type in assembly for {0}", typeString);
                type = GetInitialNavigationViewType();
            }
            
            return type;
        }

        /// <summary>
        /// Pops one entry off the support fragment back stack of the foreground activity; does
        /// nothing when the foreground is not a BaseFragmentActivity.
        /// </summary>
        public override void PopView()
        {
            BaseFragmentActivity activity = Application.Instance.ForegroundActivity as BaseFragmentActivity;
            if (activity == null)
            {
                return;
            }

            FragmentManager fragmentManager = activity.SupportFragmentManager;
            fragmentManager.PopBackStack();
        }

        /// <summary>
        /// Main dispatch. Search destinations open the in-activity search; unknown destinations are
        /// replaced by the initial view; the item's key and type are merged into extras; then the
        /// mapped type's suffix picks activity or fragment navigation, with fragment targets
        /// possibly relaunching a host activity first.
        /// </summary>
        public override void Navigate(Type destination, ObjectModel item, IDictionary<string, string> extras)
        {
            try
            {
                // Search views never reach the class map; they only focus search in the current
                // activity, and the early return also skips DialogManager.Purge at the end.
                if (destination == typeof(ISearchView) || destination == typeof(IModalSearchResultsView))
                {
                    BaseFragmentActivity activity = Application.Instance.ForegroundActivity as BaseFragmentActivity;
                    if (activity != null)
                    {
                        activity.ShowSearchAndGiveFocus();
                    }
                    return;
                }

                // Persisted navigation data is cleared and extras dropped so the fallback view
                // does not receive arguments meant for another destination; a non-null item is
                // still re-added below.
                if (!ActiveClassMap.ContainsKey(destination))
                {
                    Log.Warning("NavigationManager", "Navigation destination [{0}] not found, ignoring and using default destination.", destination);
                    ClearPersistedNavigationData();
                    destination = GetInitialNavigationViewType();
                    extras = null;
                }
                else if (destination == typeof (IDownloadsView) && ActiveClassMap[destination] != typeof(AutomotiveDownloadsFragment))
                {
                    // Swaps the shared regular map's downloads entry according to the current
                    // user's Plus subscription, and the change persists for later lookups; the
                    // automotive entry is left untouched.
                    ActiveClassMap[destination] = Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber ? typeof(SelectDownloadsFragment) : typeof(DownloadsFragment);
                }

                if (item != null)
                {
                    // Extras are created only when an item must be added; item key and type
                    // overwrite any caller-supplied values under the same keys.
                    if (extras == null) { extras = new Dictionary<string, string>(); }
                    extras[EXTRAS_KEY] = item.ObjectKey;
                    extras[EXTRAS_TYPE] = item.Type;
                }

                // Routing is by name suffix; for example IOAuthAuthorizationView maps to
                // OAuthAuthorizationActivity and goes to NavigateActivity, while IArtistView maps
                // to ArtistFragment and takes the fragment branch.
                if (ActiveClassMap[destination].Name.EndsWith("Activity"))
                {              
                    NavigateActivity(destination, item, extras);                    
                }
                else if (ActiveClassMap[destination].Name.EndsWith("Fragment"))
                {
                    bool authedDestination = !UNAUTHORIZED_CLASS_MAP.Contains(destination);
                    bool generalActivity = Application.Instance.ForegroundActivity is GeneralFragmentActivity;
                    bool isInAutomotiveActivity = Application.Instance.ForegroundActivity is AutomotiveActivity;
                    bool activityIsUnauthorizedUser = Application.Instance.ForegroundActivity is GeneralUnauthorizedUserFragmentActivity;
                    // Since && binds tighter than ||, this reads authed && ((not general and not
                    // automotive) || unauthorized host); for example an authed ArtistFragment
                    // requested from GeneralUnauthorizedUserFragmentActivity relaunches
                    // GeneralFragmentActivity and finishes the unauthorized host.
                    if (authedDestination && (!generalActivity && ! isInAutomotiveActivity || activityIsUnauthorizedUser)) 
                    {
                        LaunchGeneralFragmentActivity(context, extras, destination, activityIsUnauthorizedUser);                        
                    }
                    else if(!authedDestination && !activityIsUnauthorizedUser && !isInAutomotiveActivity)
                    {
                        // An unauthenticated destination requested from a regular, non-automotive
                        // host moves to the unauthorized-user host activity.
                        LaunchUnauthedFragmentActivity(context, extras, destination);                        
                    }
                    //Change search results back to general fragment activity to support search view.
                    else if ((Application.Instance.ForegroundActivity is SearchResultsActivity) && (extras != null && extras.ContainsKey(EXTRAS_TOP_VIEW) && extras[EXTRAS_TOP_VIEW] == true.ToString()))
                        LaunchGeneralFragmentActivity(context, extras, destination, true);
                    
                    else
                    {
                        // Remaining cases, such as an authed destination inside
                        // GeneralFragmentActivity, swap the fragment within the current activity.
                        NavigateFragment(destination, item, extras);
                    }
                }
                else
                {
                    Log.Warning("NavigationManager", "Unknown destination type: {0} ({1})", destination, item);
                }
            }
            catch (Exception e)
            {
                // Any failure during routing is logged and persisted navigation data is cleared,
                // so stored state does not keep reproducing the failing destination.
                Log.Warning("NavigationManager", e, "Failed to navigate to destination: {0} ({1})", destination, item);
                ClearPersistedNavigationData();              
            }

            // Runs after normal completion or a caught exception.
            DialogManager.Purge();            
        }

        /// <summary>
        /// Starts the unauthorized-user host with NewTask and ClearTop, passing the destination's
        /// assembly-qualified name under ADD_FRAGMENT_KEY plus all extras as string extras.
        /// </summary>
        private void LaunchUnauthedFragmentActivity(Context context, IDictionary<string, string> extras, Type destination)
        {
            var intent =
                new Intent().SetClass(context,
                    typeof (GeneralUnauthorizedUserFragmentActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            // An assembly-qualified name is a form that Type.GetType, as used by
            // GetTypeFromString, can resolve.
            intent.PutExtra(ADD_FRAGMENT_KEY, destination.AssemblyQualifiedName);

            if (extras != null)
            {
                foreach (var pair in extras)
                {
                    intent.PutExtra(pair.Key, pair.Value);
                }
            }

            context.StartActivity(intent);
        }

        /// <summary>
        /// Same intent layout as the unauthorized launch but targeting GeneralFragmentActivity;
        /// finishForeground requires a non-null foreground activity, which both callers in Navigate
        /// guarantee through their type checks.
        /// </summary>
        private void LaunchGeneralFragmentActivity(Context context, IDictionary<string, string> extras, Type destination, bool finishForeground = false)
        {
            var intent =
              new Intent().SetClass(context,
                  typeof(GeneralFragmentActivity));
            intent.SetFlags(ActivityFlags.NewTask | ActivityFlags.ClearTop);
            intent.PutExtra(ADD_FRAGMENT_KEY, destination.AssemblyQualifiedName);

            if (extras != null)
            {
                foreach (var pair in extras)
                {
                    intent.PutExtra(pair.Key, pair.Value);
                }
            }

            if (finishForeground)
            {
                // The current foreground activity is finished before the new one is started, so it
                // does not remain behind the launched host.
                Application.Instance.ForegroundActivity.Finish();
            }

            context.StartActivity(intent);
        }

        /// <summary>
        /// Shows the destination as a fragment in the foreground ActionBarActivity. The steps are:
        /// decide on modal presentation, handle the player specially, build arguments from extras
        /// and item, then present modally or commit a replace transaction on the primary content
        /// view, with optional back-stack reset and navigation-row selection.
        /// </summary>
        private void NavigateFragment(Type destination, ObjectModel item, IDictionary<string, string> extras)
        {
            ActionBarActivity activity = Application.Instance.ForegroundActivity as ActionBarActivity;
            if (activity == null)
            {
                return;
            }

            BaseFragmentActivity baseFragmentActivity = activity as BaseFragmentActivity;

            // An empty dictionary lets the rest of the method test keys without null checks;
            // NavigateToStation and NavigateToLiveRadio may pass null.
            if (extras == null) { extras = new Dictionary<string, string>(); }

            // Modal presentation is requested by an EXTRAS_SHOW_AS_MODAL value of "True" or forced
            // for every destination in MODAL_CLASSES.
            bool showAsModal = false;
            if (extras.ContainsKey(EXTRAS_SHOW_AS_MODAL))
            {
                showAsModal = extras[EXTRAS_SHOW_AS_MODAL] == true.ToString();;
            }

            if (MODAL_CLASSES.Contains(destination))
            {
                showAsModal = true;
            }

            if (destination == typeof(IPlayerView))
            {
                string dontPresentPlayer;

                // On tablets a navigation to the player that only accompanies starting playback is
                // dropped, leaving the current screen as is.
                if (DeviceHelper.IsTablet && extras.TryGetValue(EXTRAS_IS_STARTING_PLAYBACK, out dontPresentPlayer) && dontPresentPlayer == true.ToString())
                {
                    return;
                }
                else
                {
                    // In a BaseFragmentActivity the player is revealed by the activity, not pushed
                    // as a fragment; in other activities execution falls through and a
                    // PlayerFragment replaces the content.
                    if (baseFragmentActivity != null)
                    {
                        ThreadAssist.ProxyToMain(() => baseFragmentActivity.ChangePlayerVisibility(show: true, animate: true));
                        return;
                    }
                }
            }
            else if(!showAsModal && baseFragmentActivity != null)
            {
                // Non-modal navigation hides the player immediately without animation; modal
                // screens leave it as it is.
                ThreadAssist.ProxyToMain(() => baseFragmentActivity.ChangePlayerVisibility(show: false, animate: false));
            }

            // Every extra becomes a string argument of the fragment; item type and key are written
            // after the extras and take precedence.
            Bundle arguments = new Bundle();

            foreach (var pair in extras)
            {
                arguments.PutString(pair.Key, pair.Value);
            }

            if (item != null)
            {
                arguments.PutString(EXTRAS_TYPE, item.Type.ToString());
                arguments.PutString(EXTRAS_KEY, item.ObjectKey.ToString());
            }

            // The fragment class comes from the active map at this moment, so a player destination
            // in automotive mode creates AutomotivePlayerFragment.
            BaseFragment fragment = Activator.CreateInstance(ActiveClassMap[destination]) as BaseFragment;
            fragment.Arguments = arguments;

            // Modal screens bypass the back-stack transaction entirely; here
            // EXTRAS_TRANSITION_TYPE must be numeric text for Convert.ToInt32, unlike the named
            // transitions used below, and non-numeric text throws FormatException.
            if (showAsModal && baseFragmentActivity != null)
            {
                if (extras.ContainsKey(EXTRAS_TRANSITION_TYPE))
                {
                    string transitionType = extras[EXTRAS_TRANSITION_TYPE];
                    baseFragmentActivity.PresentFragmentModally(fragment, true, true, Convert.ToInt32(transitionType));
                }
                else
                    baseFragmentActivity.PresentFragmentModally(fragment, true, true);
                return;
            }

            FragmentManager fragmentManager = activity.SupportFragmentManager;
            var transaction = fragmentManager.BeginTransaction();
            // A top-view navigation resets the whole back stack, so Back afterwards leaves the
            // screen instead of returning to earlier fragments.
            bool shouldReset = extras.ContainsKey(EXTRAS_TOP_VIEW) && extras[EXTRAS_TOP_VIEW] == true.ToString();

            if (shouldReset && baseFragmentActivity != null)
            {
                // Dismiss all modal fragments if we are going back to a top view.
                baseFragmentActivity.ClearAllModalFragments(transaction);
            }

            // Named transitions set explicit enter/exit/pop animations; an unrecognised name sets
            // no animation at all, and without a transition type a reset fades and a push uses the
            // standard open transition.
            if (extras.ContainsKey(EXTRAS_TRANSITION_TYPE))
            {
                if (extras[EXTRAS_TRANSITION_TYPE] == "slide_up") 
                {   
                    transaction.SetCustomAnimations(Resource.Animation.Up_from_middle, 0, 0, Resource.Animation.Down_from_active);
                }
                else if (extras[EXTRAS_TRANSITION_TYPE] == "in_from_right")
                {
                    transaction.SetCustomAnimations(Resource.Animation.enter_from_right, Resource.Animation.exit_to_left, Resource.Animation.enter_from_left, Resource.Animation.exit_to_right);
                }
                else if (extras[EXTRAS_TRANSITION_TYPE] == "none")
                {   
                    // All-zero resources disable animation for this transaction and its later pop.
                    transaction.SetCustomAnimations(0, 0, 0, 0);
                }
            }
            else if (shouldReset)
            {
                transaction.SetTransition(FragmentTransaction.TransitFragmentFade);    
            }
            else
            {
                transaction.SetTransition(FragmentTransaction.TransitFragmentOpen);
            }

            if (shouldReset)
            {
                // A null name with the inclusive flag pops every entry, clearing the stack before
                // the new root fragment is shown.
                fragmentManager.PopBackStack(null, FragmentManager.PopBackStackInclusive);
            }

            else
                transaction.AddToBackStack(destination.AssemblyQualifiedName);


            // The fragment is tagged with the view type's short name, e.g. "IArtistView".
            transaction.Replace(Resource.Id.primary_content_view, fragment, destination.Name);
            transaction.Commit();

            // Base-class hook, called after the transaction is committed with the final extras.
            OnDidNavigate(destination, extras);

            // The extra's value is the row identifier; the drawer selection is delayed 0.25
            // seconds and run on the main thread, and nothing happens if the drawer fragment is
            // absent.
            if (extras.ContainsKey(EXTRAS_SELECT_NAVIGATION_ROW))
            {
                var navFragment = fragmentManager.FindFragmentById(Resource.Id.navigation_drawer_container) as NavigationFragment;

                if (navFragment != null)
                {
                    Hyena.Future.ScheduleOnce(TimeSpan.FromSeconds(0.25), () => 
                    {
                        navFragment.SelectRow(extras[EXTRAS_SELECT_NAVIGATION_ROW]);
                    }, ThreadAssist.ProxyToMain);
                }
            }
        }

        /// <summary>
        /// Starts the mapped activity with NewTask, since the stored context may not be an
        /// activity; the item and extras are copied as string extras, a top view adds ClearTop, and
        /// the transition name picks the animation.
        /// </summary>
        private void NavigateActivity(Type destination, ObjectModel item, IDictionary<string,string> extras)
        {
            Intent intent = new Intent().SetClass(context, ActiveClassMap[destination]).AddFlags(ActivityFlags.NewTask);

            TransitionType transitionType = TransitionType.None;
            
            if (item != null)
            {
                intent.PutExtra(EXTRAS_TYPE, item.Type.ToString());
                intent.PutExtra(EXTRAS_KEY, item.ObjectKey.ToString());
            }

            if (extras != null)
            {
                foreach (var pair in extras)
                {
                    intent.PutExtra(pair.Key, pair.Value);
                }

                if (extras.ContainsKey(EXTRAS_TOP_VIEW) && extras[EXTRAS_TOP_VIEW] == true.ToString())
                {  
                    // ClearTop brings an existing instance of the target to the front and removes
                    // the activities above it.
                    intent.AddFlags(ActivityFlags.ClearTop);
                }

                // "slide_up" animates via StartNextActivity; "in_from_right" first animates the
                // current screen off and starts the activity from the animation-end handler; any
                // other value starts with no transition.
                if (extras.ContainsKey(EXTRAS_TRANSITION_TYPE))
                {
                    if (extras[EXTRAS_TRANSITION_TYPE] == "slide_up")
                    {
                        transitionType = TransitionType.SlideUp;
                    }
                    else if (extras[EXTRAS_TRANSITION_TYPE] == "in_from_right")
                    {
                        var current_activity = Application.Instance.ForegroundActivity as BaseFragmentActivity;
                        AnimateOffScreen(current_activity, intent, TransitionType.InFromRight);
                        return;
                    }
                }
            }

            StartNextActivity(intent, transitionType);
        }

        /// <summary>
        /// Goes directly to fragment navigation, skipping Navigate's map check, host-activity
        /// routing and dialog purge; both maps contain IStationView, and the station supplies the
        /// item key and type.
        /// </summary>
        public override void NavigateToStation (Station station, IDictionary<string, string> extras)
        {
            NavigateFragment(typeof(IStationView), station, extras);
        }

        /// <summary>
        /// Same direct path as NavigateToStation, for a live radio stream; both maps contain
        /// ILiveRadioView.
        /// </summary>
        public override void NavigateToLiveRadio (LiveRadioStream stream, IDictionary<string, string> extras)
        {
            NavigateFragment (typeof(ILiveRadioView), stream, extras);
        }

        /// <summary>
        /// Hands the URI to whatever app handles ACTION_VIEW; NewTask is needed because the stored
        /// context may not be an activity.
        /// </summary>
        public override void NavigateToExternalUri (Uri uri)
        {
            Intent intent = new Intent (Intent.ActionView, global::Android.Net.Uri.Parse (uri.ToString ()));
            intent.AddFlags (ActivityFlags.NewTask);
            context.StartActivity (intent);
        }

        /// <summary>
        /// After switching to offline mode, moves the user to downloads when the visible fragment
        /// cannot work offline; it does nothing when the foreground is not a BaseFragmentActivity.
        /// </summary>
        public override void NavigateAfterManualOffline()
        {
            BaseFragmentActivity activity = Application.Instance.ForegroundActivity as BaseFragmentActivity;
            if (activity == null)
                return;

            FragmentManager fragmentManager = activity.SupportFragmentManager;

            Fragment currentFragment = fragmentManager.FindFragmentById(Resource.Id.primary_content_view);
            // Read as (fragment present and not assignable to any NavigationManager.Offline type)
            // or (a SourceFragment whose source is not set available offline); either case
            // triggers the redirect.
            if (currentFragment != null && !NavigationManager.Offline.Any(type => type.IsAssignableFrom(currentFragment.GetType())) || (currentFragment is SourceFragment && ! (currentFragment as SourceFragment).SourceIsSetAvailableOffline))
            {
                // Downloads opens as a new top view, resetting the back stack, with the drawer row
                // "IDownloadsView" selected.
                var extras = new Dictionary<string, string>
                {
                    {EXTRAS_TOP_VIEW, true.ToString()},
                    {EXTRAS_SELECT_NAVIGATION_ROW, typeof(IDownloadsView).Name }
                };
                NavigationManager.Navigate(typeof(IDownloadsView), extras);
            }
        }

        /// <summary>
        /// Slides the current content frame (child index 1 of the sliding menu layout) right by the
        /// display width, then starts the next activity with the given transition once the
        /// animation ends.
        /// </summary>
        private void AnimateOffScreen(BaseFragmentActivity activity, Intent intent, TransitionType transition_type)
        {
            RelativeLayout current_view = activity.SlidingMenu;
            ViewGroup current_frame = (ViewGroup)current_view.GetChildAt(1);

            var wm = context.GetSystemService(Context.WindowService).JavaCast<IWindowManager>();
            // Translates X from 0 to the full display width with Y unchanged, and FillAfter keeps
            // the frame off screen after the animation ends.
            var translate_animation = new global::Android.Views.Animations.TranslateAnimation(0, wm.DefaultDisplay.Width, 0, 0);
            translate_animation.Duration = context.Resources.GetInteger(global::Android.Resource.Integer.ConfigMediumAnimTime);
            translate_animation.FillAfter = true;


            // A background view is placed behind the frame first so the area uncovered by the
            // slide shows that background.
            PrettyBackgroundBeforeAnimation(current_view);
            // Sliding is disabled so menu gestures cannot interfere while the frame animates away.
            activity.SlidingMenu.SlidingEnabled = false;
            current_frame.RunAnimation(translate_animation, null, null, delegate(object s, global::Android.Views.Animations.Animation.AnimationEndEventArgs args)
            {
                StartNextActivity(intent, transition_type);

                // With ClearTop the old activity is finished after the new one starts, matching
                // the ClearTop semantics of a top-view navigation.
                if (intent.Flags.HasFlag(ActivityFlags.ClearTop))
                {
                    activity.Finish();
                }
            });
            
        }

        /// <summary>
        /// Inserts a display-sized view with the app background drawable at index 0, the bottom of
        /// the RelativeLayout's drawing order.
        /// </summary>
        private void PrettyBackgroundBeforeAnimation(RelativeLayout menuView)
        {
            var window_manager = context.GetSystemService(Context.WindowService);
            var display = window_manager.JavaCast<IWindowManager>().DefaultDisplay;
            var background_view = new View(context);
            background_view.LayoutParameters = new RelativeLayout.LayoutParams(display.Width, display.Height);
            background_view.SetBackgroundResource (Resource.Drawable.selbevio_background);
            menuView.AddView(background_view, 0);
        }

        /// <summary>
        /// Starts the activity, then sets the transition on whichever activity is in front; Android
        /// applies OverridePendingTransition only when it directly follows startActivity, so the
        /// two calls stay together.
        /// </summary>
        private void StartNextActivity(Intent intent, TransitionType transition_type)
        {
            context.StartActivity (intent);
            Activity current_activity = Application.Instance.ForegroundActivity;
            if (current_activity == null)
            {
                return;
            }
            switch (transition_type)
            {
                // New screen enters with Up_from_middle while the old one plays hold, staying in
                // place underneath.
                case TransitionType.SlideUp:
                    current_activity.OverridePendingTransition (Resource.Animation.Up_from_middle, Resource.Animation.hold);
                    break;
                case TransitionType.InFromRight:
                    current_activity.OverridePendingTransition(Resource.Animation.slide_in_right_no_fade, Resource.Animation.hold);
                    break;
                case TransitionType.None:
                    // no-op
                    break;
                default:
                    // TransitionType values without a case here are only logged; the activity has
                    // already started with default animations.
                    Log.Error("NavigationManager", "Unknown transition type: {0}", transition_type);
                    break;
            }
        }

        /// <summary>
        /// Returns the concrete fragment or activity type for a view interface from the map active
        /// at call time, or null when the view type is not mapped.
        /// </summary>
        public Type GetFragmentTypeForViewType(Type viewType)
        {
            Type fragmentType = null;
            ActiveClassMap.TryGetValue(viewType, out fragmentType);
            return fragmentType;
        }
    }
}
