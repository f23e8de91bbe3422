// Stand-in of the Android platform: android.graphics.drawable.Drawable.
namespace Android.Graphics.Drawables {

	public abstract class Drawable : Java.Lang.Object {
	}
}
