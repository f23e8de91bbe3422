// Stand-in of the Android platform: android.view.animation.BaseInterpolator.
using Android.Animation;
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/BaseInterpolator", DoNotGenerateAcw=true)]
	public abstract class BaseInterpolator : Java.Lang.Object, IInterpolator {

		public abstract float GetInterpolation (float input);
	}
}
