// Stand-in of the Android platform: android.view.animation.Interpolator.
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/Interpolator", "", "")]
	public interface IInterpolator : Android.Animation.ITimeInterpolator {
	}
}
