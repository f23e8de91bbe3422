// Stand-in of the Android platform: android.view.animation.OvershootInterpolator, which goes past the end
// and comes back.
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/OvershootInterpolator", DoNotGenerateAcw=true)]
	public class OvershootInterpolator : BaseInterpolator {

		readonly float tension;

		public OvershootInterpolator ()
			: this (2)
		{
		}

		public OvershootInterpolator (float tension)
		{
			this.tension = tension;
		}

		public override float GetInterpolation (float t)
		{
			t -= 1;
			return t * t * ((tension + 1) * t + tension) + 1;
		}
	}
}
