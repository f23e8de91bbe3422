/*
 * Player source list item that flags itself as a header view in all three constructors and
 * supplies player_source_list_item_view as its header layout; the programmatic constructor also
 * hands that layout, both click listeners and true to ListItemView.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Extensions;

namespace Selbevio.Android.UI
{
	public class PlayerSourceListItemView : ListItemView
	{

		public PlayerSourceListItemView (Context context, View.IOnClickListener activated_listener = null, View.IOnClickListener action_activated_listener = null) :
            base (context, Resource.Layout.player_source_list_item_view, activated_listener, action_activated_listener, true)
		{
            
            // Set after the base constructor has run, so code in ListItemView's constructor still
            // sees the field's earlier value.
            this.is_header_view = true;
		}

		public PlayerSourceListItemView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
            this.is_header_view = true;
		}

        public PlayerSourceListItemView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            this.is_header_view = true;
        }

        protected override int HeaderLayoutId {
            get { return Resource.Layout.player_source_list_item_view; }
        }
    }
}
