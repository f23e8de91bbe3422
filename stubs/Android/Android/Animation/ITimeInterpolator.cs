// Stand-in of the Android platform: android.animation.TimeInterpolator, the pace of an animation.
using Android.Runtime;

namespace Android.Animation {

	[Register ("android/animation/TimeInterpolator", "", "")]
	public interface ITimeInterpolator : IJavaObject {
		float GetInterpolation (float input);
	}
}
