// Stand-in of the Android platform: android.view.Window, an activity's or dialog's window; its decor view
// holds the content. The keyboard mode and window animations only change what is shown.
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Widget;

namespace Android.Views {

	[Register ("android/view/Window", DoNotGenerateAcw=true)]
	public class Window : Java.Lang.Object {

		readonly View decor;

		public Window (Context context)
		{
			decor = new FrameLayout (context);
		}

		public virtual View DecorView {
			get { return decor; }
		}

		public virtual void SetBackgroundDrawable (Drawable drawable)
		{
			decor.Background = drawable;
		}

		public virtual void SetSoftInputMode (SoftInput mode)
		{
		}

		public virtual void SetWindowAnimations (int resId)
		{
		}
	}
}
