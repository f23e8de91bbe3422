using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;
using Selbevio.Android.UI;
using Selbevio.Android.Util;
using Boolean = System.Boolean;
using Math = System.Math;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Catalog page with an artwork header: in portrait it collapses as the list scrolls; in
	/// landscape the artwork sits in a fixed left pane.
	/// </summary>
	public abstract class BaseCatalogFragment<TAdapter, TModel, TView> : BaseListFragment<TAdapter, TModel, TView>, IBaseCatalogView
		where TAdapter : Selbevio.Android.UI.Adapters.BaseListAdapter<TModel,TView>
		where TView : View {

		protected ScrollState scroll_state;
		protected SlideOverHeaderHandler header_handler;

        AsyncImageView image_view;
		protected View artwork_shield;
		View artwork_container;

		int landscape_image_size;
        DominantColor action_bar_dominant_color;

		// track context button click locations so we have a reasonable anchor view for the resulting Dialog popup
		protected ImageButton play_button;
		protected ImageButton share_button;
		protected ImageButton favorite_button;
		protected ImageButton download_button;
		protected ImageButton more_button;

		protected BaseCatalogFragment()
		{}

		public override Boolean ReloadOnOrientationChange {
			get { return true; }
		}

		protected override int ListLayout {
			// Landscape uses the two-pane catalog layout; portrait keeps the base list layout.
			get { return DeviceHelper.IsLandscape ? Resource.Layout.generic_catalog_page_list : base.ListLayout; }
		}

		/// <summary>
		/// True while the spacer is scrolled by less than its height minus the snap offset.
		/// Example: height 1000, snap offset 200, top -500 gives 500 &lt; 800, so true.
		/// </summary>
		protected Boolean ShouldHideHeader {
			get { 
				// don't ever want to hide header for landscape, ignore call 
				if (DeviceHelper.IsLandscape) {
                    return false;
				}
				var top = Math.Abs (header_handler.ListHeaderSpacer.Top);
				var height = header_handler.ListHeaderSpacer.Height - header_handler.SnapToOffsetFromTop;
				return top < height;
			}
		}

        protected virtual int HeaderLayout {
			get { return Resource.Layout.catalog_header; }
		}

		protected virtual int HeaderMinHeight {
			// Portrait artwork is square, so the header is at least the screen width tall.
			get { return Resources.DisplayMetrics.WidthPixels; }
		}

		protected virtual Single ShieldAlphaShow {
			get { return 1f; }
		}
			
		/// <summary>
		/// Shows or hides the header view.
		/// </summary>
		/// <param name="show">If set to <c>true</c> show.</param>
		protected void ShowHeader(bool show, bool recalculate = false) {
			if (header_handler != null) {
				header_handler.ShowHeader (show, recalculate);
			}
		}

		protected void SnapToContent() {
			if (header_handler != null) {
				header_handler.ScrollToContent ();
			}
		}

		protected void SnapToTop() {
			if (header_handler != null) {
				header_handler.ScrollToTop ();
			}
		}

		protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = base.CreateView(inflater, container, savedInstanceState);
		
#region Header handling
			SetupHeader (view);
#endregion

			// subclasses using portrait controls can directly access these UI elements.
			download_button = view.FindViewById<ImageButton>(Resource.Id.download_button);
			favorite_button = view.FindViewById<ImageButton>(Resource.Id.favorite_button);
			more_button = view.FindViewById<ImageButton>(Resource.Id.more_button);
			play_button = view.FindViewById<ImageButton>(Resource.Id.play_button);
			share_button = view.FindViewById<ImageButton>(Resource.Id.share_button);

			return view;
		}

		/// <summary>
		/// Landscape sizes the artwork from the space left under the action bar; portrait uses the
		/// collapsible header. Either way image_view must be set before the placeholder is applied.
		/// </summary>
		protected virtual void SetupHeader(View view) {
			if (DeviceHelper.IsLandscape) {
				// Falls back to the header view height when the activity cannot report an action
				// bar height.
				int action_bar_height = HeaderView.Height;

				if (Activity is BaseFragmentActivity) {
					action_bar_height = ((BaseFragmentActivity)Activity).ActionBarHeight;
				}

				SetupLandscape (view, action_bar_height);
			} else {
				SetupPortrait (view);
			}

			image_view.SetImageResource (Resource.Drawable.ic_image_placeholder);

			artwork_shield = view.FindViewById(Resource.Id.artwork_shield_view);

			if (artwork_shield != null) {
				var shield_layout = artwork_shield.LayoutParameters;
				// The shield is square and matches the artwork: the landscape size or the screen
				// width.
				int size = DeviceHelper.IsLandscape ? landscape_image_size : Resources.DisplayMetrics.WidthPixels;
				shield_layout.Width = shield_layout.Height = size;
				artwork_shield.LayoutParameters = shield_layout;
			}
		}

		protected virtual void SetupLandscape(View view, int actionBarHeight)
		{
			var left_container = view.FindViewById<ViewStub>(Resource.Id.left_view);
			left_container.LayoutResource = this.HeaderLayout;

			artwork_container = left_container.Inflate();
			image_view = view.FindViewById<AsyncImageView>(Resource.Id.image_view);

			var bottom = Resources.GetDimensionPixelSize(Resource.Dimension.bottom_layout_height);

			var rect = new Rect();
			Activity.Window.DecorView.GetWindowVisibleDisplayFrame(rect);
			// Artwork fills the visible height less the action bar, bottom bar and status area.
			// Example: 1080 high, 168 bar, 150 bottom, 63 top gives 699.
			landscape_image_size = Resources.DisplayMetrics.HeightPixels - (actionBarHeight + bottom + rect.Top);

			image_view.SetMinimumHeight (landscape_image_size);
			image_view.SetMinimumWidth (landscape_image_size);

			if (artwork_container != null) {
				artwork_container.LayoutParameters.Width = landscape_image_size;
				artwork_container.LongClick += OnArtworkLongPress;
			}
		}

		protected virtual void SetupPortrait(View view)
		{
			var layout_view = view.FindViewById<ViewGroup>(Resource.Id.list_layout);
			// The header handler exists only in portrait, which is why every use of it is
			// null-checked.
			header_handler = new SlideOverHeaderHandler (AdapterView, layout_view, HeaderLayout);
            header_handler.FadeToColor = Resources.GetColor (Resource.Color.spotlight_list_background_color);
			header_handler.HeaderView.SetMinimumHeight (HeaderMinHeight);
			image_view = header_handler.HeaderView.FindViewById<AsyncImageView>(Resource.Id.image_view);

			// we need to force the initialization of the image view to the full width here on startup
			// so the screen isn't left half black.  Normally we'd have a hard-coded image size on the layout,
			// but it has to be ludicrously large (to accommodate wide and tall devices alike) so that's
			// a non-starter.  
			image_view.SetMinimumHeight (Resources.DisplayMetrics.WidthPixels);


			// Shown at startup without recalculation.
			header_handler.ShowHeader (true, false);

			header_handler.ListHeaderSpacer.Click += OnArtworkActivated;
			header_handler.ListHeaderSpacer.LongClick += OnArtworkLongPress;
		}

		protected override void DestroyView ()
		{
			if (header_handler != null) {
				header_handler.ListHeaderSpacer.Click -= OnArtworkActivated;
				header_handler.ListHeaderSpacer.LongClick -= OnArtworkLongPress;
			}

			if (artwork_container != null) {
				artwork_container.LongClick -= OnArtworkLongPress;
				artwork_container = null;
			}

			header_handler = null;
			// The image view is released here, so DestroyView requires SetupHeader to have run.
			image_view.KeepImageUri = false;
			image_view.Detach ();
			image_view = null;

			// The adapter is destroyed before the base teardown.
			if (Adapter != null) {
				Adapter.OnDestroy ();
			}

			base.DestroyView ();
		}

        public override void OnResume()
        {
            base.OnResume();
			
			// Reapplies the colour saved by SetDominantColor, since OnPause resets the bar.
			if (HeaderView != null && action_bar_dominant_color != null) {
                HeaderView.SetDominantColor(action_bar_dominant_color);
            }
        }

        public override void OnPause()
        {
            base.OnPause();
			
			if (HeaderView != null) {
                HeaderView.ResetBarColor();
            }
        }

		public override void OnScroll (AbsListView view, Int32 firstVisibleItem, Int32 visibleItemCount, Int32 totalItemCount)
		{
			base.OnScroll (view, firstVisibleItem, visibleItemCount, totalItemCount);

			if (header_handler != null) {
				header_handler.OnScroll(firstVisibleItem, visibleItemCount, totalItemCount);
			}
		}

		public override void OnScrollStateChanged (AbsListView view, ScrollState state)
		{
			base.OnScrollStateChanged (view, state);
			scroll_state = state;

			if (header_handler != null) {
				header_handler.OnScrollStateChanged (state);
			}
		}

        public override Boolean OnOptionsItemSelected (IMenuItem item)
		{
			// Item id 0 is consumed so the base handler does not act on it.
			if (item.ItemId == 0) {
                // Android 4.1.x a bug where actionbar bar padding item gets passed to fragment.  This causes issues for us
                // because it means we call finish on the underlying activity just because the user taps a little to the
                // right of the back arrow/app icon, but not directly on it.  Return true as if the item is handled, no-op.
                return true;
            }
			
			return base.OnOptionsItemSelected (item);
		}

		/// <summary>
		/// Tapping the spacer collapses the header to the content.
		/// </summary>
		void OnArtworkActivated(object sender, EventArgs args) {
			// Handles the case of tapping the title bar in a stickied state (e.g. header is collapsed)
			if (header_handler != null) {
				header_handler.ScrollToContent();
			}
		}

		void OnArtworkLongPress(object sender, View.LongClickEventArgs args) {
			var click = HeaderActionActivated;

			if (click != null) {
				click (sender, args);
			}
		}

		/// <summary>
		/// Requests a square image sized to the artwork area, only for a new uri.
		/// </summary>
		public virtual void SetHeaderImageUri(Uri uri) {
			// This is arguably misleading...we always want to load an image, but we want to request a particular size
			// so we only do it if the incoming uri differs from the current one to ensure we don't request it 
			// between each call from the base presenter's UpdateViewModel implementation.
			if (image_view.Uri != uri) {
				int size = DeviceHelper.IsLandscape ? landscape_image_size : Resources.DisplayMetrics.WidthPixels;
				image_view.LoadUriFromImageStore (uri, size, size);
			}
		}

		public virtual void SetHeaderText(string primaryText, string secondaryText) {
			SetActionBarText (primaryText, secondaryText);
		}

		public virtual void SetActionBarText(string primaryText, string secondaryText) {
			if(HeaderView != null) {
				((IHeaderView)HeaderView).Title = primaryText;
				((IHeaderView)HeaderView).Subtitle = secondaryText;
			}
		}

		public event EventHandler<global::Util.EventArgs<int>> ItemActivated;
		public event EventHandler HeaderActionActivated;

		public void ShowContextMenu(Source source, int index, object userData) {
			ShowSourceMenu (source, index, userData);
		}

		/// <summary>
		/// A null colour is ignored and keeps the last one; the kept colour is reapplied on resume.
		/// </summary>
		public virtual void SetDominantColor(DominantColor dominantColor)
		{
            if (dominantColor != null) {
				action_bar_dominant_color = dominantColor;
                HeaderView.SetDominantColor(dominantColor);
            }
		}
	}
}
