/*
 * Feeds a list of KeyedListItem models into recently-played track cells. Count and the indexer
 * both treat a missing list as empty. Each cell gets a right margin and half-size bottom padding,
 * and a left margin is added only for the cell in position 0.
 */
using System.Collections.Generic;

using Android.Content;

using Syroza.Selbevio.UI;
using Selbevio.Android;
using Selbevio.Android.UI.Adapters;
using Selbevio.Android.UI;

namespace Selbevio.Android.UI.Adapters {
	public class RecentlyPlayedTracksListItemAdapter : BaseListAdapter<KeyedListItem, GridListItemView> {
		private IList<KeyedListItem> list_items;

		public RecentlyPlayedTracksListItemAdapter (Context context, IList<KeyedListItem> list) : base(context) {
			list_items = list;
		}

		public override int Count {
			get { return null != list_items ? list_items.Count : 0; }
		}

		public override KeyedListItem this[int position] {
			// Returns null when there is no list or the position is past its end.
			get { return null != list_items && position < list_items.Count ? list_items[position] : null; }
		}

		protected override  GridListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activatedListener, global::Android.Views.View.IOnClickListener actionActivatedListener) {
			return new RecentlyPlayedTracksContentListItemView (Context, activatedListener, actionActivatedListener);
		}

		protected override void PopulateView (KeyedListItem model, GridListItemView view) {
			// The cast relies on every view coming from CreateView, which always builds a
			// RecentlyPlayedTracksContentListItemView.
			var track_view = (RecentlyPlayedTracksContentListItemView)view;
			track_view.SetItem (model);

			var padding = Context.Resources.GetDimensionPixelSize (Resource.Dimension.GridTrackMarginBottom);

			// The left margin is added only when the Tag carries a ListItemPositionInfo for the
			// first position. With a 16px margin, every cell gets 16 on the right and 8 of bottom
			// padding.
			if (null != view.Tag && view.Tag is ListItemPositionInfo) {
				var pos_info = (ListItemPositionInfo)view.Tag;
				if (pos_info.PositionInList == 0) {
					track_view.SetContainerMarginLeft (padding);
				}
			}
			track_view.SetContainerMarginRight (padding);
			track_view.SetContainerPaddingBottom (padding / 2);
		}
	}
}
