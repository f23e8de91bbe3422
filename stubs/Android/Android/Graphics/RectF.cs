// Stand-in of the Android platform: android.graphics.RectF, float edges.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/RectF", DoNotGenerateAcw=true)]
	public class RectF : Java.Lang.Object {

		public RectF ()
		{
		}

		public RectF (float left, float top, float right, float bottom)
		{
			Set (left, top, right, bottom);
		}

		public float Left { get; set; }
		public float Top { get; set; }
		public float Right { get; set; }
		public float Bottom { get; set; }

		public float Width ()
		{
			return Right - Left;
		}

		public float Height ()
		{
			return Bottom - Top;
		}

		public virtual void Set (float left, float top, float right, float bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public virtual void Set (RectF src)
		{
			Set (src.Left, src.Top, src.Right, src.Bottom);
		}
	}
}
