// Stand-in of the Android platform: android.graphics.Color, a packed ARGB colour value.
namespace Android.Graphics {

	public struct Color {

		readonly int argb;

		public Color (int argb)
		{
			this.argb = argb;
		}

		public Color (int r, int g, int b, int a)
		{
			argb = (a & 0xFF) << 24 | (r & 0xFF) << 16 | (g & 0xFF) << 8 | (b & 0xFF);
		}

		public static Color Black { get { return new Color (unchecked ((int) 0xFF000000)); } }
		public static Color White { get { return new Color (unchecked ((int) 0xFFFFFFFF)); } }
		public static Color Transparent { get { return new Color (0); } }

		public static Color Argb (int alpha, int red, int green, int blue)
		{
			return new Color (red, green, blue, alpha);
		}

		public static implicit operator int (Color color)
		{
			return color.argb;
		}
	}
}
