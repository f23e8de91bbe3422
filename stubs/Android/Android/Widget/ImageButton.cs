// Stand-in of the Android platform: android.widget.ImageButton.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/ImageButton", DoNotGenerateAcw=true)]
	public class ImageButton : ImageView {

		/// <summary>
		/// Android passes the image button style attribute here, not 0.
		/// </summary>
		public ImageButton (Context context)
			: this (context, null, 0)
		{
		}

		public ImageButton (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		public ImageButton (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			Clickable = true;
			Focusable = true;
		}

		protected ImageButton (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
