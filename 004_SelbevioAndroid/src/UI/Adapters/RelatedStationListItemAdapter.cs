/*
 * Shows a list of ListItem models as grid cells: CreateView makes a GridListItemView wired to the
 * base's two click listeners, and PopulateView fills it with the three text lines, icon URI and
 * badge type of the model at that row.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;

using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
	/// <summary>
	/// Grid cells of related stations. A null list is treated as empty.
	/// </summary>
	public class RelatedStationListItemAdapter : BaseListAdapter<ListItem, GridListItemView> {
		/// <summary>
		/// The caller's own list, not a copy, so Count follows it as it changes.
		/// </summary>
		readonly IList<ListItem> list_items;

		public RelatedStationListItemAdapter (Context context, IList<ListItem> items) : base (context)
		{
			list_items = items;
		}

		public override int Count {
			get { return list_items != null ? list_items.Count : 0; }
		}

		public override ListItem this [int position] {
			get { return list_items != null && position < list_items.Count ? list_items [position] : null; }
		}

		protected override GridListItemView CreateView (int position, View.IOnClickListener activatedListener, View.IOnClickListener actionActivatedListener)
		{
			return new GridListItemView (Context, activatedListener, actionActivatedListener);
		}

		protected override void PopulateView (ListItem model, GridListItemView view)
		{
			view.SetText (model.PrimaryText, model.SecondaryText, model.TertiaryText);
			view.SetImageUri (model.IconUri);
			view.SetBadgeType (model.BadgeType);
		}
	}
}
