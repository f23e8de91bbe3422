/*
 * Grid item view for seeds that differs from GridListItemView only in its layout: constructors
 * called from code default to grid_item_view_seed, and HeaderLayoutId returns that same layout.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;

namespace Selbevio.Android.UI
{
    public class SeedGridListItemView : GridListItemView
    {
        public SeedGridListItemView (Context context, int resource, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener) : base(context, resource, activated_listener, action_activated_listener)
        {
        }

        public SeedGridListItemView (Context context, View.IOnClickListener activated_listener = null, View.IOnClickListener action_activated_listener = null) : this(context, Resource.Layout.grid_item_view_seed, activated_listener, action_activated_listener)
        {
        }

        /// <summary>
        /// The attribute-set constructors, used when inflating from XML, take no layout id and go
        /// straight to the base class's attribute constructor.
        /// </summary>
        public SeedGridListItemView (Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        public SeedGridListItemView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
        {
        }

        protected override int HeaderLayoutId
        {
            get { return Resource.Layout.grid_item_view_seed; }
        }
    }
}
