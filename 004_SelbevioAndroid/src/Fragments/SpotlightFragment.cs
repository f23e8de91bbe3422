/*
 * Shows the spotlight list and, when a presenter asks for it, an onboarding overlay where the user
 * picks a first artist or station from a horizontal carousel or from search suggestions.
 * Presenters drive the fragment through its view interfaces, and adapter events are raised again
 * as the fragment's own events with the fragment as sender. SeedWithInitialArtist inflates the
 * overlay and fills the fields that the carousel, search and suggestion methods rely on. SetList
 * later fades the overlay and any station loading view away. DestroyView detaches handlers and
 * drops view references, so the next SeedWithInitialArtist inflates fresh views.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Animation;
using Android.Graphics.Drawables;
using Android.Support.V4.Widget;
using Android.Support.V7.Widget;
using SearchView = Android.Support.V7.Widget.SearchView;


using Selbevio.Android.Activities;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Reporting;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
	public class SpotlightFragment : BaseListFragment<SpotlightListAdapter, SpotlightListItem, SpotlightListItemView>, ISpotlightView, ISelectInitialArtistView, ISearchSuggestionsView, IListView<KeyedListItem>
	{
		/// <summary>
		/// Location tag carried in every search event raised here, so listeners can tell these
		/// searches apart from searches made elsewhere.
		/// </summary>
		private const string SEARCH_LOCATION = "home";

		#region UI State

		/// <summary>
		/// Host for the inflated onboarding search layout and for the station loading interstitial;
		/// found in CreateView and cleared in DestroyView.
		/// </summary>
		private ViewGroup onboarding_container;

		/* Suggestions Search Bar */
		private ViewGroup search_root_view;

		/// <summary>
		/// Child 1 is shown while the field has focus or query text, and child 0 otherwise; the
		/// search results list lives inside this switcher.
		/// </summary>
		private ViewSwitcher suggestions_search_results_switcher;
		private ListView search_results_listview;
		private SearchView search_view;
		private EditText search_text_field;
		private ImageView search_close_button;
		private HorizontalList carousel_view;

		private TextView suggested_artist_textview;
		/// <summary>
		/// Holds a name set before any adapter exists; SetList copies it onto each new adapter.
		/// </summary>
		private string user_station_name;
		/// <summary>
		/// True from SeedWithInitialArtist until FadeOutAndRemoveSearchView clears it.
		/// </summary>
		private bool reload_on_orientation_change;
		/// <summary>
		/// Stays null until OnboardingStationLoadingView is first read, so
		/// FadeOutAndRemoveStationLoadingView can use null to mean the interstitial was never
		/// shown.
		/// </summary>
		private LoadingInterstitial onboarding_station_loading_view;

		private readonly string TAG = "SpotlightFragment";

		#endregion UI State



		public SpotlightFragment()
		{
		}

		/// <summary>
		/// Backed by the flag that is true only while the onboarding overlay is up.
		/// </summary>
		public override bool ReloadOnOrientationChange
		{
			get { return reload_on_orientation_change; }
		}

		/// <summary>
		/// Creates the interstitial on first access, so Activity must be non-null at that point;
		/// later reads return the same instance until DestroyView clears the field.
		/// </summary>
		private LoadingInterstitial OnboardingStationLoadingView
		{
			get {
				if (onboarding_station_loading_view == null) {
					onboarding_station_loading_view = new LoadingInterstitial (Activity);
					onboarding_station_loading_view.Icon.SetImageResource (Resource.Drawable.launch_icon);
				}
				return onboarding_station_loading_view;
			}

		}

		#region Fragment

		/// <summary>
		/// Base presenters are created first. The search suggestions presenter is not added here,
		/// because it is only added once the onboarding views it drives have been inflated.
		/// </summary>
		protected override void CreatePresenters(Bundle savedInstanceState)
		{
			base.CreatePresenters(savedInstanceState);

			AddPresenter<SpotlightPresenter>(() => new SpotlightPresenter(this, true));
			AddPresenter<SelectInitialArtistPresenter>(() => new SelectInitialArtistPresenter(this));
		}

		/// <summary>
		/// The base class builds the list; the onboarding container is looked up from that view,
		/// and the list divider is removed.
		/// </summary>
		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView(inflater, container, savedInstanceState);

			onboarding_container = view.FindViewById<ViewGroup> (Resource.Id.onboarding_view_container);

			((ListView)AdapterView).Divider = null;

			return view;
		}

		/// <summary>
		/// Handlers are detached before the references are nulled, because afterwards the views can
		/// no longer be reached to unhook them. Clearing search_root_view and the interstitial
		/// field makes the next SeedWithInitialArtist and SetStationLoadingText build new views.
		/// </summary>
		protected override void DestroyView()
		{
			// Release the carousel source select
			if (carousel_view != null && carousel_view.Adapter is KeyedListItemAdapter) {
				var carouselAdapter = carousel_view.Adapter as KeyedListItemAdapter;
				carouselAdapter.ItemActivated -= OnCarouselSourceSelected;
			}
			carousel_view = null;

			// Release the search results source select
			if (search_results_listview != null && search_results_listview.Adapter is InitialArtistSearchSuggestionsAdapter ) {
				(search_results_listview.Adapter as InitialArtistSearchSuggestionsAdapter).ItemActivated -= OnSearchSourceSelected;
			}


			// Release the text field handlers
			if (search_view != null) {
				search_view.QueryTextChange -= HandleQueryTextChange;
				search_view.QueryTextSubmit -= HandleQueryTextSubmit;
			}
			if (search_close_button != null) {
				search_close_button.Click -= HandleClose;
			}
			if (search_text_field != null) {
				search_text_field.FocusChange -= HandleSearchFocusChange;
			}
			search_view = null;
			search_text_field = null;
			search_close_button = null;


			// Release the Search results listview references
			search_results_listview = null;

			// Release the search_root_view reference
			search_root_view = null;

			// release the onboarding container view
			onboarding_container = null;

			// Release the onboarding loading interstitial
			onboarding_station_loading_view = null;

			suggested_artist_textview = null;
		}

		#endregion Fragment

		#region ISpotlightView

		/// <summary>
		/// The events raised in this region are raised by the OnAdapter… and OnListItem… relays
		/// below, each of which passes the adapter's args on unchanged.
		/// </summary>
		public event EventHandler<SpotlightContentEventArgs> ListItemActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemActionActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemFollowActionActivated;
		public event EventHandler<SpotlightListItemEventArgs> ListItemHeaderActivated;
		public event EventHandler<SpotlightContentEventArgs> TasteProfileActivated;
		public event EventHandler<SpotlightContentEventArgs> SearchActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemSeen;
		public event ProfilePictureChangedHandler ImageChanged;
		public event EventHandler FindFriendsActivated;
		public event EventHandler NavigateToTasteProfileUnlock;
		public event EventHandler<SpotlightArtistSelectedEventArgs> InitialArtistSelected;
		public event EventHandler<SpotlightArtistSelectedEventArgs> InitialArtistBySearchSelected;
		public event EventHandler<SpotlightReportingEventArgs> InitialOnBoardingReporting;
		public event EventHandler<SpotlightContentEventArgs> ListItemLikeActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemLikeCountActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemReplyCountActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemDateButtonActivated;

		/// <summary>
		/// Replaces the whole adapter. The old adapter's handlers are removed first so it cannot
		/// keep raising events. Setting a list ends onboarding: the search overlay and any loading
		/// interstitial are faded out at the end.
		/// </summary>
		public void SetList(List<SpotlightListItem> list)
		{
			if (Adapter != null) {
				Adapter.ListItemActivated -= OnAdapterListItemActivated;
				Adapter.ListItemActionActivated -= OnAdapterListItemActionActivated;
				Adapter.TasteProfileActivated -= OnAdapterTasteProfileActivated;
				Adapter.SearchActivated -= OnAdapterSearchActivated;
				Adapter.ListItemFollowActionActivated -= OnAdapterListItemFollowActionActivated;
				Adapter.ListItemHeaderActivated -= OnListItemHeaderActivated;
				Adapter.ListItemSeen -= OnListItemSeen;
			}

			// While the list scrolls, the sliding menu and drag refresh are turned off, and they
			// are turned back on when scrolling stops; this only happens when the host is a
			// BaseFragmentActivity.
			Adapter = new SpotlightListAdapter(Activity, list, isScrolling => {
				var fa = Activity as BaseFragmentActivity;
				if (fa != null) {
					fa.SetSlidingMenuEnabled(!isScrolling);

					if (isScrolling) {
						DisableDragRefresh();
					} else {
						EnableDragRefresh();
					}
				}
			});
			Adapter.ListItemFollowActionActivated += OnAdapterListItemFollowActionActivated;
			Adapter.ListItemActivated += OnAdapterListItemActivated;
			Adapter.ListItemActionActivated += OnAdapterListItemActionActivated;
			Adapter.TasteProfileActivated += OnAdapterTasteProfileActivated;
			Adapter.SearchActivated += OnAdapterSearchActivated;
			Adapter.ListItemHeaderActivated += OnListItemHeaderActivated;
			Adapter.ListItemSeen += OnListItemSeen;

			// Applies a station name that SetUserStationName buffered before this adapter existed.
			if (user_station_name != null) {
				Adapter.UserStationName = user_station_name;
			}

			FadeOutAndRemoveSearchView ();
			FadeOutAndRemoveStationLoadingView ();
		}

		/// <summary>
		/// Does nothing when no adapter exists yet, unlike AddRangeToList, which creates one.
		/// </summary>
		public void UpdateList(List<SpotlightListItem> list)
		{
			if (Adapter != null) {
				Adapter.UpdateList(list);
			}
		}

		/// <summary>
		/// With no adapter, the first page goes through SetList, so it also builds the adapter and
		/// ends the onboarding overlay.
		/// </summary>
		public void AddRangeToList(List<SpotlightListItem> list)
		{
			if (Adapter != null) {
				Adapter.AddRangeToList(list);
			} else {
				SetList(list);
			}
		}

		/// <summary>
		/// The handler is copied to a local before the null check, so an unsubscribe between the
		/// check and the call cannot cause a null dereference; the relays below follow the same
		/// pattern.
		/// </summary>
		private void OnAdapterListItemActivated(object sender, SpotlightContentEventArgs args)
		{
			var handler = ListItemActivated;
			if (handler != null) {
				handler(this, args);
			}
		}

		private void OnAdapterListItemActionActivated(object sender, SpotlightContentEventArgs args)
		{
			var handler = ListItemActionActivated;
			if (handler != null)
				handler(this, args);
		}

		private void OnAdapterTasteProfileActivated(object sender, SpotlightContentEventArgs args)
		{
			var handler = TasteProfileActivated;
			if (handler != null) {
				handler(this, args);
			}
		}

		private void OnAdapterSearchActivated(object sender, SpotlightContentEventArgs args)
		{
			var handler = SearchActivated;
			if (handler != null) {
				handler(this, args);
			}
		}

		private void OnAdapterListItemFollowActionActivated(object sender, SpotlightContentEventArgs args)
		{
			var handler = ListItemFollowActionActivated;
			if (handler != null) {
				handler(this, args);
			}
		}

		private void OnListItemHeaderActivated(object sender, SpotlightListItemEventArgs args)
		{
			var handler = ListItemHeaderActivated;
			if (handler != null) {
				handler(this, args);
			}
		}

		private void OnListItemSeen(object sender, SpotlightContentEventArgs args)
		{
			var handler = ListItemSeen;
			if (handler != null) {
				handler(this, args);
			}
		}

		/// <summary>
		/// The name is buffered only when no adapter exists. If an adapter exists it is written
		/// straight to that adapter and the field is left unchanged.
		/// </summary>
		public void SetUserStationName(string name)
		{
			if (Adapter != null) {
				Adapter.UserStationName = name;
			} else {
				user_station_name = name;
			}
		}
		#endregion ISpotlightView

		#region ISelectInitialArtistView

		/// <summary>
		/// Raised by OnSourceSelected for picks accepted from both the carousel and the search
		/// results.
		/// </summary>
		public event Action<object, int, int, KeyedListItem> ItemActivated;
		public event Action<object, int, int, KeyedListItem, object> ItemActionActivated;

		/// <summary>
		/// The first call inflates the overlay, wires the search field, themes it, sets its texts
		/// and registers the suggestions presenter. A later call, made after
		/// FadeOutAndRemoveSearchView has detached the overlay, re-adds it at full opacity, because
		/// the fade left its alpha at 0. If the overlay is still attached, only the state changes
		/// above take effect.
		/// </summary>
		public void SeedWithInitialArtist()
		{

			// Disable the drag refresh for now
			DisableDragRefresh();

			// Put the FrameLayout into artist selection mode
			State = ListViewState.SelectInitialArtist;

			// Treat orientation change as a retry because the view layout
			// changes the amount of data shown in the list
			reload_on_orientation_change = true;

			if (search_root_view == null) {
				var inflater = LayoutInflater.FromContext (Activity);
				inflater.Inflate (Resource.Layout.view_register_onboarding_search_suggestions, onboarding_container, true);

				// configure the search_view
				search_root_view = onboarding_container.FindViewById<ViewGroup> (Resource.Id.register_onboarding_search_suggestions_search_container_view);
				suggestions_search_results_switcher = search_root_view.FindViewById<ViewSwitcher> (Resource.Id.suggestions_and_search_results_view_switcher);

				// get the views
				search_results_listview = suggestions_search_results_switcher.FindViewById<ListView> (Resource.Id.search_results_listview);

				suggested_artist_textview = onboarding_container.FindViewById<TextView> (Resource.Id.register_onboarding_suggestions_textview);

				// Hide the suggested artists in landscape mode
				suggested_artist_textview.Visibility = Resources.Configuration.Orientation == global::Android.Content.Res.Orientation.Landscape ?
					ViewStates.Gone : ViewStates.Visible;

				carousel_view = onboarding_container.FindViewById <HorizontalList> (Resource.Id.register_onboarding_grid_view);

				// Set the number of columns from a resource for tablets
				carousel_view.NumColumns = Resources.GetInteger (Resource.Integer.num_tasteday_spotlight_station_columns);

				search_view = search_root_view.FindViewById<SearchView>(Resource.Id.searchView1);
				search_text_field = search_view.FindViewById<EditText>(Resource.Id.search_src_text);
				search_close_button = search_view.FindViewById<ImageView>(Resource.Id.search_close_btn);
				// Keeps the search field expanded instead of collapsed to an icon.
				search_view.SetIconifiedByDefault (false);

				search_view.QueryTextChange += HandleQueryTextChange;
				search_view.QueryTextSubmit += HandleQueryTextSubmit;
				search_text_field.FocusChange += HandleSearchFocusChange;
				search_close_button.Click += HandleClose;

				// Themes the search view with centred text, the clear icons for the close button
				// and the onboarding cursor drawable.
				search_view.ForceThemeSearchView (GravityFlags.Center, 
					global::Android.Resource.Color.PrimaryTextLight, 0,
					Resource.Drawable.ic_clear, Resource.Drawable.ic_clear_onpress, 
					Resource.Drawable.onboarding_search_text_cursor, 0);

				SetOnBoardingStrings ();

				// determine search result types
				var resultTypes = new List<string> { "Artist" };
				if (Syroza.Selbevio.Session.CurrentUser != null && 
					Syroza.Selbevio.Session.CurrentUser.SelbevioLiveAvailable) {
					resultTypes.Add ("LiveRadioStream");
				}

				if (ShouldShowNewOnBoardingScreen) {
					resultTypes.AddRange (new string[] { "PlaylistStation", "MusicGenre" });
				}
				
				// Registered only here, after every view the presenter will call into, such as the
				// results list, exists.
				AddPresenter<SearchSuggestionsPresenter> (() => 
					new SearchSuggestionsPresenter (this, resultTypes.ToArray (), false,
						null));
			} else if (search_root_view.Parent == null) {
				onboarding_container.AddView (search_root_view);
				search_root_view.Alpha = 1.0f;
			}
		}

		/// <summary>
		/// Both the suggestion caption and the hint depend on the new onboarding flag. This runs
		/// when the overlay is inflated and again on focus loss, which restores the hint that
		/// HandleSearchFocusChange replaced on focus.
		/// </summary>
		private void SetOnBoardingStrings ()
		{
			if (ShouldShowNewOnBoardingScreen) {
				suggested_artist_textview.Text = Vernacular.Catalog.GetString ("Or try one of these new popular stations");
				search_view.QueryHint = Vernacular.Catalog.GetString ("Enter an artist name or genre");
			} else {
				suggested_artist_textview.Text = Vernacular.Catalog.GetString ("Stumped? Pick a popular artist.");
				search_view.QueryHint = Vernacular.Catalog.GetString ("Artist Name");
			} 
		}

		/// <summary>
		/// Carousel picks are accepted only for stations and live radio streams; any other item is
		/// logged and dropped without raising events.
		/// </summary>
		private void OnCarouselSourceSelected(object sender, int index, int section, KeyedListItem item)
		{
			if (item.IsStation || item.IsLiveRadioStream) {
				OnSourceSelected(sender, index, section, item, OriginatingContextType.Grid);
			} else {
				Log.Error(TAG, "Selected item should be a Station, but is a " + item.GetType ().Name + "!");
			}
		}

		/// <summary>
		/// Unlike the carousel, search also accepts artists. Accepted models are wrapped in a
		/// KeyedListItem so both paths share OnSourceSelected.
		/// </summary>
		private void OnSearchSourceSelected(object sender, int index, int section, ObjectModel item)
		{
			if (item is Artist || item is Station || item is LiveRadioStream) {
				OnSourceSelected(sender, index, section, new KeyedListItem(item), OriginatingContextType.Search);
			} else {
				Log.Error(TAG, "Selected item should be an Artist or a Station, but is a " + item.GetType ().Name + "!");
			}
		}

		/// <summary>
		/// Raises ItemActivated, then the onboarding reporting event tagged with Grid or Search,
		/// then hides the keyboard. search_view must exist here.
		/// </summary>
		private void OnSourceSelected(object sender, int index, int section, KeyedListItem item, OriginatingContextType originatingContext)
		{
			var handler = ItemActivated;
			if (handler != null) {
				handler(this, index, section, item);
			}

			var reporting = InitialOnBoardingReporting;
			if (reporting != null) {
				reporting(this, new SpotlightReportingEventArgs(item, originatingContext));
			}

			search_view.TryDismissKeyboard ();
		}

		/// <summary>
		/// Does nothing if the interstitial was never created. Otherwise it fades to transparent,
		/// and when the fade ends it is removed and navigation goes to now playing, so both SetList
		/// and ErrorStartingStation end on that screen once loading text has been shown.
		/// </summary>
		private void FadeOutAndRemoveStationLoadingView()
		{
			if (onboarding_station_loading_view == null)
				return;

			// fade out the loading item
			ObjectAnimator fadeoutAnimator = ObjectAnimator.OfFloat (OnboardingStationLoadingView, "alpha", 0.0f);
			fadeoutAnimator.AnimationEnd += (sender, e) => {
				onboarding_container.RemoveView (OnboardingStationLoadingView);
				// now set TasteDay to display mode
				NavigationManager.NavigateToNowPlaying (true);
			};
			fadeoutAnimator.Start();
		}

		/// <summary>
		/// The overlay is detached only when the fade ends, leaving alpha 0 and no parent, which is
		/// the state SeedWithInitialArtist checks before re-adding it. The reload flag is cleared
		/// in both branches.
		/// </summary>
		private void FadeOutAndRemoveSearchView ()
		{
			if (search_root_view == null) {
				reload_on_orientation_change = false;
				return;
			}

			ObjectAnimator fadeOutAnimator = ObjectAnimator.OfFloat (search_root_view, "alpha", 0.0f);
			fadeOutAnimator.AnimationEnd += (sender, e) => {
				onboarding_container.RemoveView(search_root_view);
			};
			fadeOutAnimator.Start ();

			reload_on_orientation_change = false;
		}

		/// <summary>
		/// Reports the started station's key and turns drag refresh back on, which
		/// SeedWithInitialArtist had turned off.
		/// </summary>
		public void StationStarted(ObjectKey artist)
		{
			var handler = InitialArtistSelected;
			if (handler != null)
				handler(this, new SpotlightArtistSelectedEventArgs(artist));

			EnableDragRefresh();
		}

		/// <summary>
		/// Takes away the loading interstitial, which also leads to the now playing navigation in
		/// FadeOutAndRemoveStationLoadingView.
		/// </summary>
		public void ErrorStartingStation()
		{
			FadeOutAndRemoveStationLoadingView ();
		}

		/// <summary>
		/// The text is updated on every call, but only a call made while the interstitial is
		/// detached adds it at alpha 0 and fades it in to 1. Repeated calls therefore just change
		/// the text.
		/// </summary>
		public void SetStationLoadingText(string loadingText) 
		{
			OnboardingStationLoadingView.SetPrimaryText (loadingText);

			// Display the onboarding station loading view if it has not already been added
			if (OnboardingStationLoadingView.Parent == null) {
				onboarding_container.AddView (OnboardingStationLoadingView);
				OnboardingStationLoadingView.Alpha = 0.0f;
				
				ObjectAnimator fadeInAnimator = ObjectAnimator.OfFloat (OnboardingStationLoadingView, "alpha", 1.0f);
				fadeInAnimator.Start ();
			}
		}

		/// <summary>
		/// Ignored until SeedWithInitialArtist has found the carousel. is_new_adapter is true when
		/// the carousel already had an adapter, and that adapter's handler is then removed so only
		/// the new one raises picks.
		/// </summary>
		public void SetListItems(IList<KeyedListItem> listItems)
		{
			if (carousel_view == null)
				return;

			var is_new_adapter = carousel_view.Adapter != null;
			var adapter = new KeyedListItemAdapter (Activity, listItems);
			adapter.ItemActivated += OnCarouselSourceSelected;

			if (is_new_adapter) {
				var previous_adapter = carousel_view.Adapter as KeyedListItemAdapter;
				previous_adapter.ItemActivated -= OnCarouselSourceSelected;
			}

			carousel_view.Adapter = adapter;

			// Display

			var suggestions_search_results_view = suggestions_search_results_switcher.FindViewById<View>(
				Resource.Id.suggestions_results_grid_switcher_child);
			// Animates the suggestions child of the switcher to full opacity so the new carousel
			// items are visible.
			ObjectAnimator fadeout_animator = ObjectAnimator.OfFloat(suggestions_search_results_view, "alpha", 1.0f);
			fadeout_animator.Start();
		}


		public void AddRangeToList(IList<KeyedListItem> listItems)
		{
		}

		#endregion ISelectInitialArtistView

		#region ISearchSuggestionsView

		/// <summary>
		/// Holds the latest query text and is updated on every text change.
		/// </summary>
		public string Text {get; set;}

		public event EventHandler<SearchEventArgs> TextChanged;
		public event EventHandler<SearchEventArgs> ListSearchInvoked;
		public event EventHandler<SearchSuggestionsEventArgs> SuggestionClicked;
		public event EventHandler<SearchEventArgs> SearchCanceled;
		public event EventHandler<SearchEventArgs> SearchPageLoad;

		/// <summary>
		/// The previous suggestions adapter is unhooked and given OnDestroy before being replaced.
		/// Empty suggestions show a single "No Results" row in a plain ArrayAdapter, which has no
		/// ItemActivated, so tapping it raises nothing. Needs search_results_listview, so it only
		/// works between SeedWithInitialArtist and DestroyView.
		/// </summary>
		public void SetSuggestions(ListModel<ObjectModel> suggestions)
		{
			var search_results_adapter = search_results_listview.Adapter as InitialArtistSearchSuggestionsAdapter;
			if (search_results_adapter != null) {
				search_results_adapter.ItemActivated -= HandleItemActivated;
				search_results_adapter.OnDestroy ();
			}

			if (suggestions.Count == 0) {
				var adapter = new ArrayAdapter<string>(Activity, global::Android.Resource.Layout.SimpleListItem1);
				adapter.Insert(Vernacular.Catalog.GetString("No Results"), 0);
				search_results_listview.Adapter = adapter;
			} else {
				var adapter = new InitialArtistSearchSuggestionsAdapter(Activity, suggestions);
				adapter.ItemActivated += HandleItemActivated;
				search_results_listview.Adapter = adapter;
			}
		}

		/// <summary>
		/// Raises SuggestionClicked with the query and position, then InitialArtistBySearchSelected
		/// with the item's key, using the adapter as sender. Both are raised before
		/// OnSearchSourceSelected filters the item type, so they fire even for types it later
		/// rejects.
		/// </summary>
		private void HandleItemActivated(object sender, int index, int section, ObjectModel item)
		{
			var handler = SuggestionClicked;
			if (handler != null) {
				handler(sender, new SearchSuggestionsEventArgs(SEARCH_LOCATION, search_view.Query, item, index));
			}

			// Launch the page for the current artist
			var handler2 = InitialArtistBySearchSelected;
			if (handler2 != null)
				handler2(sender, new SpotlightArtistSelectedEventArgs(item.ObjectKey));

			OnSearchSourceSelected(this, index, section, item);
		}

		/// <summary>
		/// Submitting only reports a search page load and hides the keyboard; nothing is selected
		/// until a suggestion is tapped.
		/// </summary>
		private void HandleQueryTextSubmit(object sender, SearchView.QueryTextSubmitEventArgs e)
		{
			var handler = SearchPageLoad;
			if (handler != null) {
				handler(sender, new SearchEventArgs(SEARCH_LOCATION, e.Query));
			}

			// Dismiss keyboard
			search_view.TryDismissKeyboard ();
		}

		/// <summary>
		/// Any text shows the results child and empty text shows child 0; for example, deleting
		/// "dr" down to "" switches back to child 0.
		/// </summary>
		private void HandleQueryTextChange(object sender, SearchView.QueryTextChangeEventArgs e)
		{
			Text = e.NewText;
			var handler = TextChanged;
			if (handler != null) {
				handler(sender, new SearchEventArgs (SEARCH_LOCATION, Text));
			}

			suggestions_search_results_switcher.DisplayedChild = string.IsNullOrEmpty (Text) ? 0 : 1;
		}

		/// <summary>
		/// On focus the results child is shown, an example hint appears and the text is
		/// left-aligned. On focus loss child 0 returns, the unfocused strings are restored, the
		/// text is centred and cleared.
		/// </summary>
		private void HandleSearchFocusChange(object sender, View.FocusChangeEventArgs e)
		{
			if (e.HasFocus) {
				suggestions_search_results_switcher.DisplayedChild = 1;
				search_view.QueryHint = ShouldShowNewOnBoardingScreen ? 
					Vernacular.Catalog.GetString("e.g. Pop, Drake, Maroon 5", "Placeholder is examples of a genre and artists to search for") : 
					Vernacular.Catalog.GetString("Artist Name", "Placeholder indicates what the user can search for");
				search_text_field.Gravity = GravityFlags.Left | GravityFlags.CenterVertical;
			} else {
				suggestions_search_results_switcher.DisplayedChild = 0;
				SetOnBoardingStrings ();
				search_text_field.Gravity = GravityFlags.Center;
				search_text_field.Text = string.Empty;
			}
		}

		/// <summary>
		/// SearchCanceled carries the query as it was before clearing. ClearFocus then triggers the
		/// focus-loss branch of HandleSearchFocusChange, which restores the hint and gravity.
		/// </summary>
		private void HandleClose(object sender, EventArgs e)
		{
			var handler = SearchCanceled;
			if (handler != null) {
				handler(sender, new SearchEventArgs(SEARCH_LOCATION, search_view.Query));
			}

			// This line is required to maintain the correct listview height when the search input is
			// successfully dismissed
			search_text_field.Text = string.Empty;
			search_text_field.ClearFocus ();
			search_view.TryDismissKeyboard ();
		}

		/// <summary>
		/// A null current user counts as false, which selects the older onboarding strings and
		/// fewer search result types.
		/// </summary>
		private bool ShouldShowNewOnBoardingScreen {
			get {
				return Syroza.Selbevio.Session.CurrentUser != null && Syroza.Selbevio.Session.CurrentUser.CanShowNewOnboardingScreen;			
			}
		}

		#endregion ISearchSuggestionsView

		#region IListView<KeyedListItem>

		/// <summary>
		/// These explicit interface members forward to the base class members of the same name.
		/// </summary>
		event ListLoadHandler IListView<KeyedListItem>.LoadActivated 
		{
			add { LoadActivated += value; }
			remove { LoadActivated -= value; }
		}

		event EventHandler IListView<KeyedListItem>.GoOnlineActivated
		{
			add { GoOnlineActivated += value; }
			remove { GoOnlineActivated -= value; }
		}

		bool IListView<KeyedListItem>.ShowScrollLoadingIndicator 
		{ 
			get { return ShowScrollLoadingIndicator; }
			set { ShowScrollLoadingIndicator = value; }
		}
		
		bool IListView<KeyedListItem>.ShowDragLoadingIndicator 
		{
			get { return ShowDragLoadingIndicator; }
			set { ShowDragLoadingIndicator = value; }
		}

		void IListView<KeyedListItem>.SetEmptyText(string primary, string secondary)
		{
			SetEmptyText(primary, secondary);
		}

		void IListView<KeyedListItem>.SetErrorText(string primary, bool can_retry, bool can_go_online) 
		{
			SetErrorText(primary, can_retry, can_go_online);
		}
			
		void IListView<KeyedListItem>.EnableDragRefresh()
		{
			EnableDragRefresh();
		}

		void IListView<KeyedListItem>.DisableDragRefresh()
		{
			DisableDragRefresh();
		}
		
		void IListView<KeyedListItem>.SetScrollLoadIndicatorEnabled(bool enabled)
		{
			SetScrollLoadIndicatorEnabled(enabled);
		}

		#endregion IListView<KeyedListItem>

		/// <summary>
		/// Feeds the onboarding carousel from the list it is given. A null list counts as zero
		/// items, and an index at or past Count yields KeyedListItem.Empty instead of throwing.
		/// </summary>
		private class KeyedListItemAdapter : BaseListAdapter<KeyedListItem, GridListItemView>
		{
			private int item_side_padding;
			private int item_tease_amount;
			private IList<KeyedListItem> list_items;

			/// <summary>
			/// Both dimensions are read once, in pixels, from resources that can differ on tablets.
			/// </summary>
			public KeyedListItemAdapter(Context context, IList<KeyedListItem> items) : base(context)
			{
				list_items = items;
				// Load tablet aware values
				item_tease_amount = context.Resources.GetDimensionPixelSize (Resource.Dimension.tasteday_spotlight_grid_item_tease_amount);
				item_side_padding = context.Resources.GetDimensionPixelSize (Resource.Dimension.spotlight_grid_item_side_padding);
			}

			public override int Count 
			{ 
				get { return list_items != null ? list_items.Count : 0; }
			}

			public override KeyedListItem this[int index] 
			{ 
				get { return list_items != null && index < list_items.Count ? list_items[index] : KeyedListItem.Empty; }
			}
			
			protected override GridListItemView CreateView(int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
			{
				return new GridListItemView(Context, activated_listener, action_activated_listener);
			}
			
			/// <summary>
			/// Every cell gets the same menu-button icon beside its primary text, no top padding
			/// and no background.
			/// </summary>
			protected override void PopulateView(KeyedListItem model, GridListItemView view)
			{
				view.SetText(model.PrimaryText, model.SecondaryText, null);
				int drawable_id = Resource.Drawable.tasteday_more_artists_menu_button;
			
				view.SetPrimaryTextIcon (drawable_id, 0, 0, 0);
				view.SetImageUri (model.IconUri);

				var info = view.Tag as ListItemPositionInfo;
				if (info != null) {
					// Only the last cell gets a right margin of half the side padding; with 5
					// items and 16px padding, position 4 gets an 8px margin.
					if (info.PositionInList == (Count - 1)) {
						view.SetContainerMarginRight (item_side_padding / 2);
					}
					view.SetContainerPaddingRight (0);
				}
				else {
					view.SetContainerPaddingRight (0);
				}
				
				view.SetContainerBackground(null);
				view.SetContainerPaddingTop(0);

				// Calculate the cell width to be wide enough to show the next item "tease",
				// but not wider than the width allotted to the list
				view.CellWidth -= item_tease_amount;
			}
		}
	}
}
