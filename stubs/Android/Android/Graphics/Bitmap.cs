// Stand-in of the Android platform: android.graphics.Bitmap. Nothing is drawn here: a bitmap
// has a size, a config and a pixel array that only its own copy calls change; a decoded one
// also keeps the encoded bytes it came from, and its size is read from their header.
using Android.Runtime;
using Java.Nio;

namespace Android.Graphics {

	public sealed class Bitmap : Java.Lang.Object {

		readonly Config config;
		byte [] pixels;

		// Sampling divides each side by the sample size, rounded down to a power of 2.
		internal Bitmap (byte [] data, BitmapFactory.Options opts)
		{
			Data = data;
			int width, height, sample = 1;
			ImageHeader.TryGetSize (data, out width, out height);
			while (opts != null && sample * 2 <= opts.InSampleSize)
				sample *= 2;
			Width = width / sample;
			Height = height / sample;
			config = Config.Argb8888;
			IsMutable = opts != null && opts.InMutable;
		}

		Bitmap (int width, int height, Config config, bool isMutable)
		{
			Width = width;
			Height = height;
			this.config = config;
			IsMutable = isMutable;
		}

		internal byte [] Data { get; private set; }

		public int Width { get; private set; }

		public int Height { get; private set; }

		public int Density { get; set; }

		public bool IsMutable { get; private set; }

		public bool IsRecycled { get; private set; }

		public int RowBytes {
			get { return Width * config.BytesPerPixel; }
		}

		byte [] Pixels {
			get {
				if (IsRecycled)
					throw new Java.Lang.IllegalStateException ("Can't call on a recycled bitmap");
				return pixels ?? (pixels = new byte [RowBytes * Height]);
			}
		}

		public static Bitmap CreateBitmap (int width, int height, Config config)
		{
			if (width <= 0 || height <= 0)
				throw new Java.Lang.IllegalArgumentException ("width and height must be > 0");
			return new Bitmap (width, height, config, true);
		}

		// The pixels are kept when the config stays the same; drawing in another config is a
		// device's work, so those start blank.
		public Bitmap Copy (Config config, bool isMutable)
		{
			var copy = new Bitmap (Width, Height, config, isMutable) { Density = Density };
			if (config == this.config)
				copy.pixels = (byte []) Pixels.Clone ();
			return copy;
		}

		public Config GetConfig ()
		{
			return config;
		}

		public void CopyPixelsToBuffer (Java.Nio.Buffer dst)
		{
			((ByteBuffer) dst).Put (Pixels, 0, Pixels.Length);
		}

		public void CopyPixelsFromBuffer (Java.Nio.Buffer src)
		{
			((ByteBuffer) src).Get (Pixels, 0, Pixels.Length);
		}

		public void Recycle ()
		{
			IsRecycled = true;
			pixels = null;
			Data = null;
		}

		[Register ("android/graphics/Bitmap$Config", DoNotGenerateAcw=true)]
		public sealed class Config : Java.Lang.Enum {

			public static Config Alpha8 { get; } = new Config ("ALPHA_8", 1);
			public static Config Rgb565 { get; } = new Config ("RGB_565", 2);
			public static Config Argb8888 { get; } = new Config ("ARGB_8888", 4);

			Config (string name, int bytesPerPixel)
				: base (name)
			{
				BytesPerPixel = bytesPerPixel;
			}

			internal int BytesPerPixel { get; private set; }
		}
	}
}
