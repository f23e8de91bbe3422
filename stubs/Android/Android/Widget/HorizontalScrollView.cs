// Stand-in of the Android platform: android.widget.HorizontalScrollView, a frame whose one child scrolls
// sideways.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	/// <summary>
	/// A second child is not refused here; Android's HorizontalScrollView throws
	/// IllegalStateException.
	/// </summary>
	[Register ("android/widget/HorizontalScrollView", DoNotGenerateAcw=true)]
	public class HorizontalScrollView : FrameLayout {

		public HorizontalScrollView (Context context)
			: base (context)
		{
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public HorizontalScrollView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		protected HorizontalScrollView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
