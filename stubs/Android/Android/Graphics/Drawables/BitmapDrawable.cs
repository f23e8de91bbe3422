// Stand-in of the Android platform: android.graphics.drawable.BitmapDrawable.
using Android.Content.Res;

namespace Android.Graphics.Drawables {

	public class BitmapDrawable : Drawable {

		public BitmapDrawable (Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; private set; }
	}
}
