// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): an error of the SDK.
using Android.Runtime;

namespace Xamarin.Facebook {

	[Register ("com/facebook/FacebookException", DoNotGenerateAcw=true)]
	public class FacebookException : Java.Lang.RuntimeException {

		public FacebookException (string message)
			: base (message)
		{
		}
	}
}
