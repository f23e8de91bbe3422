/*
 * Adapts a list of SpotlightContentItem for views whose creation and filling are supplied as
 * delegates by the owner. Replacing ListItems chooses between invalidating and merely changing the
 * data set, depending on whether the item keys line up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Views;
using Syroza.Selbevio.UI.Presenters;
using Selbevio.Android.UI;

namespace Selbevio.Android.UI.Adapters {
	public class SpotlightContentItemListAdapter : BaseListAdapter<SpotlightContentItem, View> {
		List<SpotlightContentItem> list_items;
		Func<int, View.IOnClickListener, View.IOnClickListener, View> create_view;
		Action<SpotlightContentItem, View> populate_view;

		public SpotlightContentItemListAdapter (Context context, Func<int, View.IOnClickListener, View.IOnClickListener, View> createView, Action<SpotlightContentItem, View> populateView, List<SpotlightContentItem> items)
			: base (context)
		{
			list_items = items;
			create_view = createView;
			populate_view = populateView;
		} 

		public List<SpotlightContentItem> ListItems
		{
			get { 
				return list_items; 
			}
			set {
				// Assigning the same list instance does nothing, so edits made to the current list
				// in place raise no notification here.
				if (list_items != value) {
					bool invalidate = ShouldInvalidate (value, list_items);
					list_items = value;

					if (invalidate) {
						NotifyDataSetInvalidated ();
					} else {
						NotifyDataSetChanged ();
					}
                }
            }
        }

		/// <summary>
		/// Returns true when either list is null, the counts differ, or any position holds a
		/// different Key; e.g. keys [a,b] to [a,c] invalidates, while the same keys with new text
		/// only signal a change.
		/// </summary>
		bool ShouldInvalidate(List<SpotlightContentItem> newItems, List<SpotlightContentItem> oldItems) 
		{
			if(newItems == null || oldItems == null) {
				return true;
			}

			if (newItems.Count != list_items.Count) {
    			return true;
			}

			for (int i = 0; i < newItems.Count; i++) {
				if (newItems [i].Key != oldItems [i].Key) {
					return true;
				}
			}

			return false;
    	}

		public override int Count {
			get { return list_items != null ? list_items.Count : 0; }
		}

		public override SpotlightContentItem this [int index] {
			get {
				// A null list or an index past the end yields null instead of throwing.
				if (list_items == null || index >= list_items.Count) {
					return null;
				}
					
				return list_items [index];
			}
		}

		protected override View CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return create_view (position, activated_listener, action_activated_listener);
		}

		protected override void PopulateView (SpotlightContentItem model, View view)
		{
			populate_view (model, view);
		}
	}
}
