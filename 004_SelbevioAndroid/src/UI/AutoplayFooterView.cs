/*
 * A footer row for the player list that shows whether AutoPlay is on. After the view is built,
 * InitializeResources finds its status TextView. SetAutoPlayStatus then swaps that view's
 * localized label and trailing icon.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.Data;


namespace Selbevio.Android.UI
{
    public class AutoplayFooterView : PlayerListItemView
    {
        TextView autoplay_status;

        /// <summary>
        /// This constructor inflates the autoplay_footer layout and passes null for both click
        /// listeners, so the base gets no row or action handlers.
        /// </summary>
        public AutoplayFooterView(Context context) : base(context, Resource.Layout.autoplay_footer, null, null) {
            InitializeResources ();
        }

        public AutoplayFooterView(Context context, IAttributeSet attrs) : base(context, attrs) {
            InitializeResources ();
        }

        public AutoplayFooterView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            InitializeResources ();
        }

        void InitializeResources () {
            // The lookup runs after the base constructor has built the view. Every constructor
            // calls it, so autoplay_status is set before SetAutoPlayStatus can use it.
            autoplay_status = FindViewById <TextView> (Resource.Id.autoplay_status);
        }

        public void SetAutoPlayStatus (bool isOn) {
            // The label strings come from Vernacular.Catalog, so they follow the app's
            // localization.
            autoplay_status.Text = isOn ? Vernacular.Catalog.GetString ("AutoPlay On") : Vernacular.Catalog.GetString ("AutoPlay Off");
            var compoundDrawable = isOn ? Resource.Drawable.ic_action_on : Resource.Drawable.ic_action_off;
            // The four arguments are the left, top, right and bottom drawables. Zero means no
            // drawable, so only the right-hand icon is set.
            autoplay_status.SetCompoundDrawablesWithIntrinsicBounds (0, 0, compoundDrawable, 0);
        }
   }
}
