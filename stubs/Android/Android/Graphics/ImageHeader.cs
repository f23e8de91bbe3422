// Stand-in of the Android platform: reads the pixel size from the header of PNG, GIF and JPEG
// data, the part of decoding that needs no drawing.
namespace Android.Graphics {

	static class ImageHeader {

		public static bool TryGetSize (byte [] d, out int width, out int height)
		{
			width = height = 0;
			if (d == null)
				return false;
			if (d.Length >= 24 && d [0] == 0x89 && d [1] == 'P' && d [2] == 'N' && d [3] == 'G') {
				width = Int32BE (d, 16);
				height = Int32BE (d, 20);
				return true;
			}
			if (d.Length >= 10 && d [0] == 'G' && d [1] == 'I' && d [2] == 'F') {
				width = d [6] | d [7] << 8;
				height = d [8] | d [9] << 8;
				return true;
			}
			if (d.Length < 4 || d [0] != 0xFF || d [1] != 0xD8)
				return false;
			// JPEG: walk the marker segments to the first start-of-frame (SOF0..SOF15 but DHT,
			// JPG and DAC).
			int i = 2;
			while (i + 9 < d.Length && d [i] == 0xFF) {
				int marker = d [i + 1];
				int length = d [i + 2] << 8 | d [i + 3];
				if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
					height = d [i + 5] << 8 | d [i + 6];
					width = d [i + 7] << 8 | d [i + 8];
					return true;
				}
				i += 2 + length;
			}
			return false;
		}

		static int Int32BE (byte [] d, int i)
		{
			return d [i] << 24 | d [i + 1] << 16 | d [i + 2] << 8 | d [i + 3];
		}
	}
}
