// Stand-in of the Android platform: android.graphics.Rect, integer edges.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Rect", DoNotGenerateAcw=true)]
	public sealed class Rect : Java.Lang.Object {

		public Rect ()
		{
		}

		public Rect (int left, int top, int right, int bottom)
		{
			Set (left, top, right, bottom);
		}

		public int Left { get; set; }
		public int Top { get; set; }
		public int Right { get; set; }
		public int Bottom { get; set; }

		public void Set (int left, int top, int right, int bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public int Width ()
		{
			return Right - Left;
		}

		public int Height ()
		{
			return Bottom - Top;
		}

		// Left and top edges are inside, right and bottom outside; an empty rect holds nothing.
		public bool Contains (int x, int y)
		{
			return Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;
		}
	}
}
