// Stand-in of the Android platform: android.widget.AbsoluteLayout.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/AbsoluteLayout", DoNotGenerateAcw=true)]
	public class AbsoluteLayout : ViewGroup {

		public AbsoluteLayout (Context context)
			: base (context)
		{
		}

		public AbsoluteLayout (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		/// <summary>
		/// defStyleAttr is dropped here, unlike Android, which applies that style.
		/// </summary>
		public AbsoluteLayout (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs)
		{
		}
	}
}
