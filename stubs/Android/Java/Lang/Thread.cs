// Stand-in of the Android platform: java.lang.Thread. No Java thread runs here; the default
// handler for uncaught Java exceptions is kept.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Thread", DoNotGenerateAcw=true)]
	public class Thread : Object {

		public static IUncaughtExceptionHandler DefaultUncaughtExceptionHandler { get; set; }

		public interface IUncaughtExceptionHandler : IJavaObject {
			void UncaughtException (Thread t, Throwable e);
		}
	}
}
