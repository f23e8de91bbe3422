/*
 * Drives two presenters from one fragment. UnlockTasteProfilePresenter runs the slot list and the
 * status area, and SearchSuggestionsPresenter, limited to artists, runs the search row. The search
 * row (search_container) is handed to UnlockTasteProfileAdapter as its row 0. Picking a suggestion
 * raises SuggestionClicked and then ArtistActivated with the artist's key. Status texts for each
 * state are sent ahead of time and stored, and SetUnlockState later applies the stored set for the
 * new state. The artists live in artist_items, which is handed to the adapter again after each
 * change.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Util;
using SearchView = Android.Support.V7.Widget.SearchView;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Unlocks the personalized station: the user picks favorite artists through the artist search
	/// in the list's first row; the other rows are the picked artists (with a remove action) and
	/// the empty slots. The status area under the header follows the unlock state.
	/// </summary>
	public class UnlockTasteProfileFragment : BaseCatalogFragment<UnlockTasteProfileAdapter, UnlockTasteProfileAdapter.TasteProfileListItem, UnlockListItemView>, IUnlockTasteProfileView, ISearchSuggestionsView
	{
		/// <summary>
		/// This location tag goes with every search event raised from this screen.
		/// </summary>
		const string SEARCH_LOCATION = "unlock";

		ViewGroup search_container;
		SearchView search_view;
		ListView search_results_listview;
		View status_view;
		TextView status_primary;
		TextView status_secondary;
		Button status_button;
		Button status_secondary_button;
		/// <summary>
		/// Remembered so the primary status button knows which event to raise.
		/// </summary>
		UnlockState unlock_state;
		/// <summary>
		/// Outlives adapter creation, so items that arrive before SetUnlockCount builds the adapter
		/// are handed over then.
		/// </summary>
		readonly List<ListItem> artist_items = new List<ListItem> ();

		public UnlockTasteProfileFragment ()
		{
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new UnlockTasteProfilePresenter (this));
			// The type array limits suggestions to artists.
			AddPresenter (() => new SearchSuggestionsPresenter (this, new [] { "Artist" }, true));
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = base.CreateView (inflater, container, savedInstanceState);

			// Inflated with a null root because the adapter shows it as a row; it is not attached
			// to container.
			search_container = (ViewGroup)inflater.Inflate (Resource.Layout.unlock_search_list, null);
			search_view = search_container.FindViewById<SearchView> (Resource.Id.searchView1);
			search_results_listview = search_container.FindViewById<ListView> (Resource.Id.search_results_listview);
			search_view.QueryTextChange += HandleQueryTextChange;
			search_view.QueryTextSubmit += HandleQueryTextSubmit;

			status_view = inflater.Inflate (Resource.Layout.unlock_taste_profile_list_header, null);
			status_primary = status_view.FindViewById<TextView> (Resource.Id.primary_text);
			status_secondary = status_view.FindViewById<TextView> (Resource.Id.secondary_text);
			status_button = status_view.FindViewById<Button> (Resource.Id.primary_button);
			status_secondary_button = status_view.FindViewById<Button> (Resource.Id.secondary_action);
			status_button.Click += OnStatusButtonClick;
			status_secondary_button.Click += OnStatusSecondaryButtonClick;
			var list = AdapterView as ListView;
			if (list != null)
				list.AddHeaderView (status_view, null, false);

			// Drops items from an earlier view; the presenter refills the list through
			// SetListItems.
			artist_items.Clear ();
			return view;
		}

		protected override void DestroyView ()
		{
			search_view.QueryTextChange -= HandleQueryTextChange;
			search_view.QueryTextSubmit -= HandleQueryTextSubmit;
			status_button.Click -= OnStatusButtonClick;
			status_secondary_button.Click -= OnStatusSecondaryButtonClick;
			// The current suggestions adapter is unhooked and destroyed here, the same way
			// SetSuggestions handles one it replaces.
			var suggestions = search_results_listview.Adapter as ArtistSearchSuggestionsAdapter;
			if (suggestions != null) {
				suggestions.ItemActivated -= OnSuggestionActivated;
				suggestions.OnDestroy ();
			}
			search_container = null;
			search_view = null;
			search_results_listview = null;
			status_view = null;
			status_primary = status_secondary = null;
			status_button = status_secondary_button = null;
			base.DestroyView ();
		}

		// Row 0 of the adapter is the search, so slot indices start at row 1.
		protected override void adapter_ItemActivated (object sender, int index, int section, UnlockTasteProfileAdapter.TasteProfileListItem item)
		{
			base.adapter_ItemActivated (sender, index, section, item);
			var handler = slot_activated;
			// Row 0 is the search and raises nothing; row 3, for example, reports slot 2.
			if (handler != null && index > 0)
				handler (this, new EventArgs<int> (index - 1));
		}

		protected override void adapter_ItemActionActivated (object sender, int index, int section, UnlockTasteProfileAdapter.TasteProfileListItem item, object userData)
		{
			base.adapter_ItemActionActivated (sender, index, section, item, userData);
			var handler = RemoveActivated;
			// Rows that are not artists raise nothing; an artist in row 1 reports slot 0.
			if (handler != null && item.Type == UnlockTasteProfileAdapter.TasteProfileListItemType.Artist)
				handler (this, new EventArgs<int> (index - 1));
		}

		void OnStatusButtonClick (object sender, EventArgs args)
		{
			// In Error, the button raises TryAgainActivated; in every other state, it raises
			// NavigateActivated.
			var handler = unlock_state == UnlockState.Error ? TryAgainActivated : NavigateActivated;
			if (handler != null)
				handler (this, EventArgs.Empty);
		}

		void OnStatusSecondaryButtonClick (object sender, EventArgs args)
		{
			var handler = ChangeActivated;
			if (handler != null)
				handler (this, EventArgs.Empty);
		}

		static void SetText (TextView view, string text)
		{
			view.Text = text;
			// A null or empty text hides the view and its space. Button derives from TextView, so
			// the two status buttons go through here as well.
			view.Visibility = string.IsNullOrEmpty (text) ? ViewStates.Gone : ViewStates.Visible;
		}

		#region IUnlockTasteProfileView

		/// <summary>
		/// Backs the explicitly implemented IBaseCatalogView.ItemActivated, so
		/// adapter_ItemActivated can raise it with the slot index it computes.
		/// </summary>
		EventHandler<EventArgs<int>> slot_activated;

		event EventHandler<EventArgs<int>> IBaseCatalogView.ItemActivated {
			add { slot_activated += value; }
			remove { slot_activated -= value; }
		}

		public event EventHandler<EventArgs<int>> RemoveActivated;

		public event EventHandler<EventArgs<string>> ArtistActivated;

		public event EventHandler NavigateActivated;

		public event EventHandler ChangeActivated;

		public event EventHandler TryAgainActivated;

		public void SetUnlockCount (int unlockCount)
		{
			// The first call builds the adapter with search_container as its search row and the
			// current artist_items; later calls only change the count.
			if (Adapter == null) {
				Adapter = new UnlockTasteProfileAdapter (Activity, unlockCount, search_container, 0, 0);
				Adapter.ArtistListItems = artist_items;
			} else {
				Adapter.UpdateUnlockCount (unlockCount);
			}
			State = ListViewState.Loaded;
		}

		// The status area's texts in each state (its two texts and two buttons; null hides one).
		readonly Dictionary<UnlockState, string []> status_texts = new Dictionary<UnlockState, string []> ();

		public void SetUnlockState (UnlockState state)
		{
			unlock_state = state;
			string [] texts;
			// A state with no stored texts gets four nulls, which hides all four views.
			if (!status_texts.TryGetValue (state, out texts))
				texts = new string [4];
			// In the Locked state, the whole status area is hidden.
			status_view.Visibility = state == UnlockState.Locked ? ViewStates.Gone : ViewStates.Visible;
			SetText (status_primary, texts [0]);
			SetText (status_secondary, texts [1]);
			SetText (status_button, texts [2]);
			SetText (status_secondary_button, texts [3]);
		}

		public void SetCreatingStationText (string text)
		{
			// Creating shows only the primary text, with both buttons hidden. Like the other text
			// setters, this only stores the texts; the views change on the next SetUnlockState for
			// that state.
			status_texts [UnlockState.Creating] = new [] { text, null, null, null };
		}

		public void SetStationReadyText (string primaryText, string secondaryText, string navigateText, string changeText)
		{
			// The four entries fill primary text, secondary text, the navigate button and the
			// change button, in that order.
			status_texts [UnlockState.Unlocked] = new [] { primaryText, secondaryText, navigateText, changeText };
		}

		public void SetErrorText (string errorText, string tryAgainTitle)
		{
			// Error shows the message and a try-again button, which OnStatusButtonClick maps to
			// TryAgainActivated.
			status_texts [UnlockState.Error] = new [] { errorText, null, tryAgainTitle, null };
		}

		public void StartSearch ()
		{
			search_view.RequestFocus ();
		}

		public void SetListItems (IList<ListItem> listItems)
		{
			artist_items.Clear ();
			// The list is refilled in place and given to the adapter again, so it picks up the
			// change.
			artist_items.AddRange (listItems);
			if (Adapter != null)
				Adapter.ArtistListItems = artist_items;
		}

		public void AddRangeToList (IList<ListItem> listItems)
		{
			// Appends to the current items: 3 shown plus 2 new gives 5.
			artist_items.AddRange (listItems);
			if (Adapter != null)
				Adapter.ArtistListItems = artist_items;
		}

		#endregion

		#region ISearchSuggestionsView

		/// <summary>
		/// Updated on every query text change.
		/// </summary>
		public string Text { get; set; }

		public event EventHandler<SearchEventArgs> TextChanged;
		public event EventHandler<SearchEventArgs> ListSearchInvoked;
		public event EventHandler<SearchEventArgs> SearchCanceled;
		public event EventHandler<SearchSuggestionsEventArgs> SuggestionClicked;
		public event EventHandler<SearchEventArgs> SearchPageLoad;

		public void SetSuggestions (ListModel<ObjectModel> suggestions)
		{
			// The old adapter is unhooked and destroyed first, so only the latest result set keeps
			// a handler on OnSuggestionActivated.
			var old = search_results_listview.Adapter as ArtistSearchSuggestionsAdapter;
			if (old != null) {
				old.ItemActivated -= OnSuggestionActivated;
				old.OnDestroy ();
			}
			var adapter = new ArtistSearchSuggestionsAdapter (Activity, suggestions);
			adapter.ItemActivated += OnSuggestionActivated;
			search_results_listview.Adapter = adapter;
		}

		void OnSuggestionActivated (object sender, int index, int section, ObjectModel item)
		{
			var clicked = SuggestionClicked;
			if (clicked != null)
				clicked (sender, new SearchSuggestionsEventArgs (SEARCH_LOCATION, search_view.Query, item, index));

			var handler = ArtistActivated;
			if (handler != null)
				handler (this, new EventArgs<string> (item.ObjectKey.ToString ()));
		}

		void HandleQueryTextChange (object sender, SearchView.QueryTextChangeEventArgs e)
		{
			Text = e.NewText;
			var handler = TextChanged;
			if (handler != null)
				handler (sender, new SearchEventArgs (SEARCH_LOCATION, Text));
		}

		void HandleQueryTextSubmit (object sender, SearchView.QueryTextSubmitEventArgs e)
		{
			var handler = SearchPageLoad;
			// Submitting a query raises SearchPageLoad with the submitted text, while edits raise
			// TextChanged.
			if (handler != null)
				handler (sender, new SearchEventArgs (SEARCH_LOCATION, e.Query));
		}

		#endregion
	}
}
