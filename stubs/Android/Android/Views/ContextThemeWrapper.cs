// Stand-in of the Android platform: android.view.ContextThemeWrapper, a context with its own theme (themes only change
// how views are drawn).
using Android.Content;
using Android.Runtime;

namespace Android.Views {

	[Register ("android/view/ContextThemeWrapper", DoNotGenerateAcw=true)]
	public class ContextThemeWrapper : ContextWrapper {

		public ContextThemeWrapper ()
			: base ((Context) null)
		{
		}

		protected ContextThemeWrapper (System.IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public ContextThemeWrapper (Context @base, int themeResId)
			: base (@base)
		{
		}
	}
}
