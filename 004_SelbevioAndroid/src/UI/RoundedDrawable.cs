/*
 * Draws a bitmap clipped to a rounded rectangle, optionally inside a stroked border, by painting
 * the rectangle with a clamped BitmapShader. OnBoundsChange computes the border and bitmap
 * rectangles from the bounds, the margin and the stroke width. Draw uses those rectangles with the
 * corner radius.
 */
using System;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Syroza.Util;

namespace Selbevio.Android.UI
{
	public class RoundedDrawable : Drawable 
	{
		private Paint bitmap_paint;
		private Paint border_paint;
		private BitmapShader bitmap_shader;
		private RectF bounds_rect = new RectF();
		private RectF bitmap_rect = new RectF();
		private RectF border_rect = new RectF();
		private int margin;
		private float corner_radius;

		public RoundedDrawable(Bitmap bitmap, float cornerRadius, Color borderColor, int borderRadius = 0, int margin = 0)
		{
			Conditions.CheckNotNull(bitmap, "bitmap");
			Conditions.CheckGreaterOrEqual(cornerRadius, 0f, "RoundedDrawable CornerRadius");

			// The intrinsic size is the bitmap's own. Without a border, bitmap_rect keeps this
			// size, since OnBoundsChange resizes it only when there is a border.
			bitmap_rect.Set(0, 0, bitmap.Width, bitmap.Height);
			bitmap_shader = new BitmapShader(bitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp);
			bitmap_paint = new Paint(PaintFlags.AntiAlias);
			bitmap_paint.SetShader(bitmap_shader);

			this.margin = margin;

			corner_radius = cornerRadius;
			// borderRadius is used as the stroke width; zero or less means no border paint, which
			// Draw checks.
			if (borderRadius > 0)
			{
				border_paint = new Paint(PaintFlags.AntiAlias);
				border_paint.Color = borderColor;
				border_paint.StrokeWidth = borderRadius;
				border_paint.SetStyle(Paint.Style.Stroke);
			}
		}

		protected RoundedDrawable(IntPtr handle, JniHandleOwnership transfer)
			: base(handle, transfer)
		{
		}

		public override int Opacity
		{
			get { return (int)Format.Translucent; }
		}

		public override int IntrinsicHeight
		{
			get { return (int)bitmap_rect.Height(); }
		}

		public override int IntrinsicWidth
		{
			get { return (int)bitmap_rect.Width(); }
		}

		protected override void OnBoundsChange(Rect bounds)
		{
			base.OnBoundsChange(bounds);

			// Example: bounds of 100x100, a margin of 4 and a stroke of 2 give border_rect
			// (4,4,96,96) and bitmap_rect (6,6,94,94).
			bounds_rect.Set(margin, margin, bounds.Width() - margin, bounds.Height() - margin);

			border_rect.Set(bounds_rect);
			if (border_paint != null)
			{
				bitmap_rect.Set(
				                border_rect.Left + border_paint.StrokeWidth,
				                border_rect.Top + border_paint.StrokeWidth,
				                border_rect.Right - border_paint.StrokeWidth,
				                border_rect.Bottom - border_paint.StrokeWidth);
			}
		}

		public override void Draw(Canvas canvas)
		{
			float corner_radius = this.corner_radius;

			if (border_paint != null)
			{
				canvas.DrawRoundRect(border_rect, corner_radius, corner_radius, border_paint);

				// The inner corners shrink by the stroke width so they follow the border's inner
				// edge: a radius of 10 and a stroke of 3 give 7, clamped at 0.
				float patternCornerRadius = System.Math.Max(corner_radius - border_paint.StrokeWidth, 0);

				canvas .DrawRoundRect(bitmap_rect, patternCornerRadius, patternCornerRadius, bitmap_paint);
			}
			else
			{
				canvas.DrawRoundRect(bitmap_rect, corner_radius, corner_radius, bitmap_paint);
			}
		}

		public override void SetAlpha(int alpha)
		{
			// Alpha and colour filters apply only to the bitmap paint, not to the border.
			bitmap_paint.Alpha = alpha;
		}

		public override void SetColorFilter(ColorFilter cf)
		{
			bitmap_paint.SetColorFilter(cf);
		}
	}
}
