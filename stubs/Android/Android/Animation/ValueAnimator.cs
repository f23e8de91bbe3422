// Stand-in of the Android platform: android.animation.ValueAnimator. Started, it goes straight to its last
// value and tells its update listeners once.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation {

	[Register ("android/animation/ValueAnimator", DoNotGenerateAcw=true)]
	public class ValueAnimator : Animator {

		readonly List<IAnimatorUpdateListener> update_listeners = new List<IAnimatorUpdateListener> ();
		internal Java.Lang.Object end_value;

		public virtual Java.Lang.Object AnimatedValue { get; private set; }

		public static ValueAnimator OfInt (params int[] values)
		{
			return new ValueAnimator { end_value = new Java.Lang.Integer (values [values.Length - 1]) };
		}

		/// <summary>
		/// A negative duration is stored as given here, whereas Android's ValueAnimator throws
		/// IllegalArgumentException for it.
		/// </summary>
		public override Animator SetDuration (long duration)
		{
			Duration = duration;
			return this;
		}

		public virtual void AddUpdateListener (IAnimatorUpdateListener listener)
		{
			update_listeners.Add (listener);
		}

		public virtual void RemoveUpdateListener (IAnimatorUpdateListener listener)
		{
			update_listeners.Remove (listener);
		}

		public override void Start ()
		{
			AnimatedValue = end_value;
			foreach (var listener in update_listeners.ToArray ())
				listener.OnAnimationUpdate (this);
			base.Start ();
		}

		[Register ("android/animation/ValueAnimator$AnimatorUpdateListener", "", "")]
		public interface IAnimatorUpdateListener : IJavaObject {
			void OnAnimationUpdate (ValueAnimator animation);
		}
	}
}
