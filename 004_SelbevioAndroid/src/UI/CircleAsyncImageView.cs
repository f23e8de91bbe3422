/*
 * An image view that makes incoming drawables and bitmaps round before showing them. Drawables
 * that are not already RoundedDrawable get a radius of half their larger side and are converted
 * using the border and margin fields from the base class, while bitmaps are wrapped in
 * CircleDrawable and passed through SetImageDrawable.
 */
using System;

using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;

namespace Selbevio.Android.UI
{
	public class CircleAsyncImageView : RoundedCornersAsyncImageView
	{
		private const string TAG = "CircleAsyncImageView";

		public CircleAsyncImageView (Context context) : base(context)
		{

		}

		public CircleAsyncImageView (Context context, IAttributeSet attrs) : base(context, attrs)
		{

		}

		public CircleAsyncImageView (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{

		}

		protected CircleAsyncImageView (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
		{

		}

		public override void SetImageDrawable (Drawable drawable)
		{
			// Null drawables and ones that are already RoundedDrawable go straight to the base
			// view without conversion.
			if (drawable != null && !(drawable is RoundedDrawable)) {
                int width = drawable.Bounds.Width();
                int height = drawable.Bounds.Height();

                if (drawable is BitmapDrawable) {
                    width = ((BitmapDrawable)drawable).Bitmap.Width;
                    height = ((BitmapDrawable)drawable).Bitmap.Height;
                }
                // If neither the bounds nor the bitmap give a positive size, the layout size is
                // used instead.
                if (width <= 0 || height <= 0) {
                    if (LayoutParameters != null) {
	                    width = LayoutParameters.Width;
	                    height = LayoutParameters.Height;
                    }
	            }
                // Half the larger side, so a 120 by 90 image yields radius 60.
                int radius = Math.Max(width, height) / 2;
				drawable = ConvertDrawableToRoundDrawable(drawable, radius, border_color, border_width, image_margin, LayoutParameters);
			}
			base.SetImageDrawable(drawable);
		}

		public override void SetImageBitmap(Bitmap bitmap)
		{
			// A null bitmap is ignored and the current image stays in place.
			if (bitmap != null)
                SetImageDrawable(new CircleDrawable(bitmap, border_color, border_width, image_margin));
		}
	}
}
