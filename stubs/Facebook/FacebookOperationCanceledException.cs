// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): the user backed out of a login.
using Android.Runtime;

namespace Xamarin.Facebook {

	[Register ("com/facebook/FacebookOperationCanceledException", DoNotGenerateAcw=true)]
	public class FacebookOperationCanceledException : FacebookException {

		public FacebookOperationCanceledException (string message)
			: base (message)
		{
		}
	}
}
