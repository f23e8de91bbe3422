/*
 * Binds a list of ListItem records to circular item views, reading Count and items straight from
 * the list it was given, so later changes to that list show on the next read.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Syroza.Selbevio.UI;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI.Adapters
{
	public class ArtistsListAdapter : BaseListAdapter<ListItem, CircleListItemView>
	{
		IList<ListItem> list_items;

        public ArtistsListAdapter(Context context, IList<ListItem> listItems)
        	: base(context)
        {
            list_items = listItems;
        }

        protected override CircleListItemView CreateView(int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
        {
			return new CircleListItemView (Context, 
				activated_listener, 
				action_activated_listener);
        }

        protected override void PopulateView(ListItem item, CircleListItemView view)
        {
			view.SetImageUri(item.IconUri);
			// A null secondary text is shown as an empty string; the third text argument is left
			// null.
			view.SetText(item.PrimaryText, item.SecondaryText ?? string.Empty, null);
        }

        public override int Count {
			get { 
				return list_items.Count; 
			}
		}

		public override ListItem this [int index] {
			get {
				return list_items[index];
			}
		}
	}
}
