// Stand-in of the Android platform: android.text.Spannable.Factory as Xamarin names it.
using Android.Runtime;

namespace Android.Text {

	[Register ("android/text/Spannable$Factory", DoNotGenerateAcw=true)]
	public class SpannableFactory : Java.Lang.Object {

		public static SpannableFactory Instance { get; } = new SpannableFactory ();

		public ISpannable NewSpannable (string source)
		{
			return new SpannableString (source);
		}
	}
}
