// Stand-in of the Android platform: the window manager a context's WindowService gives; its display is the
// screen the resources describe.
using Android.Content;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/WindowManagerImpl", DoNotGenerateAcw=true)]
	sealed class WindowManagerImpl : Java.Lang.Object, IWindowManager {

		readonly Display display;

		public WindowManagerImpl (Context context)
		{
			display = new Display (context.Resources.DisplayMetrics);
		}

		public Display DefaultDisplay {
			get { return display; }
		}
	}
}
