// Stand-in of the Android platform: java.lang.NoSuchMethodException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/NoSuchMethodException", DoNotGenerateAcw=true)]
	public class NoSuchMethodException : Exception {

		public NoSuchMethodException ()
		{
		}

		public NoSuchMethodException (string message)
			: base (message)
		{
		}
	}
}
