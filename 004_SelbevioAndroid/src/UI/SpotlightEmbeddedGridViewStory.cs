/*
 * Spotlight story that shows its content as a fixed-height grid instead of a list. The column
 * count comes from the grid_columns integer resource, and GetItemListSlice keeps at most two rows
 * of items. For example, 3 columns and 10 items show 6. Each grid cell shows its item with no top
 * padding and a station badge icon when the item is a station.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using Android.Content;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.Data;

using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI
{
    public class SpotlightEmbeddedGridViewStory : SpotlightAdapterListItemView
    {
        public SpotlightEmbeddedGridViewStory (Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position)
            : base (context, itemActivated, itemActionActivated, position)
        {
        }

        protected override IAdapterView CreateListView ()
        {
            return new FixedHeightGridView (Context, Resources.GetInteger(Resource.Integer.grid_columns));
        }

        protected override SpotlightContentItemListAdapter CreateAdapter (SpotlightListItem item, List<SpotlightContentItem> contentItems)
        {
            return new SpotlightContentItemListAdapter (Context, CreateView, PopulateView, contentItems);
        }

        protected override View CreateView (int position, View.IOnClickListener activated, View.IOnClickListener action_activated)
        {
            return new SpotlightContentGridItemView (Context, activated, action_activated);
        }

        protected override void PopulateView (SpotlightContentItem model, View view)
        {
            SpotlightContentGridItemView itemView = (SpotlightContentGridItemView)view;
            itemView.SetItem (model);
            itemView.SetContainerPaddingTop (0);
            int primaryIconResId = model.IsStation? Resource.Drawable.badge_station : 0;
            itemView.SetPrimaryTextIcon (primaryIconResId, 0, 0, 0);
        }

        protected override System.Collections.Generic.List<SpotlightContentItem> GetItemListSlice (SpotlightListItem item)
        {
            // The cast holds because CreateListView always builds a FixedHeightGridView.
            var gridView = (FixedHeightGridView)ListView;
            int maxAmountToDisplay = Math.Min(gridView.NumColumns * 2, item.Content.Count);
            return item.Content.Take(maxAmountToDisplay).ToList();
        }

    }
}
