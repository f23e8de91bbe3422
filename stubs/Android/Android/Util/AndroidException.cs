// Stand-in of the Android platform: android.util.AndroidException, the base of the platform's checked exceptions.
using Android.Runtime;

namespace Android.Util {

	[Register ("android/util/AndroidException", DoNotGenerateAcw=true)]
	public class AndroidException : Java.Lang.Exception {

		public AndroidException (string name)
			: base (name)
		{
		}
	}
}
