/*
 * Builds the slide-out navigation panel: an expandable list of destinations grouped by section, a
 * user row, an upgrade button, a connection-status footer row and a search box with live
 * suggestions. Two presenters, created in CreatePresenters, drive the panel through the view
 * interfaces it implements. They call SetServiceAvailable or ReloadNavigationGroups to rebuild the
 * destination groups, and they subscribe to the events that forward to the upgrade button and the
 * footer row. Taps on a row, on the user row or on a suggestion go through NavigationManager and
 * then toggle the sliding menu. The static PreviousDestination keeps the selected destination's
 * type name, so the adapter can mark that row and a repeat tap on the same root destination only
 * toggles the menu. Search text of three or more characters restarts a CursorLoader against the
 * search provider, and its cursor feeds a suggestion adapter that is built once per view.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.App;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;

using Vernacular;

using Selbevio.Android.Activities;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Data;
using Selbevio.Android.Util;


using Util;

using SearchView = Android.Support.V7.Widget.SearchView;

namespace Selbevio.Android.Fragments
{
    /// <summary>
    /// This fragment acts as a user interface layer between the BaseFragmentActivity and the NavigationPresenter. This fragment is embedded in the left side of the layout (slide-out) and holds the list of other fragments that can be navigated to in the app.
    /// </summary>
    public class NavigationFragment : BaseFragment, LoaderManager.ILoaderCallbacks, INavigationView, IConnectionStatusView, AbsListView.IOnScrollListener
    {
        /// <summary>
        /// Log tag, used when the loader result cannot be turned into a cursor.
        /// </summary>
        public const string TAG = "NavigationFragment";

        /// <summary>
        /// Location label passed with every search-suggestion metric sent from this panel, for
        /// close, show-more and click events alike.
        /// </summary>
        private const string SEARCH_LOCATION = "main";

        /// <summary>
        /// Each destination pairs a localized label for the list, a fixed internal name raised
        /// through NavigationItemSelected, and a view interface type. The type's Name is the row
        /// key stored in PreviousDestination and sent in navigation extras. Icons stay 0 because
        /// the short constructor is used.
        /// </summary>
        private readonly NavigationDestination home_destination = new NavigationDestination(
            Catalog.GetString("Home"), "Home", typeof(ISpotlightView));
        private readonly NavigationDestination trending_destination = new NavigationDestination(
            Catalog.GetString("Trending"), "Trending", typeof(IPopularView));
        private readonly NavigationDestination browse_destination = new NavigationDestination(
            Catalog.GetString("Stations"), "Stations", typeof(ITopicsView));
        private readonly NavigationDestination downloads_destination = new NavigationDestination(
            Catalog.GetString("Downloads"), "Downloads", typeof(IDownloadsView));
        private readonly NavigationDestination favorites_destination = new NavigationDestination(
            Catalog.GetString("Favorites"), "Favorites", typeof(IFavoritesView));
        private readonly NavigationDestination playlists_destination = new NavigationDestination(
            Catalog.GetString("Playlists"), "Playlists", typeof(IPlaylistsView));
        /// <summary>
        /// Added to the online station group only when the current user has recent activity.
        /// </summary>
        private readonly NavigationDestination recent_activity_destination = new NavigationDestination(
            Catalog.GetString("Recent Activity"), "Recent Activity", typeof(IActivityStreamView));
        private readonly NavigationDestination new_releases_destination = new NavigationDestination(
            Catalog.GetString("New Releases"), "New Releases", typeof(INewReleasesView));
        private readonly NavigationDestination recommendations_destination = new NavigationDestination(
            Catalog.GetString("Recommendations"), "Recommendations", typeof (IRecommendedView));
        private readonly NavigationDestination find_people_destination = new NavigationDestination(
            Catalog.GetString("Find People"), "Find People", typeof(ISuggestedUsersView));
        private readonly NavigationDestination settings_destination = new NavigationDestination(
            Catalog.GetString("Settings"), "Settings", typeof(ISettingsView));
        private readonly NavigationDestination help_destination = new NavigationDestination(
            Catalog.GetString("Help"), "Help", typeof(IHelpView));
            
        /// <summary>
        /// Read from a boolean resource in OnAttach. SetServiceAvailable uses it to choose between
        /// animated and immediate visibility changes.
        /// </summary>
        private bool supports_heavy_animation;

        private SearchView search_view;
        private SuggestionCursorAdapter search_adapter;
        private EditText search_text_field;
        private ImageView search_close_button;
        /// <summary>
        /// Loader id shared by InitLoader in CreateView and by RestartLoader on each new query, so
        /// both act on the same search loader.
        /// </summary>
        private const int LOADER_ID_SEARCH = 1;

        private ExpandableListView adapter_view;
        /// <summary>
        /// True only when the fragment's arguments name a row to select. PrepareForNavigation then
        /// treats a tap on that same destination as already being there.
        /// </summary>
        private bool prevent_nav_to_previous_destination;
        private NavigationItemView connection_toggle_container;
        private NavigationItemView user_view;
        private ViewGroup root_view;
        private Button upgrade_button;
        /// <summary>
        /// Query last sent to the loader. OnCreateLoader appends it to the provider URI, and
        /// HandleQueryTextChange skips a restart when the new text equals it.
        /// </summary>
        private string last_suggestion_query;
        
        public NavigationFragment() : base() {}
        
        protected override bool ViewHasHeader { get { return false; } }
        protected override bool IsMainFragment { get { return false; } }
        
        /// <summary>
        /// Changing the list moves the scroll listener from the old list to the new one and adds
        /// the connection footer.
        /// </summary>
        protected ExpandableListView AdapterView
        {
            get { return adapter_view; }
            // The footer is added only when the list has no footer yet, so reassigning the same
            // list does not add the connection row twice. connection_toggle_container must already
            // exist when a list is assigned, as CreateView arranges.
            set
            {
                if (value != null)
                {
                    value.ItemsCanFocus = true;
                    value.SetOnScrollListener(this);
                }

                if (adapter_view != null)
                {
                    adapter_view.SetOnScrollListener(null);
                    adapter_view = null;
                }

                adapter_view = value;

                if (adapter_view != null && adapter_view.FooterViewsCount < 1)
                    adapter_view.AddFooterView(connection_toggle_container);
            }
        }
        
        public NavigationListAdapter Adapter
        {
            // Yields null when there is no list, or when its adapter is not a
            // NavigationListAdapter.
            get { return (this.AdapterView != null) ? this.AdapterView.ExpandableListAdapter as Selbevio.Android.UI.Adapters.NavigationListAdapter : null; }
            // The old adapter loses its click handlers and is destroyed before the new one
            // subscribes, so the list never carries two sets of ChildClick and GroupClick
            // handlers. Assigning null clears the list's adapter.
            set
            {
                var self_adapter = this.AdapterView.ExpandableListAdapter as Selbevio.Android.UI.Adapters.NavigationListAdapter;
                
                if (self_adapter != null)
                {
                    this.OnDestroyAdapter(self_adapter);
                    self_adapter.OnDestroy();
                }

                if (value != null)
                    this.OnCreateAdapter(value);
                
                if (this.AdapterView != null)
                    this.AdapterView.SetAdapter(value);
            }
        }
        
        /// <summary>
        /// Static, so the selected row survives the fragment being recreated and is shared by every
        /// instance of this panel.
        /// </summary>
        public static string PreviousDestination { get; private set; }

        /// <summary>
        /// Stores the row key and asks the adapter to redraw, so the rows are marked again against
        /// the new value.
        /// </summary>
        public void SelectRow(string typeName)
        {
            PreviousDestination = typeName;
            if (this.Adapter != null)
            {
                this.Adapter.NotifyDataSetChanged();
            }
        }
        
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);
            // Resources can be read here because the fragment is now attached to its activity.
            supports_heavy_animation = Resources.GetBoolean(Resource.Boolean.supports_heavy_animation);
        }
        
        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The footer row is built in code before the list is assigned a few lines below,
            // because the AdapterView setter adds it as the list footer.
            connection_toggle_container = new NavigationItemView(Activity) {
                Background = Resources.GetDrawable(Resource.Drawable.connection_status_background_highlight),
            };
            connection_toggle_container.IconView.SetImageDrawable(Resources.GetDrawable(Resource.Drawable.connection_status_work_access));
            connection_toggle_container.IconView.Visibility = ViewStates.Visible;
            
            root_view = (ViewGroup)inflater.Inflate(Resource.Layout.navigation_fragment, container, false);
            this.AdapterView = root_view.FindViewById<ExpandableListView>(Resource.Id.navigation_list_adapter);
            user_view = root_view.FindViewById<NavigationItemView>(Resource.Id.user_view);
            user_view.IconView.Background = null;
            user_view.Click += user_container_Activated;
            
            upgrade_button = root_view.FindViewById<Button>(Resource.Id.upgrade_button);

            // Arguments that select a row set the key and block re-navigation to it. A deselect
            // argument clears the key. With neither, the static key keeps whatever value it
            // already had.
            if (this.Arguments != null && this.Arguments.ContainsKey(NavigationManager.EXTRAS_SELECT_NAVIGATION_ROW))
            {
                PreviousDestination = this.Arguments.GetString(NavigationManager.EXTRAS_SELECT_NAVIGATION_ROW);
                this.prevent_nav_to_previous_destination = true;
            }
            else
            {
                this.prevent_nav_to_previous_destination = false;
                
                if (this.Arguments != null && this.Arguments.ContainsKey(NavigationManager.EXTRAS_DESELECT_NAVIGATION_ROW))
                {
                    PreviousDestination = null;
                }
            }
            
            // The user row gets its icon and name only when someone is signed in; otherwise it
            // keeps its layout defaults.
            if (Session.CurrentUser != null)
            {
                var image_width = Resources.GetDimensionPixelSize(Resource.Dimension.navigation_item_icon_fragment_icon_width);
                var image_height = Resources.GetDimensionPixelSize(Resource.Dimension.navigation_item_icon_fragment_icon_height);
                user_view.IconView.Visibility = ViewStates.Visible;
                user_view.IconView.LoadUriFromImageStore(Session.CurrentUser.IconUri, image_width, image_height);
                user_view.TextView.Text = Session.CurrentUser.DisplayName;
            }
            
            search_view = root_view.FindViewById<SearchView>(Resource.Id.navigation_search_view);
            
            // Inner views are looked up by the ids of the support SearchView's own layout, so the
            // panel can clear the text and handle the close button itself.
            search_text_field = search_view.FindViewById<EditText>(Resource.Id.search_src_text);
            search_close_button = search_view.FindViewById<ImageView>(Resource.Id.search_close_btn);
            
            // Keeps the search field expanded rather than collapsed to an icon.
            search_view.SetIconifiedByDefault(false);
            search_view.QueryHint = Catalog.GetString("Search");
            
            search_view.ForceThemeSearchView(GravityFlags.CenterVertical | GravityFlags.Left, 
                global::Android.Resource.Color.White, 
                global::Android.Resource.Color.White, 
                Resource.Drawable.search_cursor, 
                Resource.Drawable.search_clear_normal,
                Resource.Drawable.search_edittext_background,
                0);
            
            // Searchable configuration comes from the hosting activity's component.
            var search_manager = (SearchManager)Activity.GetSystemService(Context.SearchService);
            search_view.SetSearchableInfo(search_manager.GetSearchableInfo(Activity.ComponentName));
            
            search_view.QueryTextChange += HandleQueryTextChange;
            search_view.QueryTextSubmit += HandleQueryTextSubmit;
            search_close_button.Click += HandleSearchClose;
            
            // Creates the search loader now; later queries replace it through RestartLoader with
            // the same id.
            Activity.LoaderManager.InitLoader(LOADER_ID_SEARCH, null, this);
            
            return root_view;
        }

        /// <summary>
        /// Drops view references and detaches every handler added in CreateView and OnLoadFinished.
        /// Clearing search_adapter makes the next loader result build a fresh suggestion adapter
        /// for the new view.
        /// </summary>
        protected override void DestroyView()
        {
            // Goes through the setter so the old list loses this fragment as its scroll listener.
            this.AdapterView = null;
            connection_toggle_container = null;
            root_view = null;
            
            user_view.Click -= user_container_Activated;
            user_view = null;
            
            search_view.QueryTextChange -= HandleQueryTextChange;
            search_view.QueryTextSubmit -= HandleQueryTextSubmit;
            
            if (search_adapter != null)
            {
                search_adapter.PlayClicked -= OnPlayButtonClick;
                search_adapter.SuggestionClicked -= HandleSuggestionClick;
            }
            
            search_adapter = null;
            search_close_button.Click -= HandleSearchClose;
            search_close_button = null;
            search_text_field = null;
            search_view = null;
        }

        /// <summary>
        /// Each presenter is built by a factory that receives this fragment as its view.
        /// </summary>
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);		
            this.AddPresenter<NavigationPresenter>(() => { return new NavigationPresenter(this); });
            this.AddPresenter<ConnectionStatusPresenter>(() => { return new ConnectionStatusPresenter(this); });
        }

        /// <summary>
        /// Paired with OnDestroyAdapter; the Adapter setter calls the two around each adapter swap.
        /// </summary>
        protected virtual void OnCreateAdapter(Selbevio.Android.UI.Adapters.NavigationListAdapter adapter)
        {
            this.AdapterView.ChildClick += adapter_ChildClick;
            this.AdapterView.GroupClick += adapter_GroupClick;
        }

        protected virtual void OnDestroyAdapter(Selbevio.Android.UI.Adapters.NavigationListAdapter adapter)
        {
            this.AdapterView.ChildClick -= adapter_ChildClick;
            this.AdapterView.GroupClick -= adapter_GroupClick;
        }

        /// <summary>
        /// Hides the player, then decides whether navigation should go ahead. It returns false, and
        /// only toggles the menu, when the tapped key equals PreviousDestination, re-navigation is
        /// blocked, and the activity's root fragment is a top view. For example, with
        /// PreviousDestination "IPopularView", the flag true and root arguments holding "True", a
        /// tap on Trending closes the menu and navigates nowhere.
        /// </summary>
        private bool PrepareForNavigation(string destinationName)
        {
            var main_activity = this.Activity as BaseFragmentActivity;
            // The player is hidden even when the navigation is then skipped.
            main_activity.ChangePlayerVisibility(false, false);
            
            var already_here = !string.IsNullOrEmpty(PreviousDestination) && PreviousDestination.Equals(destinationName) && this.prevent_nav_to_previous_destination;
            
            var has_root_fragment = main_activity.RootFragment != null;
            
            // A root fragment with no arguments counts as a top view. Otherwise the
            // EXTRAS_TOP_VIEW string decides it: "True", as NavigateToDestination writes, gives
            // true, and a missing value read as null gives false.
            var navigating_to_root = has_root_fragment && (main_activity.RootFragment.Arguments == null || Convert.ToBoolean(main_activity.RootFragment.Arguments.GetString(NavigationManager.EXTRAS_TOP_VIEW)));
            
            if (already_here && navigating_to_root)
            {
                (this.Activity as Activities.BaseFragmentActivity).ToggleSlidingMenu();
                
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// The user row uses IUserView's name as its key and reports "Profile" as the selected
        /// item.
        /// </summary>
        private void user_container_Activated(object sender, EventArgs args)
        {
            if (PrepareForNavigation(typeof(IUserView).Name))
            {
                user_view.SetHighlighted(true);
                this.NavigateToDestination(sender, typeof(IUserView));
                RaiseNavigationItemSelected("Profile");
            }
        }

        /// <summary>
        /// Looks up the tapped destination by group and child position in the adapter's groups.
        /// </summary>
        protected virtual void adapter_ChildClick(object sender, ExpandableListView.ChildClickEventArgs e)
        {
            var destination = this.Adapter.GetChild(e.GroupPosition, e.ChildPosition) as NavigationDestination;
            
            if (PrepareForNavigation(destination.Destination.Name))
            {
                var current_user = Session.CurrentUser;
                
                // The row is marked only for a signed-in user, and not when a free-radio user taps
                // Downloads. In those cases the previous mark stays, but the navigation below
                // still runs.
                if (current_user != null && (! current_user.IsFreeRadio || ! destination.Destination.Name.Equals(typeof(IDownloadsView).Name)))
                {
                    user_view.SetHighlighted(false);
                    this.SelectRow(destination.Destination.Name);
                }
                
                this.NavigateToDestination(sender, destination.Destination);
                RaiseNavigationItemSelected(destination.InternalDescription);
            }
        }

        protected virtual void adapter_GroupClick(object sender, ExpandableListView.GroupClickEventArgs e)
        {
            // Marks the click handled when the group is already open, so a tap on an open group
            // does not collapse it. A closed group falls through to the list's default expansion.
            e.Handled = e.Parent.IsGroupExpanded(e.GroupPosition);
        }

        /// <summary>
        /// The extras mark the new screen as a top view and name the row to select, which
        /// PrepareForNavigation and the select-row argument later read back.
        /// </summary>
        private void NavigateToDestination(object sender, Type dest)
        {
            var data = new Dictionary<string, string>() { 
                { NavigationManager.EXTRAS_TOP_VIEW, true.ToString() }, 
                { NavigationManager.EXTRAS_SELECT_NAVIGATION_ROW, dest.Name }
            };
            
            // The profile destination receives the current user as an extra navigation argument;
            // the other destinations take only the extras.
            if (dest == typeof(IUserView))
            {
                NavigationManager.Navigate(dest, Session.CurrentUser, data);
                return;
            }
            
            NavigationManager.Navigate(dest, data);
        }
        
        /// <summary>
        /// Builds the provider URI by appending the last query as a path segment. For example, the
        /// query "jazz" gives CONTENT_URI/jazz. It uses the provider's column set with no selection
        /// or sort order.
        /// </summary>
        public global::Android.Content.Loader OnCreateLoader(int id, Bundle args)
        {
            global::Android.Net.Uri uri = global::Android.Net.Uri.WithAppendedPath(SelbevioSearchProvider.CONTENT_URI, this.last_suggestion_query);
            return new CursorLoader(this.Activity, uri, SelbevioSearchProvider.MatrixColumns, null, null, null);
        }

        public void OnLoadFinished(global::Android.Content.Loader loader, Java.Lang.Object data)
        {
            // The loader result may be a cursor or a CursorWrapper. If it is neither, the error is
            // logged and the current suggestions stay as they are.
            var cursor = data as global::Android.Database.ICursor;
            
            if (cursor == null)
            {
                var wrapper = data as global::Android.Database.CursorWrapper;
                
                if (wrapper != null)
                {
                    cursor = wrapper.WrappedCursor;
                }
                else
                {
                    Hyena.Log.Error(TAG, "Failed to cast loader data object to get cursor for search.");
                    return;
                }
            }

            // The suggestion adapter is created on the first result for each view, and its click and play
            // handlers are subscribed there. Later results only swap the cursor, so the handlers
            // are not subscribed twice.
            if (search_adapter != null)
                search_view.SuggestionsAdapter.SwapCursor(cursor);
            else
            {
                search_view.SuggestionsAdapter = search_adapter = new SuggestionCursorAdapter(this.Activity, cursor);
                
                search_adapter.PlayClicked += OnPlayButtonClick;
                search_adapter.SuggestionClicked += HandleSuggestionClick;
            }
        }

        /// <summary>
        /// Empties the suggestion list and detaches the click handlers, but only while the search
        /// view still exists.
        /// </summary>
        public void OnLoaderReset(global::Android.Content.Loader loader)
        {
            if (search_view != null)
            {
                search_view.SuggestionsAdapter.SwapCursor(null);
                search_adapter.PlayClicked -= OnPlayButtonClick;
                search_adapter.SuggestionClicked -= HandleSuggestionClick;
            }
        }
        
        /// <summary>
        /// Stores the trimmed text in Text, then restarts the loader only for a new query of three
        /// or more characters. For example, " ja " trims to "ja" and is ignored. "jaz" is new, so
        /// it is saved and the loader restarts. A later "jaz " trims to the same text and is
        /// skipped.
        /// </summary>
        private void HandleQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
        {
            this.Text = e.NewText.Trim();
            
            if(string.IsNullOrWhiteSpace(this.Text) || Text.Length < 3)
                return;
            
            // Don't allow query results that are less than 3 characters in length or the same as the last query.
            if (this.Text == this.last_suggestion_query)
                return;
        
            // Save last query
            this.last_suggestion_query = this.Text;
            Activity.LoaderManager.RestartLoader(LOADER_ID_SEARCH, null, this);
        }
    
        /// <summary>
        /// Holds the latest trimmed search text, and is set on every text change even when no query
        /// is sent.
        /// </summary>
        public String Text { get; set; }
        
        /// <summary>
        /// Submitting goes straight to the full results page with the submitted text.
        /// </summary>
        private void HandleQueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
        {
            NavigateToSearchResults(e.Query);
        }
        
        /// <summary>
        /// Reads the tapped suggestion row through the standard suggestion columns. When the row
        /// has an object key, the source is fetched and either opened or, if null, replaced by the
        /// results page. A row without a key opens the results page at once.
        /// </summary>
        private void HandleSuggestionClick(object sender, EventArgs<int> e)
        {
            int position = e.Value;
            
            var cursor = search_view.SuggestionsAdapter.Cursor;
            cursor.MoveToPosition(position);
            
            var objectKeyString = cursor.GetString(cursor.GetColumnIndex("suggest_intent_data_id"));
            var query = cursor.GetString(cursor.GetColumnIndex("suggest_intent_extra_data"));
            
            if(!string.IsNullOrEmpty(objectKeyString))
            {
                var objectKey = new ObjectKey(objectKeyString);
                
                // Runs when the fetch completes. A found source opens as a result; a null one
                // falls back to the full results for the same query.
                Action<Syroza.Selbevio.Data.Source> fetchedSourceAction = delegate(Syroza.Selbevio.Data.Source source) {
                    if (source != null)
                    {
                        NavigateToResult(source, query, position);
                    }
                    else
                    {
                        this.NavigateToSearchResults(query);
                    }
                };

                var data = Session.ObjectModels;
                data.GetSource(objectKey, fetchedSourceAction);
            }
            else
                NavigateToSearchResults(query);
        }
        
        /// <summary>
        /// Sends the close metric with the text as it was, then empties the field and drops focus.
        /// </summary>
        private void HandleSearchClose(object sender, EventArgs e)
        {
            SearchSuggestionsPresenter.SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType.SEARCH_SUGGESTION_CLOSE, SEARCH_LOCATION, this.search_text_field.Text);
            
            // Clear search
            search_text_field.Text = string.Empty;
            
            // Remove search focus
            search_view.ClearFocus();
        }
        
        /// <summary>
        /// Records a show-more metric, drops search focus and opens the results page with the
        /// query. Toggling the menu waits for the platform's medium animation time, in
        /// milliseconds, and is skipped if the view was destroyed in the meantime.
        /// </summary>
        private void NavigateToSearchResults(string query)
        {
            SearchSuggestionsPresenter.SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType.SEARCH_SUGGESTION_SHOW_MORE, SEARCH_LOCATION, query);
            
            var data = new Dictionary<string, string>() { { NavigationManager.EXTRAS_QUERY, query } };
            
            // Remove search focus
            this.search_view.ClearFocus();

            // The query reaches the results page only through the EXTRAS_QUERY entry of the
            // extras.
            NavigationManager.Navigate(typeof(ISearchResultsView), data);
                
            // Overview through a runnable due to the async nature of NavigationManager.Navigate
            this.search_view.PostDelayed(delegate 
            {
                if (this.search_view == null) // Abort, the view could have been destroyed in the meantime
                    return;
                
                var main_activity = this.Activity as Activities.BaseFragmentActivity;
                
                if (main_activity != null)
                    main_activity.ToggleSlidingMenu();
            }, 
            this.Resources.GetInteger(global::Android.Resource.Integer.ConfigMediumAnimTime));
        }
        
        /// <summary>
        /// Records a click metric with the result and its list position, then opens the result. A
        /// track that is playable from search opens its album's source list with the track
        /// preselected. Any other result is navigated to directly. The menu toggle is deferred as
        /// in NavigateToSearchResults.
        /// </summary>
        private void NavigateToResult(Syroza.Selbevio.Data.Source resultObject, string query, int position)
        {            
            SearchSuggestionsPresenter.SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType.SearchSuggestionClick, SEARCH_LOCATION, query, resultObject, position);

            // Remove search focus
            this.search_view.ClearFocus();
            
            // Only tracks reach this branch; the type value "a" is passed unchanged with the album
            // key.
            if (resultObject is Track && resultObject.IsPlayableFromSearch())
            {
                var dest = typeof(ISourceListView);
                var track_data = new Dictionary<string, string>(3) { 
                    { NavigationManager.EXTRAS_SELECTED_KEY, (string)resultObject.ObjectKey }, 
                    { NavigationManager.EXTRAS_KEY, (string)(resultObject as Track).AlbumKey }, 
                    { NavigationManager.EXTRAS_TYPE, "a" }
                };
                NavigationManager.Navigate(dest, null, track_data);
            }
            else
            {
                NavigationManager.Navigate(resultObject);
            }
                
            // Overview through a runnable due to the async nature of NavigationManager.Play
            this.search_view.PostDelayed(delegate 
            {
                if (this.search_view == null) // Abort, the view could have been destroyed in the meantime
                    return;
                
                var main_activity = this.Activity as Activities.BaseFragmentActivity;
                
                if (main_activity != null)
                    main_activity.ToggleSlidingMenu();
            }, 
            this.Resources.GetInteger(global::Android.Resource.Integer.ConfigMediumAnimTime));
        }
        
        /// <summary>
        /// Plays the tapped suggestion's source and then toggles the menu. Nothing further happens
        /// when the row has no object key or the fetch returns null, though search focus has
        /// already been dropped.
        /// </summary>
        private void OnPlayButtonClick(object sender, EventArgs<int> e)
        {
            int position = e.Value;
            
            var cursor = search_view.SuggestionsAdapter.Cursor;
            cursor.MoveToPosition(position);
            
            var objectKeyString = cursor.GetString(cursor.GetColumnIndex("suggest_intent_data_id"));
            
            // Remove search focus
            this.search_view.ClearFocus();
            
            if(!string.IsNullOrEmpty(objectKeyString))
            {
                var objectKey = new ObjectKey(objectKeyString);
                
                Action<Syroza.Selbevio.Data.Source> fetchedSourceAction = delegate(Syroza.Selbevio.Data.Source source) {
                    if (source != null)
                    {
                        NavigationManager.Play(source);

                        var main_activity = this.Activity as Activities.BaseFragmentActivity;
                
                        if (main_activity != null)
                            main_activity.ToggleSlidingMenu();
                    }
                };

                var data = Session.ObjectModels;
                data.GetSource(objectKey, fetchedSourceAction);
            }
        }

        #region Presenter Bindings

        // INavigationView.
        public void GiveSearchFocus()
        {
            // Expands the search field before requesting focus.
            search_view.Iconified = false;
            search_view.RequestFocus();
        }

        /// <summary>
        /// Redraws the visible rows once scrolling stops, and does nothing while the list is still
        /// moving.
        /// </summary>
        public void OnScrollStateChanged(AbsListView view, ScrollState scrollState)
        {
            if (scrollState == ScrollState.Idle)
                view.InvalidateViews();
        }

        public void OnScroll(AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
        {
            
        }

        /// <summary>
        /// Handlers are attached directly to the upgrade button's Click, so the button must exist,
        /// that is after CreateView, when a presenter subscribes or unsubscribes.
        /// </summary>
        public event EventHandler SubscribeButtonActivated
        {
            add
            {
                upgrade_button.Click += value;
            }
            remove
            {
                upgrade_button.Click -= value;
            }
        }
        
        /// <summary>
        /// Only the footer row's title is applied here.
        /// </summary>
        public void SetConnectionStatus(bool status_icon_visible, string title)
        {
            connection_toggle_container.TextView.Text = title;
        }

        /// <summary>
        /// Swaps in a new adapter built from the online or offline groups; the Adapter setter
        /// releases the old one first.
        /// </summary>
        public void ReloadNavigationGroups(bool isSelbevioServiceAccessible)
        {
            var groups = isSelbevioServiceAccessible ? this.RetrieveOnlineDestinations() : this.RetrieveOfflineDestinations();
            this.Adapter = new NavigationListAdapter(this.Activity, groups);
        }

        public virtual void SetSubscribeButtonTitle(string title)
        {
            upgrade_button.Text = title;
        }

        public virtual void SetSubscribeButtonVisible(bool visible)
        {
            upgrade_button.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
        }

        public virtual void OnSubscribeStarted()
        {
        }

        public virtual void OnSubscribeFinished(bool success)
        {
        }
        
        /// <summary>
        /// Derives from Java.Lang.Object so groups can be handed to the Java-side list adapter. The
        /// first online group has an empty title.
        /// </summary>
        public class NavigationGroup : Java.Lang.Object
        {
            public NavigationGroup(string title, NavigationDestination[] entries)
            {
                Title = title;
                Entries = entries;
            }

            public string Title { get; private set; }
            public NavigationDestination[] Entries { get; set; }
        }
        
        /// <summary>
        /// A destination used both as an adapter row and as a navigation target. The adapter reads
        /// Description and the icons, while Destination and InternalDescription drive navigation
        /// and the selection event.
        /// </summary>
        public class NavigationDestination : Java.Lang.Object
        {
            public int Icon;
            public int SelectedIcon;
            public string Description;
            public Type Destination;
            public string InternalDescription;
            public NavigationDestination(string description, string internalDescription, Type destination, Dictionary<string, string> extras = null) :
                this (0, 0, description, internalDescription, destination, extras) {}

            public NavigationDestination(int iconResource, int selectedIconResource, string desc, string internalDesc, Type dest, Dictionary<string, string> extras = null)
            {
                Icon = iconResource;
                SelectedIcon = selectedIconResource;
                Description = desc;
                InternalDescription = internalDesc;
                Destination = dest;
            }
        }
        
        /// <summary>
        /// Raised with the destination's internal description, or with "Profile" for the user row.
        /// </summary>
        public event EventHandler<EventArgs<string>> NavigationItemSelected;
        
        /// <summary>
        /// Forwards to the connection footer's Click, so it needs the footer created in CreateView.
        /// </summary>
        public event EventHandler ConnectionStatusActivated
        {
            add
            {
                this.connection_toggle_container.Click += value;
            }
            remove
            {
                this.connection_toggle_container.Click -= value;
            }
        }

        /// <summary>
        /// Switches the panel between online and offline. It sets the background, clears the user
        /// row's mark when offline, and shows or hides the user row and the upgrade button. Last,
        /// it rebuilds the groups. The upgrade button is only touched for free-radio users.
        /// </summary>
        public void SetServiceAvailable(bool available)
        {
            var resource = available ? Resource.Drawable.navigation_background_highlight : Resource.Drawable.navigation_background;
            this.root_view.SetBackgroundResource(resource);

            if (! available)
                this.user_view.SetHighlighted(false);

            var user = Session.CurrentUser;

            // With heavy animation, a view is only animated when its visibility actually changes.
            // A hide sets Gone only when the hide animation ends, so the view stays visible while
            // it plays.
            if (this.supports_heavy_animation)
            {
                if(available && this.user_view.Visibility != ViewStates.Visible)
                {
                    var show_nav_animation = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.navigation_show);
                    this.user_view.Visibility = ViewStates.Visible;
                    
                    this.user_view.RunAnimation(show_nav_animation);
                }
                else if (!available && this.user_view.Visibility == ViewStates.Visible)
                {
                    var hide_nav_animation = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.navigation_hide);
                    
                    this.user_view.RunAnimation(hide_nav_animation, animationEnd: delegate(object s, global::Android.Views.Animations.Animation.AnimationEndEventArgs e) {
                        this.user_view.Visibility = ViewStates.Gone;
                    });
                }

                if (user != null && user.IsFreeRadio)
                {
                    if (available && this.upgrade_button.Visibility != ViewStates.Visible)
                    {
                        var show_nav_animation = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.navigation_show);
                        this.upgrade_button.Visibility = ViewStates.Visible;
                        
                        this.upgrade_button.RunAnimation(show_nav_animation);
                    }
                    else if (!available && this.upgrade_button.Visibility == ViewStates.Visible)
                    {
                        var hide_nav_animation = AnimationUtils.LoadAnimation(this.Activity, Resource.Animation.navigation_hide);
                    
                        this.upgrade_button.RunAnimation(hide_nav_animation, animationEnd: delegate(object s, global::Android.Views.Animations.Animation.AnimationEndEventArgs e) {
                            this.upgrade_button.Visibility = ViewStates.Gone;
                        });
                    }
                }
            }
            else
            {
                this.user_view.Visibility = available ? ViewStates.Visible : ViewStates.Gone;

                if (user != null && user.IsFreeRadio)
                {
                    this.upgrade_button.Visibility = available ? ViewStates.Visible : ViewStates.Gone;
                }
            }

            // Rebuilding the adapter releases the old one first through the Adapter setter.
            var groups = available ? this.RetrieveOnlineDestinations() : this.RetrieveOfflineDestinations();
            this.Adapter = new NavigationListAdapter(this.Activity, groups);
        }

        /// <summary>
        /// Online groups: an untitled station group, COLLECTION with three entries and APP with
        /// three. Phones list five station entries starting with Home, tablets four without Home,
        /// and recent activity is appended when the user has some. For example, a phone user with
        /// recent activity gets groups of 6, 3 and 3.
        /// </summary>
        private List<NavigationGroup> RetrieveOnlineDestinations()
        {
            List<NavigationDestination> station_destinations = null;
            NavigationDestination[] library_destinations = null;
            NavigationDestination[] app_destinations = null;
            List<NavigationGroup> groups = null;

            if (DeviceHelper.IsTablet)
            {
                station_destinations = new List<NavigationDestination>() { 
                    this.trending_destination,
                    this.new_releases_destination,
                    this.recommendations_destination,
                    this.browse_destination
                };
            }
            else
            {
                station_destinations = new List<NavigationDestination>() {
                    this.home_destination,
                    this.trending_destination,
                    this.new_releases_destination,
                    this.recommendations_destination,
                    this.browse_destination
                };
            }

            if (Session.CurrentUser != null && Session.CurrentUser.HasRecentActivity)
            {
                station_destinations.Add(this.recent_activity_destination);
            }
            
            library_destinations = new NavigationDestination[] { 
                this.favorites_destination,
                this.downloads_destination,
                this.playlists_destination
            };
            
            app_destinations = new NavigationDestination[] { 
                this.settings_destination,
                this.find_people_destination,
                this.help_destination
            };
            
            groups = new List<NavigationGroup>() { 
                new NavigationGroup(string.Empty, station_destinations.ToArray()),
                new NavigationGroup(Catalog.GetString("COLLECTION"), library_destinations),
                new NavigationGroup(Catalog.GetString("APP"), app_destinations)
            };

            return groups;
        }

        /// <summary>
        /// Offline groups drop the station group entirely. COLLECTION holds only Downloads, and APP
        /// holds Settings and Help.
        /// </summary>
        private List<NavigationGroup> RetrieveOfflineDestinations()
        {
            NavigationDestination[] library_destinations = null;
            List<NavigationGroup> groups = null;

            NavigationDestination[] app_destinations = new NavigationDestination[] { 
                this.settings_destination,
                this.help_destination
            };

            library_destinations = new NavigationDestination[] { this.downloads_destination };

            groups = new List<NavigationGroup> { 
                new NavigationGroup(Catalog.GetString("COLLECTION"), library_destinations),
                new NavigationGroup(Catalog.GetString("APP"), app_destinations)
            };

            return groups;
        }

        /// <summary>
        /// Copies the event to a local before the null check, so a handler removed between the
        /// check and the call cannot leave a null delegate to invoke.
        /// </summary>
        private void RaiseNavigationItemSelected(string navItemName)
        {
            var handler = this.NavigationItemSelected;

            if (handler != null)
            {
                handler(this, new EventArgs<string>(navItemName));
            }
        }

        #endregion
    }
}
