// Stand-in of the Android platform: android.graphics.Canvas. Nothing is drawn.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Canvas", DoNotGenerateAcw=true)]
	public class Canvas : Java.Lang.Object {
	}
}
