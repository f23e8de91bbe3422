/*
 * Adapts editorial collection items for the car list. Each row is an AutomotiveListItemView, and
 * only items whose content is a Source are filled in, with a station marker added for stations.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.UI.Adapters {

	public class AutomotiveTopicListAdapter : ModelListAdapter<EditorialCollectionItem, ListItemView> {

		public AutomotiveTopicListAdapter (Context context, ListModel<EditorialCollectionItem> list)
			: base (context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new AutomotiveListItemView (Context, activated_listener, action_activated_listener, true);
		}

		protected override void PopulateView (EditorialCollectionItem item, ListItemView view)
		{
			var source = item.Content as Source;
			// Items whose content is not a Source leave the row as it was.
			if (source != null) {
				view.SetSource (source, null, false);
				view.SetImageUri (source.IconUri);
				// The station icon is only switched on here; rows for other sources do not change
				// it.
				if (source is Station) {
					view.SetStationIconVisible (true);
				}
				view.SetText (source.Name, null, null);
			}
		}
	}
}
