// Stand-in of the Android platform: android.graphics.drawable.Drawable. It keeps its bounds;
// drawing is left to subclasses and does nothing here.
using System;
using Android.Runtime;

namespace Android.Graphics.Drawables {

	[Register ("android/graphics/drawable/Drawable", DoNotGenerateAcw=true)]
	public abstract class Drawable : Java.Lang.Object {

		Rect bounds = new Rect ();

		protected Drawable ()
		{
		}

		protected Drawable (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		// The image in the file, or null when there is none.
		public static Drawable CreateFromPath (string pathName)
		{
			Bitmap bitmap = BitmapFactory.DecodeFile (pathName);
			return bitmap == null ? null : new BitmapDrawable (bitmap);
		}

		public Rect Bounds {
			get { return bounds; }
			set { SetBounds (value.Left, value.Top, value.Right, value.Bottom); }
		}

		// -1: no size of its own.
		public virtual int IntrinsicWidth {
			get { return -1; }
		}

		public virtual int IntrinsicHeight {
			get { return -1; }
		}

		public abstract int Opacity { get; }

		public abstract void Draw (Canvas canvas);

		public abstract void SetAlpha (int alpha);

		public abstract void SetColorFilter (ColorFilter colorFilter);

		public virtual void SetColorFilter (Color color, PorterDuff.Mode mode)
		{
			SetColorFilter (new PorterDuffColorFilter (color, mode));
		}

		// OnBoundsChange runs only when an edge moves.
		public virtual void SetBounds (int left, int top, int right, int bottom)
		{
			if (bounds.Left == left && bounds.Top == top && bounds.Right == right && bounds.Bottom == bottom)
				return;
			bounds = new Rect (left, top, right, bottom);
			OnBoundsChange (bounds);
		}

		protected virtual void OnBoundsChange (Rect bounds)
		{
		}
	}
}
