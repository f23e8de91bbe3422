/*
 * Shows one navigation entry: a text label, a circular icon loaded from a URI, and an indicator
 * marking the selected entry. Every constructor inflates the same layout into this view and caches
 * the child views, so the properties and setters work right after construction.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Android.Util;
using Android.Graphics.Drawables;
using Android.Runtime;

namespace Selbevio.Android.UI
{
    /// <summary>
    /// A view that displays information about a navigation item
    /// </summary>
    class NavigationItemView : RelativeLayout
    {
        public NavigationItemView (Context context) : base (context)
        {
            LoadLayout (context);
        }

        public NavigationItemView (Context context, IAttributeSet attrs) : base (context, attrs)
        {
            LoadLayout (context);
        }

        public NavigationItemView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
            LoadLayout (context);
        }

        public TextView TextView { get; private set; }
        public CircleAsyncImageView IconView { get; private set; }

        ImageView selected_indicator;

        void LoadLayout (Context context)
        {
            // Inflates with this view as the parent, so the layout's children become this view's
            // children and FindViewById finds them here.
            LayoutInflater.From (context).Inflate (Resource.Layout.view_navigation_item, this, true);
            TextView = FindViewById<TextView> (Resource.Id.navigation_item_text);
            IconView = FindViewById<CircleAsyncImageView> (Resource.Id.navigation_item_icon);
            selected_indicator = FindViewById<ImageView> (Resource.Id.navigation_item_indicator);
        }

        public void SetHighlighted (bool isHighlighted)
        {
            // Invisible rather than Gone, so the indicator keeps its space and the text does not
            // shift when the selection changes.
            selected_indicator.Visibility = isHighlighted ? ViewStates.Visible : ViewStates.Invisible;
        }

        public void SetUserIconUri (Uri uri)
        {
            var len = Context.Resources.GetDimensionPixelSize (Resource.Dimension.navigation_item_icon);
            var radius = Context.Resources.GetDimensionPixelSize (Resource.Dimension.navigation_item_icon_radius);
            // Shows the track placeholder until the image store delivers the icon, passing the
            // icon size and corner radius in pixels.
            IconView.SetImageResource (Resource.Drawable.album_placeholder_track);
            IconView.LoadUriFromImageStore (uri, len, radius);
        }
    }
}
