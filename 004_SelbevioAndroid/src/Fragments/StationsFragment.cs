/*
 * A station grid with a search box above it. CreateView reaches into the SearchView for its text
 * field and close button and attaches handlers. Typing raises TextChanged, so the suggestions
 * presenter can call SetSuggestions, and switches the ViewSwitcher to child 1 while there is text.
 * Submitting opens station search results, tapping a suggestion starts or opens that station, and
 * both the close button and Back clear the query and return to child 0. CreatePresenters reads a
 * type and key from the fragment arguments for the stations presenter, and DestroyView detaches
 * the handlers CreateView attached.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Syroza;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using SearchView = Android.Support.V7.Widget.SearchView;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Activities;


namespace Selbevio.Android.Fragments {
    public class StationsFragment : BaseGridModelFragment<StationsListAdapter, ObjectModel, GridListItemView>,
        IStationsView, ISearchSuggestionsView {
        private const string TAG = "StationsFragment";
        #region UI elements
        private SearchView station_search_view;
        private EditText search_text_field;
        private ImageView search_close_button;
        private ViewSwitcher stations_search_switcher;
        private ListView stations_suggestions_list;
        #endregion

        /// <summary>
        /// Location tag placed in every search event raised here.
        /// </summary>
        private const string SEARCH_LOCATION = "station";

        /// <summary>
        /// Result type names given to the suggestions presenter.
        /// </summary>
        static readonly string[] STATION_RESULT_TYPES = new string[] {
            "Artist",
            "Track",
            "Label",
            "User"
        };

        protected override int ListLayout { get { return Resource.Layout.fragment_stations; } }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View content = base.CreateView(inflater, container, savedInstanceState);

            station_search_view = content.FindViewById<SearchView>(Resource.Id.stations_search_item);
            // Keeps the search field expanded instead of collapsed to an icon.
            station_search_view.SetIconifiedByDefault(false);

            // These are the support SearchView's own child ids; reaching them lets the fragment
            // react to focus and to the close button.
            search_text_field = station_search_view.FindViewById<EditText>(Resource.Id.search_src_text);
            search_close_button = station_search_view.FindViewById<ImageView>(Resource.Id.search_close_btn);

            search_close_button.Click += HandleClose;
            search_text_field.FocusChange += HandleFocusChange;
            station_search_view.QueryTextChange += HandleQueryTextChange;
            station_search_view.QueryTextSubmit += HandleQueryTextSubmit;
            station_search_view.QueryHint = Vernacular.Catalog.GetString ("Start a station");

            stations_search_switcher = content.FindViewById<ViewSwitcher>(Resource.Id.search_suggestions_switcher);
            stations_suggestions_list = content.FindViewById<ListView>(Resource.Id.stations_suggestions_list);

            station_search_view.ForceThemeSearchView(GravityFlags.Left | GravityFlags.CenterVertical,
                                                     global::Android.Resource.Color.PrimaryTextLight,
                                                     0, Resource.Drawable.abc_ic_voice_search, 
                                                     Resource.Drawable.abc_ic_search, Resource.Drawable.abc_ab_bottom_solid_dark_holo, 0);

            return content;
        }

        /// <summary>
        /// Handlers are detached before the views are released so they no longer call into this
        /// fragment.
        /// </summary>
        protected override void DestroyView ()
        {
            station_search_view.QueryTextChange -= HandleQueryTextChange;
            station_search_view.QueryTextSubmit -= HandleQueryTextSubmit;
            search_text_field.FocusChange -= HandleFocusChange;
            search_close_button.Click -= HandleClose;

            station_search_view = null;
            stations_search_switcher = null;
            stations_suggestions_list = null;

            base.DestroyView ();
        }

        protected override void CreatePresenters (Bundle savedInstanceState)
        {
            base.CreatePresenters (savedInstanceState);

            // Without arguments both values are null and the presenter receives nulls.
            var type = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_TYPE);
            var key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);

            // Page size comes from an integer resource.
            AddPresenter (() => new StationsPresenter(this, Resources.GetInteger(Resource.Integer.page_size), type, key));
            AddPresenter (() => new SearchSuggestionsPresenter (this, STATION_RESULT_TYPES));
        }

        #region XAbstracts

        protected override StationsListAdapter CreateAdapter (Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.ObjectModel> list)
        {
            return new StationsListAdapter (Activity, list);
        }
        #endregion

        /// <summary>
        /// Back while child 1 is shown clears the query without submitting and returns to child 0,
        /// consuming the key; otherwise false lets the key pass on.
        /// </summary>
        public override bool OnKeyUp(Keycode keyCode, KeyEvent keyEvent)
        {
            if (keyCode == Keycode.Back && stations_search_switcher.DisplayedChild == 1) {
                station_search_view.SetQuery (String.Empty, false);
                stations_search_switcher.DisplayedChild = 0;
                return true;
            }
            return false;
        }

        #region ISearchSuggestionsView implementation

        public event EventHandler<SearchEventArgs> TextChanged;
        public event EventHandler<SearchEventArgs> ListSearchInvoked;
        public event EventHandler<SearchSuggestionsEventArgs> SuggestionClicked;
        public event EventHandler<SearchEventArgs> SearchCanceled;
        public event EventHandler<SearchEventArgs> SearchPageLoad;

        /// <summary>
        /// Latest query text, set on each text change and used as the text of raised events.
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// The old suggestions adapter is unhooked first so a replaced adapter cannot still raise
        /// item clicks. An empty result shows a single "No Results" row in a plain ArrayAdapter,
        /// which has no ItemActivated handler, so tapping it does nothing here.
        /// </summary>
        public void SetSuggestions (ListModel<ObjectModel> suggestions)
        {
            var adapter = stations_suggestions_list.Adapter as StationsSearchSuggestionsAdapter;
            if (adapter != null) {
                adapter.ItemActivated -= HandleItemActivated;
            }

            if (suggestions.Count == 0) {
                var array_adapter = new ArrayAdapter<String> (Activity, global::Android.Resource.Layout.SimpleListItem1);
                array_adapter.Insert(Vernacular.Catalog.GetString ("No Results"), 0);

                stations_suggestions_list.Adapter = array_adapter;
            } else {
                var new_adapter = new StationsSearchSuggestionsAdapter (Activity, suggestions);
                new_adapter.ItemActivated += HandleItemActivated;

                stations_suggestions_list.Adapter = new_adapter;
            }
        }
        #endregion

        /// <summary>
        /// The hint prompts for input while focused and falls back to "Start a station" otherwise.
        /// </summary>
        public void HandleFocusChange (object sender, View.FocusChangeEventArgs e)
        {
            station_search_view.QueryHint = e.HasFocus ? Vernacular.Catalog.GetString ("Enter artist, song, or user") : Vernacular.Catalog.GetString ("Start a station");
        }

        #region Event Handlers

        /// <summary>
        /// Reports the clicked suggestion with the current query and its index, hides the keyboard,
        /// then starts or opens the station.
        /// </summary>
        private void HandleItemActivated(object sender, int index, int section, ObjectModel item)
        {
            if (SuggestionClicked != null) {
                SuggestionClicked (sender, new SearchSuggestionsEventArgs (SEARCH_LOCATION, station_search_view.Query, item, index));
            }
            station_search_view.TryDismissKeyboard ();

            SearchResultsPresenter.StartOrNavigateToStation (item, true);
        }

        /// <summary>
        /// SearchPageLoad carries the stored Text, while navigation uses the submitted query plus a
        /// station-search flag set to the true string.
        /// </summary>
        private void HandleQueryTextSubmit (object sender, global::Android.Support.V7.Widget.SearchView.QueryTextSubmitEventArgs e)
        {

            if (this.SearchPageLoad != null) {
                this.SearchPageLoad (sender, new SearchEventArgs (SEARCH_LOCATION, Text));
            }

            var extras = new Dictionary<String, String> {
                { NavigationManager.EXTRAS_QUERY, e.Query },
                { NavigationManager.EXTRAS_IS_STATION_SEARCH, Boolean.TrueString }
            };

            station_search_view.TryDismissKeyboard ();
            NavigationManager.Navigate (typeof (IStationSearchResultsView), extras);
        }

        private void HandleQueryTextChange(object sender, global::Android.Support.V7.Widget.SearchView.QueryTextChangeEventArgs e)
        {
            Text = e.NewText;
            if(this.TextChanged != null)
                this.TextChanged (this, new SearchEventArgs (SEARCH_LOCATION, Text));

            // An empty or null query shows child 0; any text shows child 1.
            stations_search_switcher.DisplayedChild = String.IsNullOrEmpty (Text) ? 0 : 1;
        }

        /// <summary>
        /// SearchCanceled carries the text as it was before the field is cleared.
        /// </summary>
        private void HandleClose(object sender, EventArgs e)
        {
            if (this.SearchCanceled != null) {
                this.SearchCanceled(sender, new SearchEventArgs(SEARCH_LOCATION, Text));
            }
            search_text_field.Text = String.Empty;
            stations_search_switcher.DisplayedChild = 0;
        }

        #endregion

        public void SetCurrentScope(ScopeAction scopeAction)
        {
            return;
        }

    }
}
