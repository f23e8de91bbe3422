// Stand-in of the Android platform: java.util.concurrent.Future, the handle of submitted work.
using Android.Runtime;

namespace Java.Util.Concurrent {

	public interface IFuture : IJavaObject {
	}
}
