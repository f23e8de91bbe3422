// Stand-in of the Android platform: android.app.SearchableInfo, the activity that runs a search.
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/SearchableInfo", DoNotGenerateAcw=true)]
	public sealed class SearchableInfo : Java.Lang.Object {

		internal SearchableInfo (ComponentName searchActivity)
		{
			SearchActivity = searchActivity;
		}

		public ComponentName SearchActivity { get; private set; }
	}
}
