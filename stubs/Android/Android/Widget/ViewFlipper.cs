// Stand-in of the Android platform: android.widget.ViewFlipper, a ViewAnimator that can move on by itself
// every few seconds (a device timer; here it only stops).
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/ViewFlipper", DoNotGenerateAcw=true)]
	public class ViewFlipper : ViewAnimator {

		public ViewFlipper (Context context)
			: base (context)
		{
		}

		public ViewFlipper (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public virtual void StopFlipping ()
		{
		}
	}
}
