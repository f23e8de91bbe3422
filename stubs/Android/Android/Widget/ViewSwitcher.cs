// Stand-in of the Android platform: android.widget.ViewSwitcher, a ViewAnimator of two children.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/ViewSwitcher", DoNotGenerateAcw=true)]
	public class ViewSwitcher : ViewAnimator {

		public ViewSwitcher (Context context)
			: base (context)
		{
		}

		public ViewSwitcher (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		// The child not shown.
		public virtual View NextView {
			get { return GetChildAt (DisplayedChild == 0 ? 1 : 0); }
		}
	}
}
