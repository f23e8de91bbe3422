// Stand-in of the Android support library v4: android.support.v4.view.ViewCompat. A runnable for the
// next animation frame is posted to the view; invalidating draws nothing here, so it does nothing.
using Android.Runtime;
using Java.Lang;

namespace Android.Support.V4.View {

	[Register ("android/support/v4/view/ViewCompat", DoNotGenerateAcw=true)]
	public class ViewCompat : Object {

		public static void PostOnAnimation (Android.Views.View view, IRunnable action)
		{
			view.Post (action.Run);
		}

		public static void PostInvalidateOnAnimation (Android.Views.View view)
		{
		}

		public static void PostInvalidateOnAnimation (Android.Views.View view, int left, int top, int right, int bottom)
		{
		}
	}
}
