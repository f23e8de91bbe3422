// Stand-in of the Android platform: java.lang.ClassCastException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/ClassCastException", DoNotGenerateAcw=true)]
	public class ClassCastException : RuntimeException {

		public ClassCastException (string message)
			: base (message)
		{
		}
	}
}
