// Stand-in of the Android platform: android.os.Bundle.
using Android.Runtime;

namespace Android.OS {

	[Register ("android/os/Bundle", DoNotGenerateAcw=true)]
	public sealed class Bundle : Java.Lang.Object {
	}
}
