// Stand-in of the Android platform: android.graphics.Canvas. Nothing is drawn; the canvas keeps
// its bitmap (and so its size) and the depth of its save stack.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Canvas", DoNotGenerateAcw=true)]
	public class Canvas : Java.Lang.Object {

		Bitmap bitmap;
		int save_count = 1;

		public Canvas ()
		{
		}

		public Canvas (Bitmap bitmap)
		{
			SetBitmap (bitmap);
		}

		public virtual int Width {
			get { return bitmap == null ? 0 : bitmap.Width; }
		}

		public virtual int Height {
			get { return bitmap == null ? 0 : bitmap.Height; }
		}

		public virtual void SetBitmap (Bitmap bitmap)
		{
			if (bitmap != null && !bitmap.IsMutable)
				throw new Java.Lang.IllegalStateException ("Immutable bitmap passed to Canvas constructor");
			this.bitmap = bitmap;
		}

		// Returns the depth before the save, as on a device.
		public virtual int Save ()
		{
			return save_count++;
		}

		public virtual void Restore ()
		{
			if (save_count <= 1)
				throw new Java.Lang.IllegalStateException ("Underflow in restore");
			save_count--;
		}

		public virtual void Translate (float dx, float dy)
		{
		}

		public virtual void Concat (Matrix matrix)
		{
		}

		public virtual void DrawColor (Color color)
		{
		}

		public virtual void DrawBitmap (Bitmap bitmap, Matrix matrix, Paint paint)
		{
		}

		public virtual void DrawBitmap (Bitmap bitmap, Rect src, Rect dst, Paint paint)
		{
		}

		public virtual void DrawBitmap (Bitmap bitmap, Rect src, RectF dst, Paint paint)
		{
		}

		public virtual void DrawRoundRect (RectF rect, float rx, float ry, Paint paint)
		{
		}
	}
}
