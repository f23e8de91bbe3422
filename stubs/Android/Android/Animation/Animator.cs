// Stand-in of the Android platform: android.animation.Animator. As on a device with animations off, an
// animator runs in no time: Start sets the end values and tells the end.
using System;
using Android.Runtime;

namespace Android.Animation {

	[Register ("android/animation/Animator", DoNotGenerateAcw=true)]
	public abstract class Animator : Java.Lang.Object {

		public event EventHandler AnimationEnd;

		public virtual long Duration { get; set; }

		public virtual Animator SetDuration (long duration)
		{
			Duration = duration;
			return this;
		}

		public virtual void Start ()
		{
			var h = AnimationEnd;
			if (h != null)
				h (this, EventArgs.Empty);
		}
	}
}
