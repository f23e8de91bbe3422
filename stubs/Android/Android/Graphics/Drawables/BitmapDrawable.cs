// Stand-in of the Android platform: android.graphics.drawable.BitmapDrawable. Its size is its
// bitmap's; nothing is drawn.
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables {

	[Register ("android/graphics/drawable/BitmapDrawable", DoNotGenerateAcw=true)]
	public class BitmapDrawable : Drawable {

		Paint paint = new Paint (PaintFlags.AntiAlias);

		public BitmapDrawable ()
		{
		}

		public BitmapDrawable (Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		/// <summary>
		/// res is ignored and sizes stay the bitmap's, where Android scales them from the bitmap's
		/// density to the screen's.
		/// </summary>
		public BitmapDrawable (Resources res, Bitmap bitmap)
		{
			Bitmap = bitmap;
		}

		public Bitmap Bitmap { get; set; }

		public virtual Shader.TileMode TileModeX { get; set; }

		public override int IntrinsicWidth {
			get { return Bitmap == null ? -1 : Bitmap.Width; }
		}

		public override int IntrinsicHeight {
			get { return Bitmap == null ? -1 : Bitmap.Height; }
		}

		public override int Opacity {
			get { return (int) Format.Translucent; }
		}

		public override void Draw (Canvas canvas)
		{
		}

		public override void SetAlpha (int alpha)
		{
			paint.Alpha = alpha;
		}

		public override void SetColorFilter (ColorFilter colorFilter)
		{
			paint.SetColorFilter (colorFilter);
		}
	}
}
