/*
 * Adapts a list of items to circular avatar views: Count and the indexer make a null list look
 * empty, CreateView builds each view with the current layout resource, and PopulateView copies the
 * item's three texts and its icon uri into the view.
 */
using System.Collections.Generic;

using Android.App;
using Android.Views;

using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
	/// <summary>
	/// Avatars of a station's recent listeners, drawn with the layout set in LayoutResource.
	/// A null list is treated as empty.
	/// </summary>
	public class RecentListenersListItemAdapter : BaseListAdapter<ListItem, ListItemView> {
		readonly IList<ListItem> list_items;

		public RecentListenersListItemAdapter (Activity activity, IList<ListItem> items) : base (activity)
		{
			list_items = items;
			// This is the default layout; setting LayoutResource later affects only views created
			// afterwards.
			LayoutResource = Resource.Layout.list_item;
		}

		public int LayoutResource { get; set; }

		public override int Count {
			get { return list_items != null ? list_items.Count : 0; }
		}

		/// <summary>
		/// A position at or past the end yields null instead of throwing.
		/// </summary>
		public override ListItem this [int position] {
			get { return list_items != null && position < list_items.Count ? list_items [position] : null; }
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener)
		{
			return new CircleListItemView (Context, LayoutResource, activatedListener, actionActivatedListener);
		}

		protected override void PopulateView (ListItem model, ListItemView view)
		{
			view.SetText (model.PrimaryText, model.SecondaryText, model.TertiaryText);
			view.SetImageUri (model.IconUri);
		}
	}
}
