/*
 * Lists a fixed array of user destination types as single-line, text-only rows, each titled by
 * GetTitle.
 */
using System;

using Android.Content;
using Android.Views;

using Syroza.Selbevio.UI.Views;

using Vernacular;

namespace Selbevio.Android.UI.Adapters
{
	public class UserListAdapter : BaseListAdapter<Type, ListItemView> {
		private readonly Type[] destinations;
		
		public UserListAdapter (Context context, Type[] destinations)
			: base (context)
		{
			this.destinations = destinations;
		}

		public override Type this[int position] {
			// Items and Count come straight from the destinations array.
			get { return destinations[position]; }
		}
		
		public override int Count {
			get { return destinations.Length; }
		}

		string GetTitle (Type destination)
		{
			if (destination == typeof (IHeavyRotationView)) {
				return Catalog.GetString ("Top Albums");
			}
			if (destination == typeof (IActivityStreamView)) {
				return Catalog.GetString ("Recent Activity");
			}
			if (destination == typeof (IHistoryView)) {
				return Catalog.GetString ("History");
			}

			// Types not matched above fall back to Type.ToString(), the type's full name.
			return destination.ToString ();
		}
		
		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			return new ListItemView (Context, activated_listener, action_activated_listener) { IsSingleLine = true };
		}

		protected override void PopulateView (Type type, ListItemView view)
		{
			// Text-only rows, so the image area is hidden.
			view.FlipperVisibility = global::Android.Views.ViewStates.Gone;
			view.SetText (GetTitle (type), null, null);
		}
	}
}
