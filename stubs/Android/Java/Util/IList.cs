// Stand-in of the Android platform: java.util.List.
using Android.Runtime;

namespace Java.Util {

	public interface IList : IJavaObject {
	}
}
