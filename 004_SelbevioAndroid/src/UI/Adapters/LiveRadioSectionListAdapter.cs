/*
 * Lays out a live-radio screen as a sectioned list: each LiveRadioSection becomes a group with one
 * header row and a content row. A group takes up rows only after ShowLiveRadioSection marks it
 * visible. Row positions are mapped to groups by walking the groups in order and subtracting the
 * row count of each visible group. Headers get their own view type, one past the section types.
 * Content rows use views that are built once and then reused. Touches on the horizontal lists, and
 * seek-bar tracking, report horizontal scrolling through the callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Android.Views;
using Android.Widget;
using Android.Util;

namespace Selbevio.Android.UI.Adapters {
	public class LiveRadioSectionListAdapter : BaseListAdapter<LiveRadioSectionListAdapter.LiveRadioGroup, View>, SeekBar.IOnSeekBarChangeListener {

		/// <summary>
		/// Count is the number of content rows, set to 1 in BuildGroups; a visible group takes
		/// Count + 1 rows, counting its header, and a hidden group takes none.
		/// </summary>
		public class LiveRadioGroup {
			public string Title;
			public Syroza.Selbevio.UI.LiveRadioSectionType SectionType;
			public int Count;
			public bool Visible;
		}

		private IList<LiveRadioGroup> section_groups;

		/// <summary>
		/// Equal to the number of names in the section-type enum, so it is the last of the
		/// ViewTypeCount types.
		/// </summary>
		private readonly int header_view_type;

		/// <summary>
		/// The platform short animation time, used for every header and section height animation.
		/// </summary>
		private int show_view_animation_duration;

		private int section_header_height;

		/// <summary>
		/// The click handlers last attached to the related-stations grid are stored so they can be
		/// detached when the grid is reused or destroyed.
		/// </summary>
		private Action<object, int, int, Syroza.Selbevio.UI.ListItem> related_stations_item_activated;
		private Action<object, int, int, Syroza.Selbevio.UI.ListItem, object> related_stations_item_action_activated;
		private RelatedStationsGridView related_stations_item;


		private Action<bool> horizontal_scroll_callback;


		public LiveRadioSectionListAdapter (global::Android.Content.Context context, IList<Syroza.Selbevio.UI.LiveRadioSection> liveRadioSections, Action<bool> horizontalScrollCallback) : base(context)
		{
			horizontal_scroll_callback = horizontalScrollCallback;

			// The platform short animation time is read once here and used for every height
			// animation this adapter starts.
			show_view_animation_duration = context.Resources.GetInteger (global::Android.Resource.Integer.ConfigShortAnimTime);
			header_view_type = Enum.GetNames (typeof(Syroza.Selbevio.UI.LiveRadioSectionType)).Length;
			BuildGroups (liveRadioSections);
		}

		private HorizontalList recent_listeners_item;
		/// <summary>
		/// Built on first access and reused afterwards. Its height starts at 0, so the row is
		/// collapsed until its height is animated in CreateView.
		/// </summary>
		public HorizontalList RecentListenersItem {
			get {
				if (recent_listeners_item == null) {
					recent_listeners_item = new HorizontalList (Context);
					recent_listeners_item.SetBackgroundResource (Resource.Color.D0D0D0);
					recent_listeners_item.AnyTouch += OnRecentListenersAnyTouch;
					recent_listeners_item.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0);
				}
				return recent_listeners_item;
			}
		}

		private HorizontalList recently_played_tracks_item;
		public HorizontalList RecentlyPlayedTracksItem {
			get {
				// The margin is read on every access but only applied when the view is first
				// built: top padding gets the full size and bottom padding half, so 16px gives 16
				// above and 8 below.
				var size = Context.Resources.GetDimensionPixelSize (Resource.Dimension.GridTrackMarginBottom);
				if (recently_played_tracks_item == null) {
					recently_played_tracks_item = new HorizontalList (Context);
					recently_played_tracks_item.SetBackgroundResource (Resource.Color.D0D0D0);
					// The same touch handler as the recent-listeners list, so either strip reports
					// horizontal scrolling.
					recently_played_tracks_item.AnyTouch += OnRecentListenersAnyTouch;
					recently_played_tracks_item.SetPadding (0, size, 0, size / 2);
					recently_played_tracks_item.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0);
				}
				return recently_played_tracks_item;
			}
		}

		private TextView about_this_live_station_view;
		/// <summary>
		/// Built once as a multi-line, centered text view with wrap-content height, and measured
		/// straight away.
		/// </summary>
		public TextView AboutThisLiveStationView {
			get {
				if (about_this_live_station_view == null) {
					about_this_live_station_view = new TextView (Context);
					SetInThisStationPadding (about_this_live_station_view);
					about_this_live_station_view.SetSingleLine (false);
					about_this_live_station_view.SetTextColor (Context.Resources.GetColor (Resource.Color.AAAAAA));
					about_this_live_station_view.SetTextSize (global::Android.Util.ComplexUnitType.Sp, 12);
					about_this_live_station_view.Gravity = GravityFlags.Center;
					about_this_live_station_view.SetBackgroundResource (Resource.Color.D0D0D0);
					about_this_live_station_view.SetLineSpacing (Context.Resources.GetDimensionPixelSize (Resource.Dimension.ThreePixles), 1f);
					about_this_live_station_view.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					about_this_live_station_view.MeasureSelf (MeasureSpecMode.Unspecified, MeasureSpecMode.Unspecified, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				}
				return about_this_live_station_view;
			}
		}

		private ViewProfileView view_profile_view;
		/// <summary>
		/// Built once with a zero-height layout and measured at creation.
		/// </summary>
		public ViewProfileView ViewProfileItem {
			get {
				if (view_profile_view == null) {
					view_profile_view = new ViewProfileView (Context);
					view_profile_view.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0);
					view_profile_view.MeasureSelf (MeasureSpecMode.Unspecified, MeasureSpecMode.Unspecified, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				}
				return view_profile_view;
			}
		}

		/// <summary>
		/// Every section starts hidden with one content row, so Count is 0 until
		/// ShowLiveRadioSection is called.
		/// </summary>
		private void BuildGroups (IList<Syroza.Selbevio.UI.LiveRadioSection> liveRadioSections) {
			section_groups = new List<LiveRadioGroup> (liveRadioSections.Count);
			foreach (var section in liveRadioSections) {
				section_groups.Add(new LiveRadioGroup () {
					Title = section.Title,
					SectionType = section.Type,
					Count = 1
				});
			}
		}

		/// <summary>
		/// Walks the groups, subtracting the row count of each visible group. With two visible
		/// groups of one row each, positions 0–1 map to the first group and 2–3 to the second. A
		/// position past the end returns null.
		/// </summary>
		private LiveRadioGroup GetGroup (int position) {
			foreach (var group in section_groups) {
				var total_group_size = group.Visible ? group.Count + 1 : 0;
				if (position < total_group_size) {
					return group;		
				}
				position -= total_group_size;
			}
			return null;
		}

		/// <summary>
		/// Returns the first group of that type, or null when none matches.
		/// </summary>
		private LiveRadioGroup GetGroupForSectionType (Syroza.Selbevio.UI.LiveRadioSectionType type) {
			foreach (var group in section_groups) {
				if (group.SectionType == type) {
					return group;
				}
			}
			return null;
		}
		/// <summary>
		/// When the grid is reused, the old handlers are detached before the new ones are attached,
		/// so repeated calls do not stack handlers. The new handlers are stored for
		/// DestroyRelatedStations.
		/// </summary>
		public void SetRelatedStations (IList<Syroza.Selbevio.UI.ListItem> liveRadios, Action<object, int, int, Syroza.Selbevio.UI.ListItem> itemClicked, Action<object, int, int, Syroza.Selbevio.UI.ListItem, object> itemActionClicked) {
			if (related_stations_item != null) {
				related_stations_item.ItemActivated -= related_stations_item_activated;
				related_stations_item.ItemActionActivated -= related_stations_item_action_activated;
				related_stations_item.SetListItems (liveRadios);
			} else {
				related_stations_item = new RelatedStationsGridView (Context, liveRadios, 2);
				related_stations_item.SetBackgroundResource (Resource.Color.D0D0D0);
			}

			related_stations_item.ItemActivated += itemClicked;
			related_stations_item_activated = itemClicked;
			related_stations_item.ItemActionActivated += itemActionClicked;
			related_stations_item_action_activated = itemActionClicked;
		}

		/// <summary>
		/// Detaches the stored handlers and releases the grid's images. The field is then cleared,
		/// so the next SetRelatedStations call builds a fresh grid.
		/// </summary>
		public void DestroyRelatedStations () {
			if (related_stations_item != null) {
				related_stations_item.ItemActivated -= related_stations_item_activated;
				related_stations_item.ItemActionActivated -= related_stations_item_action_activated;
				related_stations_item.KeepImageUri (false);
				related_stations_item.OnDestroy ();
				related_stations_item = null;
			}
		}

		/// <summary>
		/// Only the section types with a lazily built view map here; any other type gives null, so
		/// ShowLiveRadioSection skips the measuring step for it.
		/// </summary>
		private View GetViewForSectionType (Syroza.Selbevio.UI.LiveRadioSectionType type) {
			switch (type) {
			case (Syroza.Selbevio.UI.LiveRadioSectionType.RecentlyPlayed):
				return RecentlyPlayedTracksItem;
			case (Syroza.Selbevio.UI.LiveRadioSectionType.RecentListeners):
				return RecentListenersItem;
			case (Syroza.Selbevio.UI.LiveRadioSectionType.ViewProfileView):
				return ViewProfileItem;
			case (Syroza.Selbevio.UI.LiveRadioSectionType.AboutThisLiveStation):
				return AboutThisLiveStationView;
			default:
				return null;
			}
		}

		/// <summary>
		/// Marks the group visible so Count and the position mapping include its rows. The
		/// section's view is measured before the list is told to refresh.
		/// </summary>
		public void ShowLiveRadioSection (Syroza.Selbevio.UI.LiveRadioSectionType type) {
			var group = GetGroupForSectionType (type);
			group.Visible = true;
			var view = GetViewForSectionType (type);
			if (view != null) {
				view.MeasureSelf (MeasureSpecMode.Unspecified, MeasureSpecMode.Unspecified, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
			}

			NotifyDataSetChanged ();
		}

		/// <summary>
		/// A position that reaches 0 at the start of a group is a header. Otherwise the row takes
		/// its group's section type as its view type. For example, with two visible groups,
		/// position 2 is 0 when the second group is checked, so it is a header.
		/// </summary>
		public override int GetItemViewType (int position) {
			foreach (var group in section_groups) {
				if (position == 0) {
					return header_view_type;
				}

				var total_group_size = group.Visible ? group.Count + 1 : 0;
				if (position < total_group_size) {
					return (int)group.SectionType;		
				}

				position -= total_group_size;
			}

			return base.GetItemViewType (position);
		}

		/// <summary>
		/// One view type per section-type name, plus one for headers.
		/// </summary>
		public override int ViewTypeCount {
			get { return Enum.GetNames (typeof(Syroza.Selbevio.UI.LiveRadioSectionType)).Length + 1; }
		}

		public override int Count {
			get { return section_groups.Sum ((group) => group.Visible ? group.Count + 1 : 0); }
		}

		public override LiveRadioGroup this[int index] {
			get { return GetGroup (index); }
		}

		public override bool AreAllItemsEnabled () {
			return false;
		}

		/// <summary>
		/// Headers cannot be selected; this is also why AreAllItemsEnabled returns false.
		/// </summary>
		public override bool IsEnabled (int position) {
			return !(GetItemViewType (position) == header_view_type);
		}

		public override View GetView (int position, View convertView, ViewGroup parent) {
			if (GetItemViewType(position) == header_view_type) {
				// The header height animation runs only for a newly created header, so recycled
				// headers are not animated again.
				bool animate_header = convertView == null;
				var header_view = convertView as ListSectionHeaderView ?? new ListSectionHeaderView (Context, visibilityOfSectionActionButton: 0);
				var group = GetGroup (position);
				if (group != null) {
					header_view.Title = group.Title;
				}

				if (animate_header) {
					header_view.MeasureSelf (MeasureSpecMode.Unspecified, MeasureSpecMode.Unspecified, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
					header_view.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.MatchParent, 0);
					// A Gone header animates to height 0; otherwise it grows from 1 pixel to its
					// measured height.
					section_header_height = header_view.Visibility == ViewStates.Gone ? 0 : header_view.MeasuredHeight;
					header_view.AnimateHeight(1, section_header_height, show_view_animation_duration);
				}

				return header_view;
			}

			// Content rows are left to the base adapter, which this class supplies with CreateView
			// and PopulateView.
			return base.GetView (position, convertView, parent);
		}

		/// <summary>
		/// The row's view type is cast back to the section type. Each special section returns its
		/// single shared view, and the related-stations section returns the grid built by
		/// SetRelatedStations.
		/// </summary>
		protected override View CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener) {
			var view_type = (Syroza.Selbevio.UI.LiveRadioSectionType)GetItemViewType (position);
			switch (view_type) {
			case Syroza.Selbevio.UI.LiveRadioSectionType.RelatedStations:
				return related_stations_item;

			case Syroza.Selbevio.UI.LiveRadioSectionType.RecentListeners:
				// The list is measured so that MeasuredHeight is available as the target of its
				// expand animation.
				RecentListenersItem.MeasureSelf (MeasureSpecMode.Unspecified, MeasureSpecMode.Unspecified, ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
				RecentListenersItem.AnimateHeight (1, RecentListenersItem.MeasuredHeight, show_view_animation_duration);
				return RecentListenersItem;

			case Syroza.Selbevio.UI.LiveRadioSectionType.RecentlyPlayed:
				return RecentlyPlayedTracksItem;

			case Syroza.Selbevio.UI.LiveRadioSectionType.AboutThisLiveStation:
				return AboutThisLiveStationView;

			case Syroza.Selbevio.UI.LiveRadioSectionType.ViewProfileView:
				return ViewProfileItem;

			default:
				return new ListItemView (Context, null, null);
			}
		}

		/// <summary>
		/// The special sections need no per-row binding here, because their content is set on their
		/// shared views. Only the default case casts to ListItemView and writes a placeholder
		/// label.
		/// </summary>
		protected override void PopulateView (LiveRadioGroup model, View view) {
			switch (model.SectionType) {
			case Syroza.Selbevio.UI.LiveRadioSectionType.RelatedStations:
				break;

			case Syroza.Selbevio.UI.LiveRadioSectionType.RecentListeners:
				break;

			case Syroza.Selbevio.UI.LiveRadioSectionType.RecentlyPlayed:
				break;

			case Syroza.Selbevio.UI.LiveRadioSectionType.AboutThisLiveStation:
				break;

			case Syroza.Selbevio.UI.LiveRadioSectionType.ViewProfileView:
				break;

			default:
				var list_view = view as ListItemView;
				list_view.SetText (model.Title + " - Content", null, null);
				break;
			}
		}

		private void SetInThisStationPadding (View view) {
			var top_padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.TwentyPixels);
			var bottom_padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.TenPixels);
			var left_padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.FifteenPixels);
			var right_padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.EighteenPixels);
			view.SetPadding (left_padding, top_padding, right_padding, bottom_padding);
		}

		/// <summary>
		/// Releases the related-stations grid and both horizontal lists, detaching their touch
		/// handlers and image views. Clearing the fields means the getters would build new lists if
		/// they were used again.
		/// </summary>
		public override void OnDestroy() {
			DestroyRelatedStations ();

			if (recent_listeners_item != null) {
				recent_listeners_item.AnyTouch -= OnRecentListenersAnyTouch;
				recent_listeners_item.KeepImageUri (false);
				recent_listeners_item.DetachAllAsyncImageViews ();
				recent_listeners_item = null;
			}

			if (recently_played_tracks_item != null) {
				recently_played_tracks_item.AnyTouch -= OnRecentListenersAnyTouch;
				recently_played_tracks_item.KeepImageUri (false);
				recently_played_tracks_item.DetachAllAsyncImageViews ();
				recently_played_tracks_item = null;
			}

			base.OnDestroy ();
		}

		public void OnProgressChanged (SeekBar seekBar, int progress, bool fromUser) {
			// Do nothing
		}

		/// <summary>
		/// Seek-bar tracking reports horizontal scrolling with the same signals as the touch
		/// handler: true when tracking starts, false when it stops.
		/// </summary>
		public void OnStartTrackingTouch (SeekBar seekBar) {
			if (horizontal_scroll_callback != null) {
				horizontal_scroll_callback (true);
			}
		}

		public void OnStopTrackingTouch (SeekBar seekBar) {
			if (horizontal_scroll_callback != null) {
				horizontal_scroll_callback (false);
			}
		}

		/// <summary>
		/// Down and Move report that horizontal scrolling is under way; Up and Cancel report that
		/// it has ended. Other actions are ignored.
		/// </summary>
		private void OnRecentListenersAnyTouch (object sender, View.TouchEventArgs args) {
			var motion_event = args.Event;
			switch (motion_event.ActionMasked) {
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				if (horizontal_scroll_callback != null) {
					horizontal_scroll_callback (false);
				}
				break;

			case MotionEventActions.Down:
			case MotionEventActions.Move:
				if (horizontal_scroll_callback != null) {
					horizontal_scroll_callback (true);
				}
				break;
			}
		}
	}
}
