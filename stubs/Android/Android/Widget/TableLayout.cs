// Stand-in of the Android platform: android.widget.TableLayout, children in rows.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/TableLayout", DoNotGenerateAcw=true)]
	public class TableLayout : LinearLayout {

		public TableLayout (Context context)
			: this (context, null)
		{
		}

		public TableLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			Orientation = Orientation.Vertical;
		}

		protected TableLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
