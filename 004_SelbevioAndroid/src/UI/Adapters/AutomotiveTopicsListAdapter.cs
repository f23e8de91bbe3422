/*
 * Adapts topics for the car list, giving each topic an AutomotiveListItemView that shows its image
 * and headline.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.UI.Adapters {
	public class AutomotiveTopicsListAdapter : ModelListAdapter<Topic, ListItemView> {

		public AutomotiveTopicsListAdapter (Context context, ListModel<Topic> list)
			: base (context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new AutomotiveListItemView (Context, activated_listener, action_activated_listener, true);
		}

		protected override void PopulateView (Topic item, ListItemView view)
		{
			view.SetImageUri (item.ImageUrl);
			// Only the primary text is set; secondary and tertiary are passed as null.
			view.SetText (item.Headline, null, null);
		}
	}
}
