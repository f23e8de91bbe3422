// Stand-in of the Android platform: android.widget.Button.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/Button", DoNotGenerateAcw=true)]
	public class Button : TextView {

		/// <summary>
		/// Android's shorter constructors pass the button style attribute, not 0, so its look and
		/// clickability come from that style.
		/// </summary>
		public Button (Context context)
			: this (context, null, 0)
		{
		}

		public Button (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		public Button (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			Clickable = true;
			Focusable = true;
		}

		protected Button (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
