/*
 * Turns Spotlight stories into cards. GetItemViewType and CreateView both go through
 * GetSpotlightViewType, which tries the story's CardType before its Template, so a recycled view
 * always has the card class its row needs. PopulateView fills the header, then the content, and
 * raises ListItemSeen the first time a story is shown. Taps inside a card come back with the
 * story's position, and CardTypeAt looks up the card type from it before the adapter's own events
 * are raised. Scroll state set through IScrollStateAware reaches the callback only when it crosses
 * between idle and moving.
 */
using System;
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI.Adapters {
	/// <summary>
	/// The Spotlight feed: one story card a row, its view chosen from the story's card type and
	/// template. Card events are passed on with the story's card type and position. It keeps a copy
	/// of the list it is given: the presenter appends to its own list and hands the new page on too.
	/// </summary>
	public class SpotlightListAdapter : BaseListAdapter<SpotlightListItem, SpotlightListItemView>, IScrollStateAware {
		/// <summary>
		/// Positions in all raised events index this list; UpdateList replaces it and
		/// AddRangeToList appends to it.
		/// </summary>
		List<SpotlightListItem> list_items;
		/// <summary>
		/// May be null, in which case scroll changes are only stored.
		/// </summary>
		readonly Action<bool> is_scrolling_changed;

		/// <summary>
		/// ListItemActivated and ListItemActionActivated come from taps inside a card's content,
		/// and ListItemSeen comes from PopulateView. ListItemFollowActionActivated comes only from
		/// branded cards, and SearchActivated and TasteProfileActivated only from keep-listening
		/// cards.
		/// </summary>
		public event EventHandler<SpotlightContentEventArgs> ListItemActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemActionActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemFollowActionActivated;
		public event EventHandler<SpotlightListItemEventArgs> ListItemHeaderActivated;
		public event EventHandler<SpotlightContentEventArgs> ListItemSeen;
		public event EventHandler<SpotlightContentEventArgs> SearchActivated;
		public event EventHandler<SpotlightContentEventArgs> TasteProfileActivated;

		public SpotlightListAdapter (Activity activity, List<SpotlightListItem> items, Action<bool> isScrollingChanged)
			: base (activity)
		{
			// A null list becomes empty. The copy keeps the rows fixed until UpdateList or
			// AddRangeToList is called, while the story objects themselves are shared with the
			// caller.
			list_items = new List<SpotlightListItem> (items ?? new List<SpotlightListItem> ());
			is_scrolling_changed = isScrollingChanged;
		}

		/// <summary>
		/// The name on the keep-listening card's own-station button; read when that card is made.
		/// </summary>
		public string UserStationName { get; set; }

		ScrollState IScrollStateAware.ScrollState {
			get { return ScrollState; }
			set {
				// Idle to TouchScroll reports true, TouchScroll to Fling reports nothing because
				// both are moving, and Fling to Idle reports false.
				var was_scrolling = ScrollState != ScrollState.Idle;
				ScrollState = value;
				if (is_scrolling_changed != null && was_scrolling != (value != ScrollState.Idle)) {
					is_scrolling_changed (value != ScrollState.Idle);
				}
			}
		}

		public void UpdateList (List<SpotlightListItem> items)
		{
			list_items = new List<SpotlightListItem> (items ?? new List<SpotlightListItem> ());
			NotifyDataSetChanged ();
		}

		public void AddRangeToList (List<SpotlightListItem> items)
		{
			// Unlike UpdateList, a null range is not turned into an empty one: List.AddRange
			// throws ArgumentNullException.
			list_items.AddRange (items);
			NotifyDataSetChanged ();
		}

		public override int Count {
			get { return list_items.Count; }
		}

		public override SpotlightListItem this [int position] {
			get { return position >= 0 && position < list_items.Count ? list_items [position] : null; }
		}

		public override int ViewTypeCount {
			// One view type per SpotlightViewType value plus two: ViewTypeCount - 2 for branded
			// cards and ViewTypeCount - 1 for explore-more cards. The enum's values must run from
			// 0 without gaps, so that the cast in GetItemViewType stays below the first extra
			// type.
			get { return Enum.GetValues (typeof (SpotlightViewType)).Length + 2; }
		}

		/// <summary>
		/// The branded and explore-more cards are variants of the singlet and grid cards with
		/// their own view classes, so they get view types of their own.
		/// </summary>
		public override int GetItemViewType (int position)
		{
			var item = this [position];
			var type = (int)GetSpotlightViewType (item);
			// This check runs after GetSpotlightViewType, so these two card types replace the
			// Singlet and GridView types they map to there; a null item keeps Unsupported.
			if (item != null && item.CardType == "branded_recommendation") {
				return ViewTypeCount - 2;
			} else if (item != null && item.CardType == "explore_more_stations") {
				return ViewTypeCount - 1;
			}
			return type;
		}

		static SpotlightViewType GetSpotlightViewType (SpotlightListItem item)
		{
			if (item == null) {
				return SpotlightViewType.Unsupported;
			}

			// CardType wins over Template: a keep_listening story with a grid template still gets
			// the keep-listening card.
			switch (item.CardType) {
			case "keep_listening":
				return SpotlightViewType.KeepListening;
			case "follow_people":
				return SpotlightViewType.EducationFollow;
			case "branded_recommendation":
				return SpotlightViewType.Singlet;
			case "explore_more_stations":
				return SpotlightViewType.GridView;
			}

			switch (item.Template) {
			case "singlet":
			case "prompt_singlet":
				return SpotlightViewType.Singlet;
			case "grid":
				return SpotlightViewType.GridView;
			case "list":
				return SpotlightViewType.ListView;
			case "carousel_large":
				return SpotlightViewType.HorizontalListLarge;
			default:
				// Any other story still has content to show; the small carousel holds any kind.
				return SpotlightViewType.HorizontalListSmall;
			}
		}

		protected override SpotlightListItemView CreateView (int position, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener)
		{
			var item = this [position];
			// Only the list and follow-education cards take this row count.
			var list_display_count = Context.Resources.GetInteger (Resource.Integer.spotlight_listview_template_item_display_count);
			SpotlightListItemView view;

			// Uses the same mapping as GetItemViewType, and the CardType checks in the GridView
			// and Singlet cases give the two extra types their own classes. A null item is
			// Unsupported and falls to the default carousel.
			switch (GetSpotlightViewType (item)) {
			case SpotlightViewType.HorizontalListLarge:
				view = new SpotlightCarouselStory (Context, OnContentItemActivated, OnContentItemActionActivated, position, CarouselItemSize.Large);
				break;
			case SpotlightViewType.GridView:
				view = item.CardType == "explore_more_stations"
					? new SpotlightExploreMoreStationsStory (Context, OnContentItemActivated, OnContentItemActionActivated, position)
					: new SpotlightEmbeddedGridViewStory (Context, OnContentItemActivated, OnContentItemActionActivated, position);
				break;
			case SpotlightViewType.ListView:
				view = new SpotlightEmbeddedListViewStory (Context, OnContentItemActivated, OnContentItemActionActivated, position, list_display_count);
				break;
			case SpotlightViewType.Singlet:
				if (item.CardType == "branded_recommendation") {
					var branded = new SpotlightBrandedStory (Context, OnContentItemActivated, OnContentItemActionActivated, position);
					// Avatar taps go through OnHeaderActivated, so they are raised as
					// ListItemHeaderActivated just like header taps.
					branded.AvatarClicked += OnHeaderActivated;
					branded.FollowActionActivated += (s, e) => Raise (ListItemFollowActionActivated, e);
					view = branded;
				} else {
					view = new SpotlightSingletStory (Context, OnContentItemActivated, OnContentItemActionActivated, position);
				}
				break;
			case SpotlightViewType.KeepListening:
				var keep_listening = new SpotlightKeepListeningStory (Context, OnContentItemActivated, OnContentItemActionActivated, position);
				// Read only when the card is made, so a later change to UserStationName does not
				// reach cards already created.
				keep_listening.UserStationName = UserStationName;
				keep_listening.TasteProfileActivated += (s, e) => Raise (TasteProfileActivated, e);
				keep_listening.SearchActivated += (s, e) => Raise (SearchActivated, e);
				view = keep_listening;
				break;
			case SpotlightViewType.EducationFollow:
				view = new SpotlightFollowingEducationStory (Context, OnContentItemActivated, OnContentItemActionActivated, position, list_display_count);
				break;
			default:
				view = new SpotlightCarouselStory (Context, OnContentItemActivated, OnContentItemActionActivated, position, CarouselItemSize.MatchGridView);
				break;
			}

			view.HeaderActivated += OnHeaderActivated;
			return view;
		}

		protected override void PopulateView (SpotlightListItem model, SpotlightListItemView view)
		{
			view.SetHeader (model);
			view.SetItem (model);

			// A story counts as seen the first time its card is shown.
			if (!model.HasBeenSeen) {
				model.HasBeenSeen = true;
				// The seen flag lives on the story object, so a story passed again through
				// UpdateList is not reported twice. The event carries its first content item, or
				// null when it has none.
				var position = list_items.IndexOf (model);
				var first = model.Content != null && model.Content.Count > 0 ? model.Content [0] : null;
				Raise (ListItemSeen, new SpotlightContentEventArgs (first, model.CardType, position));
			}
		}

		void OnContentItemActivated (object sender, int storyPosition, int section, SpotlightContentItem item)
		{
			// The tapped content item travels with the card type and position of its story; the
			// section is not passed on.
			Raise (ListItemActivated, new SpotlightContentEventArgs (item, CardTypeAt (storyPosition), storyPosition));
		}

		void OnContentItemActionActivated (object sender, int storyPosition, int section, SpotlightContentItem item, object userData)
		{
			Raise (ListItemActionActivated, new SpotlightContentEventArgs (item, CardTypeAt (storyPosition), storyPosition));
		}

		void OnHeaderActivated (object sender, SpotlightListItemEventArgs args)
		{
			var handler = ListItemHeaderActivated;
			// A header tap on a card that has no story set yet is dropped.
			if (handler != null && args.ListItem != null) {
				handler (this, args);
			}
		}

		string CardTypeAt (int storyPosition)
		{
			var item = this [storyPosition];
			return item != null ? item.CardType : null;
		}

		void Raise (EventHandler<SpotlightContentEventArgs> handler, SpotlightContentEventArgs args)
		{
			// Taking the handler as an argument means the null check and the call see the same
			// delegate.
			if (handler != null) {
				handler (this, args);
			}
		}
	}
}
