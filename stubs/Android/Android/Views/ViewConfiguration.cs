// Stand-in of the Android platform: android.view.ViewConfiguration, the touch distances of the screen.
using Android.Content;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ViewConfiguration", DoNotGenerateAcw=true)]
	public class ViewConfiguration : Java.Lang.Object {

		// Android's touch slop, 8 dp, in pixels.
		int touch_slop;

		public static ViewConfiguration Get (Context context)
		{
			return new ViewConfiguration { touch_slop = (int) (8 * context.Resources.DisplayMetrics.Density + 0.5f) };
		}

		public virtual int ScaledTouchSlop {
			get { return touch_slop; }
		}
	}
}
