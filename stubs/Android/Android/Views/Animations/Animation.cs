// Stand-in of the Android platform: android.view.animation.Animation. A view animation only changes how a
// view is drawn; as on a device with animations off, it runs in no time on the view's next frame: its
// listeners hear the start, the final transformation is applied and they hear the end.
using System;
using Android.Runtime;
using Android.Views;

namespace Android.Views.Animations {

	[Register ("android/view/animation/Animation", DoNotGenerateAcw=true)]
	public class Animation : Java.Lang.Object {

		IAnimationListener listener;
		bool started;

		/// <summary>
		/// Unused here, unlike Android, where it sets how long the animation runs.
		/// </summary>
		public virtual long Duration { get; set; }
		public virtual bool FillAfter { get; set; }
		public virtual bool HasEnded { get; private set; }

		public event EventHandler<AnimationStartEventArgs> AnimationStart;
		public event EventHandler<AnimationEndEventArgs> AnimationEnd;
		/// <summary>
		/// Never raised here, as nothing repeats; on Android it fires for each repeat.
		/// </summary>
		public event EventHandler<AnimationRepeatEventArgs> AnimationRepeat;

		public virtual void SetAnimationListener (IAnimationListener listener)
		{
			this.listener = listener;
		}

		protected virtual void ApplyTransformation (float interpolatedTime, Transformation t)
		{
		}

		public virtual bool WillChangeBounds ()
		{
			return true;
		}

		// View.StartAnimation's call.
		internal void RunOn (View view)
		{
			started = false;
			HasEnded = false;
			view.Post (() => {
				if (HasEnded || view.Animation != this)
					return;
				started = true;
				if (listener != null)
					listener.OnAnimationStart (this);
				var h = AnimationStart;
				if (h != null)
					h (this, new AnimationStartEventArgs (this));
				// Called once with time 1, whereas Android calls it on each frame with the
				// interpolated time.
				ApplyTransformation (1, new Transformation ());
				End ();
			});
		}

		public virtual void Cancel ()
		{
			if (started && !HasEnded)
				End ();
			HasEnded = true;
		}

		void End ()
		{
			HasEnded = true;
			if (listener != null)
				listener.OnAnimationEnd (this);
			var h = AnimationEnd;
			if (h != null)
				h (this, new AnimationEndEventArgs (this));
		}

		[Register ("android/view/animation/Animation$AnimationListener", "", "")]
		public interface IAnimationListener : IJavaObject {
			void OnAnimationEnd (Animation animation);
			void OnAnimationRepeat (Animation animation);
			void OnAnimationStart (Animation animation);
		}

		public class AnimationStartEventArgs : EventArgs {

			public AnimationStartEventArgs (Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; private set; }
		}

		public class AnimationEndEventArgs : EventArgs {

			public AnimationEndEventArgs (Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; private set; }
		}

		public class AnimationRepeatEventArgs : EventArgs {

			public AnimationRepeatEventArgs (Animation animation)
			{
				Animation = animation;
			}

			public Animation Animation { get; private set; }
		}
	}
}
