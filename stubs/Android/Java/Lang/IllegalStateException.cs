// Stand-in of the Android platform: java.lang.IllegalStateException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/IllegalStateException", DoNotGenerateAcw=true)]
	public class IllegalStateException : RuntimeException {

		public IllegalStateException ()
		{
		}

		public IllegalStateException (string message)
			: base (message)
		{
		}
	}
}
