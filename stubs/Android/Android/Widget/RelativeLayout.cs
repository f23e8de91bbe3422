// Stand-in of the Android platform: android.widget.RelativeLayout.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/RelativeLayout", DoNotGenerateAcw=true)]
	public class RelativeLayout : ViewGroup {

		public RelativeLayout (Context context)
			: base (context)
		{
		}

		protected RelativeLayout (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
