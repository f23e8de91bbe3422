// Stand-in of the Android platform: android.graphics.Matrix, a 3x3 transform of points.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Matrix", DoNotGenerateAcw=true)]
	public class Matrix : Java.Lang.Object {

		// Row-major: scale x, skew x, translate x, skew y, scale y, translate y, 0, 0, 1.
		readonly float [] v = { 1, 0, 0, 0, 1, 0, 0, 0, 1 };

		public Matrix ()
		{
		}

		public virtual bool IsIdentity {
			get { return v [0] == 1 && v [1] == 0 && v [2] == 0 && v [3] == 0 && v [4] == 1 && v [5] == 0; }
		}

		public virtual void SetScale (float sx, float sy)
		{
			v [0] = sx; v [1] = 0; v [2] = 0;
			v [3] = 0; v [4] = sy; v [5] = 0;
		}

		// True when every rectangle maps to a rectangle: no rotation but by quarter turns, no skew.
		public virtual bool RectStaysRect ()
		{
			return (v [1] == 0 && v [3] == 0) || (v [0] == 0 && v [4] == 0);
		}

		// dst becomes the bounds of src's mapped corners; true when that is exact (RectStaysRect).
		public virtual bool MapRect (RectF dst, RectF src)
		{
			float [] xs = new float [4], ys = new float [4];
			float [] cx = { src.Left, src.Right, src.Left, src.Right }, cy = { src.Top, src.Top, src.Bottom, src.Bottom };
			for (int i = 0; i < 4; i++) {
				xs [i] = v [0] * cx [i] + v [1] * cy [i] + v [2];
				ys [i] = v [3] * cx [i] + v [4] * cy [i] + v [5];
			}
			dst.Set (System.Math.Min (System.Math.Min (xs [0], xs [1]), System.Math.Min (xs [2], xs [3])),
				System.Math.Min (System.Math.Min (ys [0], ys [1]), System.Math.Min (ys [2], ys [3])),
				System.Math.Max (System.Math.Max (xs [0], xs [1]), System.Math.Max (xs [2], xs [3])),
				System.Math.Max (System.Math.Max (ys [0], ys [1]), System.Math.Max (ys [2], ys [3])));
			return RectStaysRect ();
		}
	}
}
