// Stand-in of the Android platform: android.view.animation.Transformation, what an animation step draws with.
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/Transformation", DoNotGenerateAcw=true)]
	public class Transformation : Java.Lang.Object {
	}
}
