// Stand-in of the Android platform: java.lang.UnsupportedOperationException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/UnsupportedOperationException", DoNotGenerateAcw=true)]
	public class UnsupportedOperationException : RuntimeException {

		public UnsupportedOperationException ()
		{
		}

		public UnsupportedOperationException (string message)
			: base (message)
		{
		}
	}
}
