// Stand-in of the Android platform: java.lang.RuntimeException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/RuntimeException", DoNotGenerateAcw=true)]
	public class RuntimeException : Exception {

		public RuntimeException ()
		{
		}

		public RuntimeException (string message)
			: base (message)
		{
		}
	}
}
