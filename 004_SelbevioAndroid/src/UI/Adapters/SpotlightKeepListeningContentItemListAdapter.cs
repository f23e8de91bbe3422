/*
 * Spotlight content adapter that reports one position more than its items. With three items the
 * list asks for four positions, leaving one extra slot after the last item.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI.Adapters
{
	public class SpotlightKeepListeningContentItemListAdapter : SpotlightContentItemListAdapter
	{
		public SpotlightKeepListeningContentItemListAdapter(Context context, 
		                                           Func<int, View.IOnClickListener, View.IOnClickListener, View> createView,
		                                           Action<SpotlightContentItem, View> populateView,
		                                           List<SpotlightContentItem> items) : 
		base(context, createView, populateView, items)
		{
		}

		public override int Count {
			get {
				// The extra position has no entry in items.
				return base.Count + 1;
			}
		}

	}
}
