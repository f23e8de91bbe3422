/*
 * Provides a base list screen that hosts an AbsListView inside a ViewFlipper and exposes list
 * events through IListView. The ViewFlipper's displayed child stands for the ListViewState.
 * CreateView finds and wires the views and DestroyView unwires them. The Adapter setter
 * unsubscribes and destroys the old adapter and attaches loading footers for the new one.
 * Scrolling to the bottom, swipe refresh, the reload menu item and the retry button all end in
 * RaiseLoadActivated, with a load type and an index. A megaphone banner handler and any
 * personalized-radio header views the subclass creates are also driven from here.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Content;
using Hyena;
using SwipeToRefresh.Widget;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.UI;

namespace Selbevio.Android.Fragments
{
	public abstract class BaseListFragment<TAdapter, TModel, TView> : BaseContextMenuFragment, IListView<TModel>, AbsListView.IOnScrollListener, IPersonalizedRadioView, IMegaphoneView
		where TAdapter : BaseListAdapter<TModel, TView>
		where TView : View {

		private const string TAG = "BaseListFragment";

		/// <summary>
		/// Its displayed child index equals the int value of ListViewState, which the State
		/// property relies on.
		/// </summary>
		protected ViewFlipper flipper;

		/// <summary>
		/// Two separate loading views are inflated because an Android view can have only one
		/// parent. One is the footer for HeaderGridView and the other for ListView.
		/// </summary>
		protected View grid_loading_indicator;
		protected View list_loading_indicator;

		private ViewGroup empty_list_container;
		private ImageView empty_image;
		private TextView empty_primary_textview;
		private TextView empty_secondary_textview;
		private TextView error_primary_textview;
		private Button retry_button;
		private Button go_online_button;
		private SwipeRefreshLayout swipe_refresh_layout;

		/// <summary>
		/// Holds every header view made by CreatePersonalizedRadioView. Event add/remove and text
		/// or visibility changes reach only views already in the list, so views created after a
		/// subscription do not get earlier handlers.
		/// </summary>
		private List<ListItemView> personlized_radio_views = new List<ListItemView>();
		private SlideOverMegaphoneHandler megaphone;
		/// <summary>
		/// Total item count at the last scroll-triggered load. With 20 items, reaching the bottom
		/// raises one ScrollLoad and stores 20. Further scroll events at the bottom do nothing
		/// until the count changes, for example to 40.
		/// </summary>
		private int previous_total_item_scroll_count;
		private AbsListView adapter_view;
		/// <summary>
		/// Updated only when State actually changes, and read by ReloadOnOrientationChange.
		/// </summary>
		private ListViewState last_state;
		private bool is_showing_scroll_load_indicator;

		protected BaseListFragment ()
			: base ()
		{
		}

		protected bool IsViewScrolling { get; private set; }
		protected DateTime LastViewScrollTime { get; private set; }

		protected virtual int ListLayout {
			get { return Resource.Layout.list_container; }
		}
		
		protected AbsListView AdapterView {
			get { return adapter_view; }
			set {
				// The old view's listener is removed and Adapter is set to null while adapter_view
				// still points to the old view, so the old adapter is unsubscribed and destroyed
				// first.
				if (adapter_view != null) {
					adapter_view.SetOnScrollListener (null);
					Adapter = null;
				}

				if (value != null) {
					value.SetOnScrollListener (this);

					var list_view = value as ListView;

					if (list_view != null) {
						// Lets focusable child views inside rows receive focus.
						list_view.ItemsCanFocus = true;
					}
				}

				// Called before the field is assigned, so inside the hook AdapterView still
				// returns the previous view. Passing null also reaches the hook.
				ModifyAdapterView (value);
				adapter_view = value;
			}
		}

		public virtual TAdapter Adapter {
			get {
				// Adding header or footer views makes the list wrap the real adapter, so the
				// wrapped adapter is returned. The result is null when the adapter is not a
				// TAdapter.
				var wrapper = AdapterView.Adapter as IWrapperListAdapter;
				return (wrapper == null ? AdapterView.Adapter : wrapper.WrappedAdapter) as TAdapter;
			}
			set {
				var old = Adapter;
		        
				if (old != null) {
					// The subclass hook runs before the adapter's own OnDestroy, while the adapter
					// is still intact.
					OnDestroyAdapter (old);
					old.OnDestroy ();
				}

				if (value != null) {
					OnCreateAdapter (value);

					if (grid_loading_indicator != null && AdapterView is HeaderGridView) {
						var grid = (HeaderGridView)AdapterView;

						// A footer is added only when none exist, so setting adapters repeatedly
						// does not stack loading indicators.
						if (grid.FooterViewsCount == 0) {
							grid.AddFooterView (grid_loading_indicator, null, false);
						}
					}

					if (list_loading_indicator != null && AdapterView is ListView) {
						var list = (ListView)AdapterView;

						if (list.FooterViewsCount == 0) {
							list.AddFooterView (list_loading_indicator);
						}
					}
				}

				// Extra footers are added after the loading footer and before the adapter is
				// assigned.
				OnAddExtraFooters ();
				AdapterView.Adapter = value;
			}
		}

		public virtual ListViewState State {
			get { return (ListViewState)flipper.DisplayedChild; }
			set {
				// Setting the current state again changes nothing and leaves last_state untouched.
				if ((int)value != flipper.DisplayedChild) {
					flipper.DisplayedChild = (int)value;
					last_state = value;
				}
			}
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// Inflation uses a clone of the inflater tied to SelbevioTheme, so the list views get
			// that theme whatever the activity's theme is.
			var themed = new ContextThemeWrapper (Activity, Resource.Style.SelbevioTheme);
			var inflater_cloned = inflater.CloneInContext (themed);

			var root = inflater_cloned.Inflate (ListLayout, container, false);

			// Inflated without a parent because they are attached later as footers.
			grid_loading_indicator = inflater_cloned.Inflate (Resource.Layout.list_item_loading, null);
			list_loading_indicator = inflater_cloned.Inflate (Resource.Layout.list_item_loading, null);

			AdapterView = root.FindViewById<AbsListView> (Resource.Id.list);
			flipper = root.FindViewById<ViewFlipper> (Resource.Id.list_flipper);

			empty_list_container = root.FindViewById<ViewGroup> (Resource.Id.empty_list_text_container);
			empty_image = root.FindViewById<ImageView> (Resource.Id.empty_list_image);
			empty_primary_textview = root.FindViewById<TextView> (Resource.Id.empty_list_text_primary);
			empty_secondary_textview = root.FindViewById<TextView> (Resource.Id.empty_list_text_secondary);

			error_primary_textview = root.FindViewById<TextView> (Resource.Id.error_list_text_primary);
			retry_button = root.FindViewById<Button> (Resource.Id.error_list_retry_button);
			go_online_button = root.FindViewById<Button> (Resource.Id.error_list_go_online_button);

			swipe_refresh_layout = root.FindViewById<SwipeRefreshLayout> (Resource.Id.swipe_refresh_layout);

			if (swipe_refresh_layout != null) {
				swipe_refresh_layout.Refresh += OnRefresh;

				swipe_refresh_layout
					.SetActionBarSwipeIndicatorLayout (Resource.Layout.layout_swipe_to_refresh,
						Resource.Id.actionbar_swipe_indicator);

				swipe_refresh_layout
					.SetColorScheme (Resource.Color.swipe_refresh_color1,
						Resource.Color.swipe_refresh_color2,
						Resource.Color.swipe_refresh_color3,
						Resource.Color.swipe_refresh_color4);

				swipe_refresh_layout.SetActionBarSwipeIndicatorText (Resource.String.swipe_refresh_text);
				swipe_refresh_layout.SetActionBarSwipeIndicatorRefreshingText (Resource.String.swipe_refresh_refreshing_text);
				// Swipe refresh starts disabled until EnableDragRefresh is called.
				swipe_refresh_layout.Enabled = false;
			}

			if (retry_button != null) {
				retry_button.Click += retry_button_Click;
			}

			if (go_online_button != null) {
				go_online_button.Click += go_online_button_Click;
			}

			return root;
		}

		protected override void DestroyView ()
		{
			// Runs while AdapterView is still set, so the current adapter is unsubscribed and
			// destroyed before the view references are cleared.
			Adapter = null;

			if (retry_button != null) {
				retry_button.Click -= retry_button_Click;
			}

			if (go_online_button != null) {
				go_online_button.Click -= go_online_button_Click;
			}

			if (AdapterView != null) {
				AdapterView.SetOnScrollListener (null);
			}

			AdapterView = null;
			flipper = null;
			grid_loading_indicator = null;
			list_loading_indicator = null;
			empty_primary_textview = null;
			empty_secondary_textview = null;
			error_primary_textview = null;
			retry_button = null;
			go_online_button = null;

			if (swipe_refresh_layout != null) {
				swipe_refresh_layout.Refresh -= OnRefresh;
				swipe_refresh_layout = null;
			}
		}

		protected virtual void OnCreateAdapter (TAdapter adapter)
		{
			adapter.ItemActivated += adapter_ItemActivated;
			adapter.ItemActionActivated += adapter_ItemActionActivated;
		}

		protected virtual void OnDestroyAdapter (TAdapter adapter)
		{
			adapter.ItemActivated -= adapter_ItemActivated;
			adapter.ItemActionActivated -= adapter_ItemActionActivated;
		}

		protected virtual void OnAddExtraFooters ()
		{
		}

		protected virtual void ModifyAdapterView (AbsListView adapterView)
		{
		}

		protected sealed override void OnReloadPressed (IMenuItem item)
		{
			// A reload press is ignored while the swipe refresh spinner is showing, so a second
			// refresh does not start.
			if (ShowDragLoadingIndicator)
				return;

			RaiseLoadActivated (ListLoadType.Refresh);
		}

		public override void OnSideNavOpen ()
		{
			ShowDragLoadingIndicator = false;
		}

		public void Reload (IMenuItem menuItem)
		{
			OnReloadPressed (menuItem);
		}

		// Allow children fragments to specify what position of the list is used to determine the "END" of list,
		// and need to load more items.
		protected virtual int GetScrollLoadIndex (AbsListView view)
		{
			// Counts only the real adapter's items, not headers or footers: 20 items give index 19
			// and an empty adapter gives -1.
			if (view.Adapter is IWrapperListAdapter)
				return ((IWrapperListAdapter)view.Adapter).WrappedAdapter.Count - 1;

			return view.Adapter.Count - 1;
		}

		protected void SetEmptyTopPadding (int topPaddingResId)
		{
			if (empty_list_container != null) {
				var padding = Resources.GetDimensionPixelSize (topPaddingResId);

				empty_list_container.SetPadding (0, padding, 0, 0);
			}
		}

		protected void SetEmptyImage (int imageResId)
		{
			if (empty_image != null) {
				empty_image.SetImageResource (imageResId);
			}
		}

		public override bool ReloadOnOrientationChange {
			// After an error state, the fragment asks to reload on rotation whatever the base
			// class decides.
			get { return last_state == ListViewState.Error ? true : base.ReloadOnOrientationChange; }
		}

		protected virtual void adapter_ItemActivated (object sender, int index, int section, TModel item)
		{
			var handler = ItemActivated;

			if (handler != null)
				handler (this, index, section, item);
		}

		protected virtual void adapter_ItemActionActivated (object sender, int index, int section, TModel item, object userData)
		{
			var handler = ItemActionActivated;

			if (handler != null) {
				handler (this, index, section, item, userData);
			}
		}

		protected virtual void RaiseLoadActivated (ListLoadType type, int index = 0)
		{
			var handler = LoadActivated;
			
			if (handler != null) {
				handler (this, type, index);
			}
		}

		private void retry_button_Click (object sender, EventArgs e)
		{
			RaiseLoadActivated (ListLoadType.Refresh);
		}

		private void go_online_button_Click (object sender, EventArgs e)
		{
			var handler = GoOnlineActivated;
			
			if (handler != null) {
				handler (this, EventArgs.Empty);
			}
		}

		public virtual event Action<object, int, int, TModel> ItemActivated;

		public virtual event Action<object, int, int, TModel, object> ItemActionActivated;

		public event ListLoadHandler LoadActivated;

		public event EventHandler GoOnlineActivated;

		public bool ShowDragLoadingIndicator {
			get {
				// False when the layout is missing.
				return swipe_refresh_layout != null && swipe_refresh_layout.Refreshing;
			}
			set {
				// Setting this before the view exists, or after it is detached, does nothing.
				if (swipe_refresh_layout == null || Activity == null) {
					return;
				}

				swipe_refresh_layout.Refreshing = value;
			}
		}

		public bool ShowScrollLoadingIndicator {
			get { return is_showing_scroll_load_indicator; }
			set {
				// Only a real change toggles the views, and both footers are updated whichever one
				// is attached.
				if (value != is_showing_scroll_load_indicator) {
					is_showing_scroll_load_indicator = value;

					if (grid_loading_indicator != null) {
						grid_loading_indicator.SetBoolAsViewState(value, ViewStates.Invisible);
					}

					if (list_loading_indicator != null) {
						list_loading_indicator.SetBoolAsViewState(value, ViewStates.Invisible);
					}
				}
			}
		}

		public void SetScrollLoadIndicatorEnabled (bool enabled)
		{
			var list = AdapterView as ListView;

			// Applies only to a ListView, and the loading footer is added only when the list has
			// no footer yet.
			if (enabled && list != null && list.FooterViewsCount == 0) {
				list.AddFooterView (list_loading_indicator);
			}
			else if (!enabled && list != null) {
				list.RemoveFooterView (list_loading_indicator);
			}
		}

		public void SetEmptyText (string primary, string secondary)
		{
			if (empty_primary_textview != null) {
				empty_primary_textview.Text = primary;
			}

			if (empty_secondary_textview != null) {
				empty_secondary_textview.Text = secondary;
			}
		}

		public void SetErrorText (string primary, bool can_retry, bool can_go_online)
		{
			if (error_primary_textview != null) {
				error_primary_textview.Text = primary;
			}

			if (retry_button != null) {
				// Gone removes hidden buttons from the layout entirely.
				retry_button.Visibility = can_retry ? ViewStates.Visible : ViewStates.Gone;
			}

			if (go_online_button != null) {
				go_online_button.Visibility = can_go_online ? ViewStates.Visible : ViewStates.Gone;
			}
		}

		public void EnableDragRefresh ()
		{
			if (swipe_refresh_layout != null) {
				swipe_refresh_layout.Enabled = true;
			}
		}

		public void DisableDragRefresh ()
		{
			if (swipe_refresh_layout != null) {
				swipe_refresh_layout.Enabled = false;
			}
		}

		/// <summary>
		/// Clearing the stored count lets the next time the bottom is reached trigger a load again,
		/// even if the total has not changed.
		/// </summary>
		protected void ResetScrollCount ()
		{
			previous_total_item_scroll_count = 0;
		}

		protected void ResetScrollState ()
		{
			IsViewScrolling = false;
			// MinValue marks that no scroll has ever finished.
			LastViewScrollTime = DateTime.MinValue;
		}

		public virtual void OnScroll (AbsListView view, int firstVisibleItem, int visibleItemCount, int totalItemCount)
		{
			// Fired when scrolled and the "last" item is now visible. We'll use this event as the trigger to load more stuff.

			if (view.Adapter != null && Syroza.Selbevio.Session.IsSelbevioServiceAccessible) {

				// Hit bottom of Adapter?
				if (firstVisibleItem + visibleItemCount >= totalItemCount &&
					totalItemCount != previous_total_item_scroll_count) {

					// Stored before raising the event, so scroll events that arrive during the
					// load do not raise it again.
					previous_total_item_scroll_count = totalItemCount;

					// Puts the loading footer back if SetScrollLoadIndicatorEnabled(false) removed
					// it.
					if (AdapterView is ListView && ((ListView)AdapterView).FooterViewsCount == 0) {
						((ListView)AdapterView).AddFooterView (list_loading_indicator);
					}

					RaiseLoadActivated (ListLoadType.ScrollLoad, GetScrollLoadIndex(view));
				}
			}

			if (megaphone != null) {
				// The banner gets every scroll event, whether or not a load was triggered.
				megaphone.OnScroll (firstVisibleItem, visibleItemCount, totalItemCount);
			}
		}
		
		public virtual void OnScrollStateChanged (AbsListView view, ScrollState state)
		{
			if (state == ScrollState.Idle) {
				IsViewScrolling = false;
				// Records when scrolling stopped, in UTC.
				LastViewScrollTime = DateTime.UtcNow;
			} else {
				IsViewScrolling = true;
			}

			// Child indexes are relative to the first visible position: with positions 10 to 15
			// visible, children 0 to 5 are visited.
			for (int i = 0; i <= view.LastVisiblePosition - view.FirstVisiblePosition; i++) {
				var v = view.GetChildAt (i);
			
				if (v is ListItemView) {
					((ListItemView)v).SetScrollState (state);
				}
			}
		          
			var unwrapped_adapter = UnwrapAdapter (view.Adapter);

			// Adapters that implement IScrollStateAware also get the state, after unwrapping any
			// header/footer wrapper.
			if (unwrapped_adapter is IScrollStateAware) {
				((IScrollStateAware)unwrapped_adapter).ScrollState = state;
			}

			if (megaphone != null) {
				megaphone.OnScrollStateChanged (state);
			}
		}

		private IListAdapter UnwrapAdapter (IListAdapter adapter)
		{
			if (!(adapter is IWrapperListAdapter))
				return adapter;

			return ((IWrapperListAdapter)adapter).WrappedAdapter;
		}

		public void OnRefresh (object sender, EventArgs args)
		{
			RaiseLoadActivated (ListLoadType.Refresh);
		}
		
		protected void AddMegaphone(AbsListView listView, ViewGroup container)
		{
			if (listView == null || container == null) {
				return;
			}

			// Subscriptions to the banner events made before this call are dropped, because the
			// add accessors do nothing while megaphone is null.
			megaphone = new SlideOverMegaphoneHandler (listView, container);
		}

		// IMegaphoneView

		public event EventHandler DismissBannerActivated {
			add {
				if (megaphone != null)
					megaphone.DismissActivated += value;
			}
			remove {
				if (megaphone != null)
					megaphone.DismissActivated -= value;
			}
		}

		public event EventHandler LearnMoreLinkActivated {
			add {
				if (megaphone != null)
					megaphone.LearnMoreActivated += value;
			}
			remove {
				if (megaphone != null)
					megaphone.LearnMoreActivated -= value;
			}
		}

		public void SetBannerText(string title, string content, string learnMoreButtonText)
		{
			if (megaphone != null) {
				megaphone.SetText(title, content, learnMoreButtonText);
			}
		}

		public void SetBannerVisible(bool visible)
		{
			if (megaphone != null) {
				megaphone.ShowHeader(visible, false);
			}
		}

		public bool IsBannerVisible {
			// Reports false when no megaphone was set up.
			get { return megaphone != null ? megaphone.IsVisible : false; }
		}

		// IPersonalizedRadioView

		protected ListItemView CreatePersonalizedRadioView (bool showBottomBorder = true)
		{
			// Each view is tracked so the station text, visibility and click handlers reach every
			// personalized-radio header.
			var view = new HeaderListItemView (Activity, Resource.Layout.list_item_artwork_header, null, null);
			view.SetBottomBorderVisible (showBottomBorder);
			personlized_radio_views.Add (view);
			return view;
		}

		public void SetStationText (string primary, string secondary)
		{
			personlized_radio_views.ForEach (view => {
				view.SetText (primary, secondary, null);
			});
		}

		protected virtual void OnPersonalizedRadioEnabled (bool enabled)
		{
		}

		public void SetPersonalizedRadioEnabled (bool enabled)
		{
			// Gone hides the headers without leaving an empty gap. The subclass hook runs after
			// every header is updated.
			var visibility = enabled ? ViewStates.Visible : ViewStates.Gone;

			personlized_radio_views.ForEach (view => {
				view.Visibility = visibility;
			});

			OnPersonalizedRadioEnabled (enabled);
		}

		public void SetPersonalizedRadioLoading (bool loading)
		{
			// The loading state is only logged; no view changes.
			Log.Info (TAG, "SetPersonalizedRadioLoading(loading: {0})", loading);
		}

		public event EventHandler PersonalizedRadioActivated {
			add {
				personlized_radio_views.ForEach (view => {
					view.Click += value;
				});
			}
			remove {
				personlized_radio_views.ForEach (view => {
					view.Click -= value;
				});
			}
		}
	}
}
