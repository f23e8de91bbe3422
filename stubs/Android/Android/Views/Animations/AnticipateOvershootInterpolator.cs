// Stand-in of the Android platform: android.view.animation.AnticipateOvershootInterpolator, which starts
// backwards, goes past the end and comes back.
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/AnticipateOvershootInterpolator", DoNotGenerateAcw=true)]
	public class AnticipateOvershootInterpolator : BaseInterpolator {

		readonly float tension;

		public AnticipateOvershootInterpolator (float tension)
		{
			this.tension = tension * 1.5f;
		}

		public override float GetInterpolation (float t)
		{
			if (t < 0.5f)
				return 0.5f * A (t * 2, tension);
			return 0.5f * (O (t * 2 - 2, tension) + 2);
		}

		static float A (float t, float s)
		{
			return t * t * ((s + 1) * t - s);
		}

		static float O (float t, float s)
		{
			return t * t * ((s + 1) * t + s);
		}
	}
}
