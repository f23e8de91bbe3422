/*
 * Downloads screen whose layout holds a ViewSwitcher with a grid as its first child and a list as
 * its second. Each of them gets a header holding a "manage downloads" item and a personalized
 * radio view, and only the grid also gets the megaphone. SetCurrentScope moves AdapterView and the
 * switcher together between grid and list. Every manage-downloads item, including the one in the
 * empty layout, is kept in one list, so sync animation, visibility and click handlers reach all of
 * them together.
 */
using System;
using System.Collections.Generic;

using Android.OS;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Util;
using Android.Content.Res;


using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.Util;

namespace Selbevio.Android.Fragments
{
	public class DownloadsFragment : BaseCollectionFragment<ModelListAdapter<ObjectModel, ListItemView>, ObjectModel, ListItemView>, IDownloadsView
	{
		private ViewSwitcher switcher;
		private ListView list;
		private HeaderGridView grid;
		/// <summary>
		/// Collects each manage-downloads item created by AddHeaderViews and by the empty layout,
		/// so the methods below can act on all of them at once.
		/// </summary>
		private List<ListItemView> manage_downloads_views = new List<ListItemView>();

		protected override int ListLayout
		{
			get
			{
				return Resource.Layout.list_no_header;
			}
		}

		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new DownloadsPresenter (this));
		}
			
		protected override View CreateView (LayoutInflater inflater, ViewGroup parent, Bundle onSaveInstanceState)
		{
			var view = base.CreateView (inflater, parent, onSaveInstanceState);
			switcher = view.FindViewById<ViewSwitcher> (Resource.Id.view_switcher);
			list = view.FindViewById<ListView> (Resource.Id.list);
			grid = view.FindViewById<HeaderGridView> (Resource.Id.grid);

			// The grid and the list are each looked up and null-checked, so a layout may lack
			// either one; the megaphone is attached only to the grid.
			if (grid != null) {
				var ml = view.FindViewById<ViewGroup> (Resource.Id.megaphone_layout);
				AddMegaphone (grid, ml);
				// Grid headers show a bottom border; the list header passed false hides it.
				AddHeaderViews (grid, true);
				grid.SetContentPlaceholderBackground (Resource.Color.selbevio_white);
			}

			if (list != null) {
				AddHeaderViews (list, false);
			}

			// The switcher starts on its first child, the grid, which every scope but Artists
			// shows; the list the base class found takes over only when SetCurrentScope switches.
			if (grid != null) {
				AdapterView = grid;
			}
			
			var empty_layout = view.FindViewById<FrameLayout> (Resource.Id.empty_layout);
			if (empty_layout != null) {
				// The empty-state copy is tracked too, so it also follows the sync state and click
				// handlers while the list is empty.
				var header = CreateManageDownloadsHeaderView (true);
				empty_layout.AddView (header);
				manage_downloads_views.Add (header);
			}
			
			SetEmptyImage (Resource.Drawable.empty_list_purchased_icon_2x);
			SetEmptyTopPadding (Resource.Dimension.empty_list_downloads_margin);
			return view;
		}

		protected override void DestroyView ()
		{
			switcher = null;
			base.DestroyView ();
		}

		protected override ModelListAdapter<ObjectModel, ListItemView> CreateAdapter (ListModel<ObjectModel> list)
		{
			// The adapter type follows current_scope at creation time. For Artists that is the
			// artist list adapter, which GetScrollLoadIndex recognises.
			if (ShowGrid) {
				return new DownloadsGridAdapter (Activity, list);
			} else {
				return new BaseCollectionArtistListAdapter (Activity, list);
			}
		}

		public void SetCurrentScope (ScopeAction scope)
		{
			var showGrid = (scope != ScopeAction.Artists);
			// Child 0 is the grid, so a displayed index of 0 means the grid is showing.
			var displayingGrid = (switcher.DisplayedChild == 0);
			
			// The scope is stored even when no switch happens, because ShowGrid reads it for later
			// adapter creation and scroll handling.
			current_scope = scope;
			if (showGrid != displayingGrid) {
				// With two children, NextView is the one ShowNext is about to display, so
				// AdapterView is pointed at it before the switch.
				AdapterView = (switcher.NextView == list) ? list : grid as AbsListView;
				switcher.ShowNext ();
			}
		}

		public void SetSyncing(bool syncing)
		{
			foreach (var downloads_view in manage_downloads_views) {
				var image = downloads_view.ImageView;
				// Items with no image, or with no drawable loaded, are skipped and never show the
				// sync icon.
				if (image == null || (image != null && image.Drawable == null))
					continue;
				if (!syncing)
				    image.ClearAnimation();
				var resource = syncing ? Resource.Drawable.sync : Resource.Drawable.sync_complete;
				image.SetImageResource(resource);
				if(syncing)
				{
					// Each call while syncing loads and starts a new rotation on the sync icon.
					Animation hyperspaceJump = AnimationUtils.LoadAnimation (Activity, Resource.Animation.clockwise_rotation_2s);
					image.StartAnimation(hyperspaceJump);
				}
			}
		}
		
		protected override void OnPersonalizedRadioEnabled (bool enabled)
		{
			// Manage-downloads items are hidden while personalized radio is on, and shown again
			// when it is off.
			ViewStates visibility = enabled ? ViewStates.Gone : ViewStates.Visible;
			manage_downloads_views.ForEach (view => {
				view.Visibility = visibility;
			});
		}

		private void AddHeaderViews(AbsListView listView, bool showBottomBorder)
		{
			// A single vertical header wraps both rows, keeping the manage item above the
			// personalized radio view.
			var headerParent = new LinearLayout (Activity){ Orientation = global::Android.Widget.Orientation.Vertical };
			listView.AddHeaderView(headerParent);

			var manage_downloads = CreateManageDownloadsHeaderView (showBottomBorder);
			headerParent.AddView (manage_downloads);
			manage_downloads_views.Add (manage_downloads);

			var personalized_radio = CreatePersonalizedRadioView (showBottomBorder);
			headerParent.AddView(personalized_radio);
		}
		
		private ListItemView CreateManageDownloadsHeaderView(bool showBottomBorder)
		{
			var headerItem = new HeaderListItemView (Activity, Resource.Layout.downloads_manage);
			headerItem.SetBottomBorderVisible (showBottomBorder);
			headerItem.SetText (SelbevioCatalog.ManageDownloads, null, null);
			return headerItem;
		}

		event EventHandler IDownloadsView.ManageDownloadsActivated
		{
			// A handler reaches only the items already in the list when it is added; items created
			// later do not get it.
			add {
				manage_downloads_views.ForEach (header => {
					header.Click += value;
				});
			}
			
			remove {
				manage_downloads_views.ForEach (header => {
					header.Click -= value;
				});
			}
		}

		public override void OnConfigurationChanged (Configuration config)
		{
			base.OnConfigurationChanged (config);
			// The column count is re-read from resources on rotation whenever the layout has a grid.
			if (grid != null) {
				grid.SetNumColumnsCompat (Resources.GetInteger (Resource.Integer.downloads_album_grid_columns));
			}			
		}
	}
}
