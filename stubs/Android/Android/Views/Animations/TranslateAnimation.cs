// Stand-in of the Android platform: android.view.animation.TranslateAnimation (drawing only).
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/TranslateAnimation", DoNotGenerateAcw=true)]
	public class TranslateAnimation : Animation {

		public TranslateAnimation (float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
		{
		}
	}
}
