/*
 * Adapts a list model of live events to ListItemView rows. The base adapter asks CreateView for
 * each row and PopulateView to fill it from one event.
 */
using Android.Content;
using Android.Views;
using Java.Lang;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Vernacular;

namespace Selbevio.Android.UI.Adapters
{
	public class MoreLiveEventsAdapter : ModelListAdapter<LiveEvent, ListItemView>
	{
		public MoreLiveEventsAdapter (Context context, ListModel<LiveEvent> results) : base (context, results)
		{

		}

		#region implemented abstract members of ModelAdapter

		protected override void PopulateView (LiveEvent liveEvent, ListItemView view)
		{
			string date = null;
			string venue = null;

			// With a null event, no setter is called and the view keeps whatever it last showed.
			if (liveEvent != null) {

				date = liveEvent.LocalStartDate.ToLongDateString ();
				// Venue and location are joined through a translatable template, so "Main Hall"
				// and "Springfield" read "Main Hall, Springfield".
				venue = Catalog.Format (Catalog.GetString ("{0}, {1}", "{0} is a venue and {1} is a city"), liveEvent.Venue, liveEvent.Location);
				view.SetSource (null, null, true);
				view.SetText (date, venue, null);
				view.SetLiveEventIconText (liveEvent.LocalStartDate);
			}
		}

		#endregion

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new ListItemView (Context, activated_listener, action_activated_listener);
		}

	}
}
