// Stand-in of the Android platform: android.view.animation.AnimationUtils.
using Android.Content;
using Android.Runtime;

namespace Android.Views.Animations {

	[Register ("android/view/animation/AnimationUtils", DoNotGenerateAcw=true)]
	public class AnimationUtils : Java.Lang.Object {

		// An animation resource only says how a view is drawn, which the stand-in does not do: the animation
		// loaded keeps its listeners and ends as every view animation here does.
		public static Animation LoadAnimation (Context context, int id)
		{
			return new Animation ();
		}
	}
}
