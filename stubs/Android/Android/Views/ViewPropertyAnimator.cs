// Stand-in of the Android platform: android.view.ViewPropertyAnimator. As on a device with animations off,
// each change is made at once and the end action runs on the view's next frame.
using Android.Animation;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ViewPropertyAnimator", DoNotGenerateAcw=true)]
	public class ViewPropertyAnimator : Java.Lang.Object {

		readonly View view;

		internal ViewPropertyAnimator (View view)
		{
			this.view = view;
		}

		public virtual ViewPropertyAnimator ScaleXBy (float value)
		{
			view.ScaleX += value;
			return this;
		}

		public virtual ViewPropertyAnimator ScaleYBy (float value)
		{
			view.ScaleY += value;
			return this;
		}

		public virtual ViewPropertyAnimator SetDuration (long duration)
		{
			return this;
		}

		public virtual ViewPropertyAnimator SetInterpolator (ITimeInterpolator interpolator)
		{
			return this;
		}

		public virtual ViewPropertyAnimator WithEndAction (Java.Lang.IRunnable runnable)
		{
			view.Post (runnable.Run);
			return this;
		}
	}
}
