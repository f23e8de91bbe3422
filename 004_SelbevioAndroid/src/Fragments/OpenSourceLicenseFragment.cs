/*
 * Shows a dialog whose layout holds a web view, and loads the bundled licence page into that view
 * each time the dialog's view is created.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Webkit;

namespace Selbevio.Android.Fragments
{
	/// <summary>
	/// Dialog listing the open source licences, shown from the settings screen.
	/// </summary>
	public class OpenSourceLicenseFragment : DialogFragment
	{
		/// <summary>
		/// The android_asset scheme reads from the app package's assets folder, so the page ships
		/// with the app.
		/// </summary>
		const string LICENSES_URL = "file:///android_asset/licenses.html";

		public OpenSourceLicenseFragment ()
		{
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.fragments_dialog_license, container, false);
			view.FindViewById<WebView> (Resource.Id.licensesFragmentWebView).LoadUrl (LICENSES_URL);
			return view;
		}
	}
}
