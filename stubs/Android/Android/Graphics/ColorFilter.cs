// Stand-in of the Android platform: android.graphics.ColorFilter.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/ColorFilter", DoNotGenerateAcw=true)]
	public class ColorFilter : Java.Lang.Object {
	}
}
