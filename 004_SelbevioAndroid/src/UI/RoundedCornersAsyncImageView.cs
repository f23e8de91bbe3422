/*
 * An image view that rounds the corners of whatever image it is given and can add a border and
 * margin. The resource, bitmap and drawable setters all lead into SetImageDrawable, which wraps
 * the image in a RoundedDrawable. Drawables that are not bitmaps are first drawn into a bitmap at
 * their bounds or, when those are empty, at the layout's fixed size. A TransitionDrawable has each
 * layer converted, so cross-fades keep the corners. When both the radius and the border width are
 * zero, images pass through unchanged.
 */
using System;
using System.Linq;

using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.Data;

namespace Selbevio.Android.UI
{
	public class RoundedCornersAsyncImageView : AsyncImageView
	{
		private const string TAG = "RoundedCornersAsyncImageView";
		protected int image_margin;
		/// <summary>
		/// The default of 7 pixels holds only for the code and handle constructors; the XML
		/// constructors overwrite it.
		/// </summary>
		protected int corner_radius = 7;
		protected int border_width;
		protected Color border_color;

		public RoundedCornersAsyncImageView (Context context) : base(context)
		{}

		public RoundedCornersAsyncImageView (Context context, IAttributeSet attrs) : base(context, attrs) 
		{
			InitalizeAttributes(context, attrs, 0);
		}

		public RoundedCornersAsyncImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) 
		{
			InitalizeAttributes(context, attrs, defStyle);
		}

		protected RoundedCornersAsyncImageView(IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer)
			: base(handle, transfer)
		{ }


		public int CornerRadius
		{
			get { return corner_radius; }
			// Only stores the value; an image already set keeps its old radius until the next set
			// call.
			set
			{
				if(value != corner_radius)
				{
					corner_radius = value;
				}
			}
		}

		private void InitalizeAttributes(Context context, IAttributeSet attrs, int defStyle) {
			var array = context.ObtainStyledAttributes(attrs, Resource.Styleable.RoundedCornersAsyncImageView, defStyle, 0);

			image_margin = array.GetDimensionPixelSize(Resource.Styleable.RoundedCornersAsyncImageView_image_margin, 0);
			border_width = array.GetDimensionPixelSize(Resource.Styleable.RoundedCornersAsyncImageView_border_width, 0);
			// Falls back to the small rounded-corner dimension when the attribute is absent.
			corner_radius  = array.GetDimensionPixelSize(Resource.Styleable.RoundedCornersAsyncImageView_corner_radius,
			                                             this.Resources.GetDimensionPixelSize(Resource.Dimension.rounded_corner_radius_small));
			border_color = array.GetColor(Resource.Styleable.RoundedCornersAsyncImageView_border_color, (int)Color.Transparent);
			array.Recycle();
		}

		public override void SetImageDrawable(Drawable drawable)
		{
			// Drawables that are already rounded are not wrapped again; this matters because
			// SetImageBitmap calls back in here with a RoundedDrawable.
			if(drawable != null && (drawable is RoundedDrawable) == false && (Math.Max(corner_radius, border_width) > 0))
			{
				drawable = ConvertDrawableToRoundDrawable(drawable, corner_radius, border_color, border_width, image_margin, LayoutParameters);
			}
			base.SetImageDrawable(drawable);
		}

		public override void SetImageBitmap(Bitmap bitmap)
		{
			if(bitmap != null && Math.Max(corner_radius, border_width) > 0)
			{
				SetImageDrawable(new RoundedDrawable(bitmap, corner_radius, border_color, border_width, image_margin));
			} else {
				base.SetImageBitmap(bitmap);
			}
		}

		public override void SetImageResource(int resId)
		{
			// Goes through SetImageDrawable so that resource images, such as placeholders, are
			// rounded too.
			var drawable = Resources.GetDrawable(resId);
			SetImageDrawable(drawable);
		}

		protected static Drawable ConvertDrawableToRoundDrawable(Drawable drawable, int cornerRadius, Color borderColor, int borderWidth, int marginWidth, ViewGroup.LayoutParams layoutParams)
		{
			if(drawable != null) {
				// Each layer of a cross-fade is rounded separately so both the old and new frames
				// keep the corners. A layer whose bitmap cannot be made is kept unrounded.
				if(drawable is TransitionDrawable) {
					var transition_drawable = drawable as TransitionDrawable;
					var layer_count = transition_drawable.NumberOfLayers;
					var layered_drawables = new Drawable[layer_count];
					for(int i = 0; i < layer_count; ++i) {
						var layer = transition_drawable.GetDrawable(i);
						var layer_bitmap = ConvertDrawableToBitmap(layer, layoutParams);
						layered_drawables[i] = layer_bitmap != null ? new RoundedDrawable(layer_bitmap, cornerRadius, borderColor, borderWidth, marginWidth) : layer;
					}
					return new TransitionDrawable(layered_drawables);
				} else { 
					var bitmap = ConvertDrawableToBitmap(drawable, layoutParams);
					// When no bitmap can be made, the original drawable is returned without
					// rounding.
					if (bitmap != null) {
						return new RoundedDrawable(bitmap, cornerRadius, borderColor, borderWidth, marginWidth);
					}
				}
			}
			return drawable;
		}

		protected static Bitmap ConvertDrawableToBitmap(Drawable drawable, ViewGroup.LayoutParams layoutParams) {
			// A BitmapDrawable hands back its own bitmap without drawing anything.
			if(drawable is BitmapDrawable) return (drawable as BitmapDrawable).Bitmap;

			Bitmap bitmap = null;

			int width = drawable.Bounds.Width();
			int height = drawable.Bounds.Height();

			// Bounds are often empty before layout, so the layout size is tried next; a negative
			// MATCH_PARENT or WRAP_CONTENT size still yields no bitmap, and the method returns
			// null.
			if(width <= 0 || height <= 0) {
				if(layoutParams != null) {
					width = layoutParams.Width;
					height = layoutParams.Height;
				}
			}

			if(width > 0 && height > 0) {
				bitmap = Bitmap.CreateBitmap(width, height, Bitmap.Config.Argb8888);
				var canvas = new Canvas(bitmap);
				// The drawable's bounds are changed to the bitmap size as part of drawing it.
				drawable.SetBounds(0, 0, canvas.Width, canvas.Height);
				drawable.Draw(canvas);
			}
			return bitmap;
		}
	}
}
