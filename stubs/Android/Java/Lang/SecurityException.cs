// Stand-in of the Android platform: java.lang.SecurityException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/SecurityException", DoNotGenerateAcw=true)]
	public class SecurityException : RuntimeException {

		public SecurityException ()
		{
		}

		public SecurityException (string message)
			: base (message)
		{
		}
	}
}
