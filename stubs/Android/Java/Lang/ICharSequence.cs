// Stand-in of the Android platform: java.lang.CharSequence, a readable run of characters.
using Android.Runtime;

namespace Java.Lang {

	public interface ICharSequence : IJavaObject {
	}
}
