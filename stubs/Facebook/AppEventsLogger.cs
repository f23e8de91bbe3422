// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): the app-event logger. Its events
// go to Facebook's servers, which this host has not, so it sends nothing; the log names each.
using Android.Content;
using Android.Runtime;

namespace Xamarin.Facebook {

	[Register ("com/facebook/AppEventsLogger", DoNotGenerateAcw=true)]
	public class AppEventsLogger : Java.Lang.Object {

		public static void ActivateApp (Context context, string applicationId)
		{
			Android.Util.Log.Info ("AppEventsLogger", "activateApp " + applicationId);
		}
	}
}
