// Stand-in of the Android platform: android.util.AttributeSet.
using Android.Runtime;

namespace Android.Util {

	[Register ("android/util/AttributeSet", "", "")]
	public interface IAttributeSet : IJavaObject {
	}
}
