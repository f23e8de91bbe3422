// Stand-in of the Android platform: android.view.animation.AlphaAnimation (drawing only).
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/AlphaAnimation", DoNotGenerateAcw=true)]
	public class AlphaAnimation : Animation {

		public AlphaAnimation (float fromAlpha, float toAlpha)
		{
		}
	}
}
