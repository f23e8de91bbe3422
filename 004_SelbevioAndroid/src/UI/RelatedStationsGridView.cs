/*
 * Shows related stations in a fixed-height grid built on RelatedStationListItemAdapter, re-raising
 * the adapter's item and item-action events as its own events with the same arguments. Each
 * adapter it creates is subscribed to the forwarders here, and OnDestroy is where the current
 * adapter's handlers are detached and the adapter destroyed.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI
{
	public class RelatedStationsGridView : FixedHeightGridView
	{
        public RelatedStationsGridView (Context context, IList<ListItem> stations,  int numColumns = 2)
			: base (context, 2)
        {
			var adapter = new RelatedStationListItemAdapter (context, stations);
			adapter.ItemActivated += OnItemActivated;
			adapter.ItemActionActivated += OnItemActionActivated;
			// Setting Adapter runs the base ComputeHeight at once, using the 2 columns passed to
			// the base constructor, before numColumns is applied below.
			this.Adapter = adapter;

            NumColumns = numColumns;
            // With a non-empty station list, ComputeHeight removed the layout listener when the
            // adapter was set, so it is registered again here to recompute the height after layout
            // with the final column count.
            this.ViewTreeObserver.AddOnGlobalLayoutListener(this);
            SetVerticalSpacing(Context.Resources.GetDimensionPixelSize(Resource.Dimension.headline_top_margin));
            SetHorizontalSpacing(Context.Resources.GetDimensionPixelSize(Resource.Dimension.grid_element_spacing));
        }

		public event System.Action<object, int, int, ListItem> ItemActivated;
		public event System.Action<object, int, int, ListItem, object> ItemActionActivated;

		/// <summary>
		/// Replaces the adapter and subscribes to its activation events, so ItemActivated fires for
		/// the new items.
		/// </summary>
		public void SetListItems(IList<ListItem> listItems) {
			var adapter = new RelatedStationListItemAdapter(Context, listItems);
			adapter.ItemActivated += OnItemActivated;
			adapter.ItemActionActivated += OnItemActionActivated;
			Adapter = adapter;
			ComputeHeight ();
		}

		void OnItemActivated(object sender, int position, int section, ListItem item) {
			var item_activated = ItemActivated;

			if (item_activated != null) {
				item_activated (sender, position, section, item);
			}
		}

		void OnItemActionActivated(object sender, int position, int section, ListItem item, object userData) {
			var item_action_activated = ItemActionActivated;

			if (item_action_activated != null) {
				item_action_activated (sender, position, section, item, userData);
			}
		}

		public void OnDestroy()
		{
			// Only a RelatedStationListItemAdapter is unhooked; any other adapter set through
			// Adapter is left alone.
			var adapter = Adapter as RelatedStationListItemAdapter;

			if (adapter != null) {
				adapter.ItemActivated -= OnItemActivated;
				adapter.ItemActionActivated -= OnItemActionActivated;
				adapter.OnDestroy ();
			}
		}
	}
}
