/*
 * Shows a full-screen roadblock message in the car interface. CreateView inflates the roadblock
 * layout, fills its message text from the overridable Message property and hides the host
 * activity's navigation. Subclasses change only the wording by overriding Message.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Syroza.Selbevio;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Activities;

namespace Selbevio.Android.Fragments {
	public class AutomotiveRoadblockFragment : BaseFragment {

		/// <summary>
		/// Virtual so a subclass can swap the wording; the string goes through the translation
		/// catalog before it is shown.
		/// </summary>
		protected virtual string Message {
			get { return Vernacular.Catalog.GetString("A subscription to [product_name] Unlimited is required to listen to music in this car. Upgrade and enjoy the ride with endless stations, playlists, albums, and songs.");}
		}

		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate(Resource.Layout.automotive_roadblock, container, false);

			var message_view = view.FindViewById<TextView> (Resource.Id.message_text);
			message_view.Text = Message;

			( Activity as AutomotiveActivity).SetNavigationVisibility ( false );

			return view;
		}

		/// <summary>
		/// Nothing to release here, because CreateView attaches no handlers.
		/// </summary>
		protected override void DestroyView ()
		{
		}
	}
}
