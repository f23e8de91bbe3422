// Stand-in of the Android platform: android.widget.ViewAnimator, a frame that shows one child at a time: the
// displayed child is visible, the others are gone. Moving between children wraps around, as on a device; the
// child shown runs the in-animation.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Views.Animations;

namespace Android.Widget {

	[Register ("android/widget/ViewAnimator", DoNotGenerateAcw=true)]
	public class ViewAnimator : FrameLayout {

		int which;

		public ViewAnimator (Context context)
			: base (context)
		{
		}

		// From a layout: the animation its android:inAnimation names.
		public ViewAnimator (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			var a = attrs as LayoutInflater.AttributeSet;
			int id = a == null ? 0 : a.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "inAnimation", 0);
			if (id != 0)
				InAnimation = AnimationUtils.LoadAnimation (context, id);
		}

		protected ViewAnimator (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Android.Views.Animations.Animation InAnimation { get; set; }

		public virtual int DisplayedChild {
			get { return which; }
			set {
				which = value >= ChildCount ? 0 : value < 0 ? Math.Max (0, ChildCount - 1) : value;
				for (int i = 0; i < ChildCount; i++)
					GetChildAt (i).Visibility = i == which ? ViewStates.Visible : ViewStates.Gone;
				if (InAnimation != null && ChildCount > 0)
					GetChildAt (which).StartAnimation (InAnimation);
			}
		}

		public virtual void ShowNext ()
		{
			DisplayedChild = which + 1;
		}

		public virtual void ShowPrevious ()
		{
			DisplayedChild = which - 1;
		}

		// The first child is shown, the ones after it are not.
		public override void AddView (View child, int index, ViewGroup.LayoutParams @params)
		{
			base.AddView (child, index, @params);
			child.Visibility = ChildCount == 1 ? ViewStates.Visible : ViewStates.Gone;
			if (index >= 0 && index <= which && ChildCount > 1)
				which++;
		}
	}
}
