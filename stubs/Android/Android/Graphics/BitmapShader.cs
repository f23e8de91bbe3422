// Stand-in of the Android platform: android.graphics.BitmapShader, a bitmap to paint with.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/BitmapShader", DoNotGenerateAcw=true)]
	public class BitmapShader : Shader {

		public BitmapShader (Bitmap bitmap, TileMode tileX, TileMode tileY)
		{
			Bitmap = bitmap;
			TileX = tileX;
			TileY = tileY;
		}

		internal Bitmap Bitmap { get; private set; }
		internal TileMode TileX { get; private set; }
		internal TileMode TileY { get; private set; }
	}
}
