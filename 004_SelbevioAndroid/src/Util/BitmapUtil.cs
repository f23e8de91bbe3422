using System;
using Android.Graphics;
using System.Drawing;
using Syroza.Selbevio.Util;
using Java.Nio;
using Hyena;
using Color = System.Drawing.Color;

namespace Selbevio.Android.Util
{
    public static class BitmapUtil
    {
        static readonly string TAG = "BitmapUtil";

        public static Bitmap GetScaled(Bitmap bitmap, Size scaledToSize)
        {
            // Arguably, we should threadpool this
            return SaneCreateScaledBitmap(bitmap, scaledToSize.Width, scaledToSize.Height, false);
        }

        /// <summary>
        /// The crop offsets centre the crop. For example, a 500x400 bitmap cropped to 300x300 gives
        /// x=100 and y=50. A crop larger than the bitmap makes an offset negative, and
        /// SaneCreateBitmap then throws.
        /// </summary>
        public static Bitmap GetCenterCropped(Bitmap bitmap, Size cropSize)
        {
            int x = (bitmap.Width - cropSize.Width) / 2;
            int y = (bitmap.Height - cropSize.Height) / 2;
            return SaneCreateBitmap(bitmap, 
                                    x, 
                                    y,
                                    cropSize.Width,
                                    cropSize.Height,
                                    null, false);
        }

        /// <summary>
        /// Draws the source at the origin onto a new bitmap of the same size. With destroyOriginal
        /// set, the input is recycled and must not be used afterwards.
        /// </summary>
        public static Bitmap ConvertToConfig(Bitmap bitmap, Bitmap.Config config, bool destroyOriginal = false)
        {
            Bitmap resultBitmap = Bitmap.CreateBitmap(bitmap.Width, bitmap.Height, config);
            var canvas = new Canvas(resultBitmap);
            canvas.DrawBitmap(bitmap, new Matrix(), new Paint());

            if (destroyOriginal)
            {
                bitmap.Recycle();
            }
            return resultBitmap;
        }

        /// <summary>
        /// Overwrites the pixels of the given bitmap, so it must be mutable. The pixel bytes are
        /// handed to ImageUtil as-is; GetScaleBlurred converts to ARGB_8888 before calling this.
        /// With numBlurs of 0, the original bytes are written back unchanged.
        /// </summary>
        public static Bitmap InPlaceBlur(Bitmap bitmap, int radius, int numBlurs, bool computeProminentColor,
                                         out Color prominentColor)
        {
            // Read Bitmap into a byte[] array
            ByteBuffer buffer = ByteBuffer.Allocate(bitmap.RowBytes * bitmap.Height);
            bitmap.CopyPixelsToBuffer(buffer);
            byte[] imageData = new byte[buffer.Capacity()];
            // CopyPixelsToBuffer leaves the position at the end. Without the rewind, Get would
            // read from the end of the buffer.
            buffer.Rewind();
            buffer.Get(imageData);
            buffer = null;

            // Find prominent color, which is mean RGBA values, of original image
            if (computeProminentColor)
            {
                prominentColor = ImageUtil.GetProminentColor(imageData);
            }
            else
            {
                prominentColor = Color.Black;
            }

            // Make a blurred version by blurring numBlurs times, even #s is best
            byte[] blurredImage = imageData;
            for (int i = 0; i < numBlurs; i++)
            {
                blurredImage = ImageUtil.GetBlurred(blurredImage, 0, bitmap.Width, bitmap.Height, radius);
            }

            // A null result leaves the bitmap's pixels as they were.
            if(blurredImage == null)
            {
                Log.Error(TAG, "ImageUtil.GetBlurred returned null! Returning original.");
                return bitmap;
            }

            // Print blurred bitmap
            buffer = ByteBuffer.Wrap(blurredImage);
            bitmap.CopyPixelsFromBuffer(buffer);

            return bitmap;
        }

        /// <summary>
        /// Does not mutate bitmap in place.
        /// 
        /// 
        /// outputSize is the request final size, but the input bitmap is cropped to match at a max padding factor
        /// 
        /// this method may not return the same bitmap GetWestinghouseBlur(bitmap, outputSize)
        /// </summary>
        public static Bitmap GetWestinghouseBlur(this Bitmap bitmap, Size outputSize, out Color prominentColor, bool computeProminentColor)
        {
			prominentColor = Color.Black;

			// A Handle of zero means the managed wrapper no longer refers to a native bitmap.
			if(bitmap == null || bitmap.Handle == System.IntPtr.Zero)
			{
				Log.Error (TAG, "GetWestinghouseBlur: given a null or a disposed bitmap, returning null");
				return null;
			}

			//
			// Pre-computing the scale and crop ratios. Fitting bitmap on *LARGEST* will result in blur crop
			// where as fitting bitmap to *SMALLEST* will result in scaled (smaller) bitmap for height or width.
			//
			// The advantages of this approach it that we minimize the scaling and cropping we have to do
			// while maximizing the space we have to paint to, which leads us to the much faster fastblur method
			//
			if(!CheckValidDimensions(outputSize.Width, outputSize.Height))
			{
				Log.Error (TAG, "GetWestinghouseBlur: invalid outputSize: {0} x {1}", outputSize.Width, outputSize.Height);
				// An invalid outputSize returns the input bitmap itself, whereas the checks in
				// GetScaleBlurred return null.
				return bitmap;
			}
			var shortestSideLength = Math.Min(outputSize.Width, outputSize.Height);
			var longSideLength = Math.Max(outputSize.Width, outputSize.Height);

			// The input is fitted to a square 1.875 times the longer output side. For example, a
			// 720x1280 output gives a 2400x2400 target.
			double scale = longSideLength * 1.8750;
			Size scaledToSize = new Size((int)scale, (int)scale);

			// Good rule of thumb is about 15-20% of the total (shortest) size.
			var blurRadius = 10;

			// Good results seen at 2x 
			var numBlurs = 2;

			// This makes GetScaled on the bitmap buffer much faster.
			// Does not make the actual fastblur any faster and introduces
			// some scaling artifacts, so it's just to be used for a).
			// generating images on slower devices, and b). skipping a call
			// to GetScaled outside of this library
			float speedOptimizeScaleDownRatio = 1.0f;
			// The shorter side is capped at 480 pixels before blurring. For a 1080x1920 output the
			// ratio is 480/1080, about 0.444.
			if(shortestSideLength > 480) {
				speedOptimizeScaleDownRatio = (float)480 / shortestSideLength;
			}

			Bitmap resultBitmap = GetScaleBlurred(bitmap, scaledToSize, outputSize, 
			                                      out prominentColor, computeProminentColor,
			                                      speedOptimizeScaleDownRatio,
									                blurRadius, numBlurs);

			return resultBitmap;
        }

        /// <summary>
        /// Convenience overload that skips the prominent colour and discards it.
        /// </summary>
        public static Bitmap GetWestinghouseBlur(Bitmap bitmap, Size outputSize)
        {
            Color ignored = Color.Black;
	        return GetWestinghouseBlur(bitmap, outputSize, out ignored, false);
        }

        /// <summary>
        /// If you specify a speed optmization value of less than 1.0, then the bitmap being blurred will
        /// be scaled by that ratio before processing it for speed optmization.
        /// 
        /// This makes GetScaled on the bitmap buffer much faster.
        /// 
        /// Does not make the actual fastblur any faster and introduces
        /// some scaling artifacts, so it's just to be used for a).
        /// generating images on slower devices, and b). skipping a call
        /// to GetScaled outside of this library
        /// </summary>
        public static Bitmap GetScaleBlurred(Bitmap bitmap, Size scaleToSize, Size outputSize,
                                             out Color prominentColor, bool computeProminentColor = false,
                                             float speedOptimizeScaleDownRatio = 1.0f,
                                             int radius = 10, int numBlurs = 2)
        {
            prominentColor = Color.Black;
			if(!CheckValidDimensions(outputSize.Width, outputSize.Height))
			{
				Log.Error (TAG, "GetScaleBlurred: outputSize has invalid dimensions > 0: {0} x {1}", outputSize.Width, outputSize.Height);
				return null;
			}
			if(!CheckValidDimensions(bitmap.Width, bitmap.Height))
			{
				Log.Error (TAG, "GetScaleBlurred: input bitmap has invalid dimensions: {0} x {1}", bitmap.Width, bitmap.Height);
				return null;
			}
			if(!CheckValidDimensions(scaleToSize.Width, scaleToSize.Height))
			{
				Log.Error (TAG, "GetScaleBlurred: scaleToSize has invalid dimensions: {0} x {1}", scaleToSize.Width, scaleToSize.Height);
				return null;
			}
			if(radius <= 0 || numBlurs <= 0) 
			{
				Log.Error (TAG, "Illegal radius: {0} and/or numBlurs: {1} values, both must be > 0", radius, numBlurs);
				return null;
			}
			if (speedOptimizeScaleDownRatio <= 0 || speedOptimizeScaleDownRatio > 1) 
			{
				Log.Error (TAG, "Invalid speedOptimizeScaleDownRatio, value must be between 0 and 1, got: {0}", speedOptimizeScaleDownRatio);
				return null;
			}

			// For example, a 600x600 bitmap fitted to 2400x2400 gives a ratio of 4. A 720x1280
			// output then needs a centred 180x320 crop of the input. The returned bitmap is this
			// crop size, or smaller after the speed scale, not outputSize.
			float widthRatio = (float)scaleToSize.Width / bitmap.Width;
			float heightRatio = (float)scaleToSize.Height / bitmap.Height;
            Size cropSize = new Size((int)Math.Round(outputSize.Width / widthRatio),
                                     (int)Math.Round(outputSize.Height / heightRatio));
			Bitmap scaledCropped = GetCenterCropped(bitmap, cropSize);

			// Speed optimization
			if(speedOptimizeScaleDownRatio < 1)
			{
				// With a 720-pixel short side, the ratio is 0.667 and the 180x320 crop becomes
				// 120x213.
				scaledCropped = GetScaled(scaledCropped, 
				                          new Size((int)(cropSize.Width * speedOptimizeScaleDownRatio), 
				         	                       (int)(cropSize.Height * speedOptimizeScaleDownRatio)));
			}

			// Blurring works on ARGB_8888, in a bitmap that is not the caller's own
			if(scaledCropped.GetConfig() != Bitmap.Config.Argb8888 || scaledCropped == bitmap) 
			{
				Log.Info (TAG, "Bitmap is not in expected config, attempting to convert it.");
				scaledCropped = ConvertToConfig(scaledCropped, Bitmap.Config.Argb8888, scaledCropped != bitmap);
				var attemptedConfig = scaledCropped.GetConfig();
				if(attemptedConfig == null || attemptedConfig != Bitmap.Config.Argb8888)
				{
					var configName = (attemptedConfig != null) ? attemptedConfig.Name() : "NULL";
					Log.Wtf (TAG, "Conversion from config: {0}, to ARGB_8888 failed.", configName);
					return null;
				}
			}

			// Any exception from blurring is logged and turned into a null result, so callers only
			// ever see null on failure.
			try {
				InPlaceBlur(scaledCropped, radius, numBlurs, computeProminentColor, out prominentColor);
			} catch (Exception ex) {
				var configName = "NULL";
				if(scaledCropped != null && scaledCropped.GetConfig() != null)
				{
					configName = scaledCropped.GetConfig().Name();
				}

				Log.Wtf(TAG, ex, "Exception while blurring bitmap.", "Input had config of: {0}", configName);

				scaledCropped = null;
			}

			return scaledCropped;
        }

        static bool CheckValidDimensions(int w, int h)
        {
            // Both sides must be at least one pixel.
            return (w >= 1 && h >= 1);
        }

        static void AssertXYPositive(int x, int y)
        {
            if (x < 0)
            {
                throw new ArgumentOutOfRangeException("x must be >= 0");
            }
            if (y < 0)
            {
                throw new ArgumentOutOfRangeException("y must be >= 0");
            }
        }

        static void AssertValidDimensions(int w, int h)
        {
            if (w <= 0)
            {
                throw new ArgumentOutOfRangeException("width must be > 0");
            }
            if (h <= 0)
            {
                throw new ArgumentOutOfRangeException("height must be > 0");
            }
        }
        /// <summary>
        /// Specifies a rectangle of the source bitmap on which we'll draw True Blue.
		/// Doesn't mutate source bitmap, however may return the source if
		/// the source passes the "is identity check" below.
        /// </summary>
        public static Bitmap SaneCreateBitmap(Bitmap source, int x, int y, int width, int height,
                                       Matrix m, bool filter)
        {
			// From Bitmap.cs

            AssertXYPositive(x, y);
            // Bounds are checked before any allocation, so invalid rectangles throw
            // ArgumentOutOfRangeException and nothing is created.
            AssertValidDimensions(width, height);

            if (x + width > source.Width)
            {
                throw new ArgumentOutOfRangeException("x + width must be <= bitmap.width()");
            }
            if (y + height > source.Height)
            {
                throw new ArgumentOutOfRangeException("y + height must be <= bitmap.height()");
            }

            // check if we can just return our argument unchanged
            if (!source.IsMutable && x == 0 && y == 0 &&
                    width == source.Width && height == source.Height)
            {
                // OK? If so, we don't need to check if default app density stuff is relevant here?
                if (m == null || m.IsIdentity)
                {
                    // The same instance is returned here, so the caller must not recycle the
                    // result separately from the source.
                    return source;
                }
            }

            int neww = width;
            int newh = height;
            Canvas canvas = new Canvas();
            Bitmap bitmap;
            Paint paint;
            Rect srcR = new Rect(x, y, x + width, y + height);
            RectF dstR = new RectF(0, 0, width, height);

            Bitmap.Config newConfig = Bitmap.Config.Argb8888;
            // Rgb565 and Alpha8 are kept as they are. Every other config, including null, becomes
            // ARGB_8888.
            Bitmap.Config config = source.GetConfig();
            // GetConfig() can return null, it seems
			if (config != null)
            {
                if (config == Bitmap.Config.Rgb565)
                {
                    newConfig = Bitmap.Config.Rgb565;
                }
                else if (config == Bitmap.Config.Alpha8)
                {
                    newConfig = Bitmap.Config.Alpha8;
                }
                else
                {
                    newConfig = Bitmap.Config.Argb8888;
                }
            }

            if (m == null || m.IsIdentity)
            {
                bitmap = Bitmap.CreateBitmap(neww, newh, newConfig);
                paint = null;
                /* nothing handled specially */
            }
            else
            {
                // A matrix that rotates or skews leaves corners uncovered, so the result is forced
                // to ARGB_8888 to keep transparency, and anti-aliasing is enabled.
                bool transformed = !m.RectStaysRect();

                RectF deviceR = new RectF();
                m.MapRect(deviceR, dstR);

                // Output size comes from the mapped rectangle. For example, scaling a 180x320
                // rectangle by 4 gives 720x1280.
                neww = (int)Math.Round((double)deviceR.Width());
                newh = (int)Math.Round((double)deviceR.Height());

                bitmap = Bitmap.CreateBitmap(neww, newh,
                        transformed ? Bitmap.Config.Argb8888 : newConfig);

                // Shifts the mapped rectangle so it starts at the bitmap's origin; a negative
                // mapped origin would otherwise be drawn off-canvas.
                canvas.Translate(-deviceR.Left, -deviceR.Top);
                canvas.Concat(m);

                paint = new Paint();
                paint.FilterBitmap = filter;
                if (transformed)
                {
                    paint.AntiAlias = true;
                }
            }

            /*
             * The new bitmap was created from a known bitmap source so assume that
             * they use the same density
             */
            bitmap.Density = source.Density;

            canvas.SetBitmap(bitmap);

            canvas.DrawBitmap(source, srcR, dstR, paint);

            return bitmap;
        }

        /// <summary>
        /// Here to also do an out-of-process crop
        /// </summary>
        public static Bitmap SaneCreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter)
        {
            Matrix m = new Matrix();
            int width = src.Width;
            int height = src.Height;

            // For example, 200x100 scaled to 400x400 gives sx=2 and sy=4. The whole source is
            // passed, and the matrix sets the final size after rounding.
            float sx = (float)dstWidth / (float)width;
            float sy = (float)dstHeight / (float)height;

            m.SetScale(sx, sy);
            return SaneCreateBitmap(src, 0, 0, width, height, m, filter);
        }
    }
}
