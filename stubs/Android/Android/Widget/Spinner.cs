// Stand-in of the Android platform: android.widget.Spinner.
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/Spinner", DoNotGenerateAcw=true)]
	public class Spinner : AbsSpinner {

		public Spinner (Context context)
			: base (context)
		{
		}

		public Spinner (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}
	}
}
