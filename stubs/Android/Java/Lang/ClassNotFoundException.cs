// Stand-in of the Android platform: java.lang.ClassNotFoundException.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/ClassNotFoundException", DoNotGenerateAcw=true)]
	public class ClassNotFoundException : Exception {

		public ClassNotFoundException ()
		{
		}

		public ClassNotFoundException (string message)
			: base (message)
		{
		}
	}
}
