// Stand-in of the Android platform: android.widget.Switch.
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/Switch", DoNotGenerateAcw=true)]
	public class Switch : CompoundButton {

		public Switch (Context context)
			: base (context, null, 0)
		{
		}

		public Switch (Context context, IAttributeSet attrs)
			: base (context, attrs, 0)
		{
		}
	}
}
