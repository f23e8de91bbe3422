// Stand-in of the Android platform: java.lang.Exception.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Exception", DoNotGenerateAcw=true)]
	public class Exception : Throwable {

		public Exception ()
		{
		}

		public Exception (string message)
			: base (message)
		{
		}

		public Exception (string message, Throwable cause)
			: base (message, cause)
		{
		}

		public Exception (IntPtr handle, JniHandleOwnership transfer)
			: base (handle, transfer)
		{
		}
	}
}
