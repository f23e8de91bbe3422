/*
 * Base for a spotlight card that hosts a nested list or grid of SpotlightContentItem. Subclasses
 * supply the inner view, the adapter, how each cell is built and filled, and which slice of the
 * card's items to show. The inner view is created lazily on first access to ListView and added to
 * the card's root_view; the first SetItem builds and wires the adapter, later calls only swap its
 * items.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Selbevio.Android.Util;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.UI
{
    public abstract class SpotlightAdapterListItemView : SpotlightListItemView, INestedAdapterView
    {
        /// <summary>
        /// Typed as IAdapterView but must also be a View, which InternalCreateListView checks.
        /// </summary>
        private IAdapterView list_view;
		private SpotlightContentItemListAdapter list_adapter;
		private SpotlightListItem displayed_item;
        protected Action<object, int, int, SpotlightContentItem> item_activated;
        protected Action<object, int, int, SpotlightContentItem, object> item_action_activated;
        protected int card_position;

 		protected abstract View CreateView(int position, View.IOnClickListener activated, View.IOnClickListener action_activated);

        protected abstract void PopulateView(SpotlightContentItem model, View view);

        protected abstract IAdapterView CreateListView();

        protected abstract SpotlightContentItemListAdapter CreateAdapter(SpotlightListItem item, List<SpotlightContentItem> contentItems);

        /// <summary>
        /// Gets the item list slice.
        /// </summary>
        /// <returns>The item list slice.</returns>
        /// <param name="item">Item.</param>
        protected abstract List<SpotlightContentItem> GetItemListSlice(SpotlightListItem item);

        /// <summary>
        /// Creates a SpotlightAdapterView
        /// </summary>
        /// <param name="itemActivated">Action to use when a card is activated.</param>
        /// <param name="itemActionActivated">Action to use when a card's Action area is activated.</param>
        public SpotlightAdapterListItemView(Context context, Action<object, int, int, SpotlightContentItem> itemActivated, Action<object, int, int, SpotlightContentItem, object> itemActionActivated, int position)
			: base(context, false)
        {
            item_activated = itemActivated;
			item_action_activated = itemActionActivated;
            card_position = position;
        }
 
        protected IAdapterView ListView 
        {
            get {
                if (list_view == null) {
                    InternalCreateListView ();
                }
				
                return list_view;
            }
        }
 
        protected int ParentWidth {
            get; private set;
        }
                                               
        public override void SetItem(SpotlightListItem item)
        {
			displayed_item = item;

			// create the list adapter
			if (list_adapter == null) {
                // First call only: the adapter is built from the slice, subscribed and attached,
                // and reading ListView here also creates the inner view.
                list_adapter = CreateAdapter (item, GetItemListSlice(item));
                list_adapter.ItemActivated += OnItemActivated;
                list_adapter.ItemActionActivated += OnItemActionActivated;
                ListView.Adapter = list_adapter;
            } else {
                // Later calls reuse the adapter; its ListItems setter invalidates or just changes
                // the data depending on whether the item keys match.
                list_adapter.ListItems = GetItemListSlice(item);
            }
        }
           
        void InternalCreateListView()
        {
            if (list_view == null) {
                list_view = CreateListView();

                // A non-View result is rejected with ArgumentException before anything is added to
                // root_view.
                if (!(list_view is View)) {
                    throw new ArgumentException("CreateListView returned a non View type");
                }
				
				var root_view = FindViewById<ViewGroup> (Resource.Id.root_view);
				root_view.AddView ((View)list_view);
            }
        }

        protected void OnItemActivated (object sender, int position, int section, SpotlightContentItem item)
        {
            if (item_activated != null) {
                // The inner cell position is dropped and card_position sent instead, so handlers
                // learn which card was tapped; section and item pass through unchanged.
                item_activated (sender, card_position, section, item);
            }
        }

        protected void OnItemActionActivated (object sender, int position, int section, SpotlightContentItem item, object userData)
        {
            if (item_action_activated != null) {
                item_action_activated (sender, card_position, section, item, userData);
            }
        }
            
        public void SetParentWidth(int width)
        {		
		    // Reading ListView creates the inner view if needed. The width is applied only when it
		    // differs and layout parameters exist; otherwise ParentWidth is not updated, so a
		    // later call with the same width tries again.
		    if (ParentWidth != width && ((View)ListView).LayoutParameters != null) {
                ParentWidth = width;
                ((View)ListView).LayoutParameters.Width = width;
		    }
        }
    }
}
