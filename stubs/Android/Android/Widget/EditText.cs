// Stand-in of the Android platform: android.widget.EditText, a text the user edits.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/EditText", DoNotGenerateAcw=true)]
	public class EditText : TextView {

		public EditText (Context context)
			: this (context, null, 0)
		{
		}

		public EditText (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		public EditText (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			Focusable = true;
			FocusableInTouchMode = true;
		}

		protected EditText (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		// Where the cursor is drawn.
		public virtual void SetSelection (int index)
		{
		}
	}
}
