// Stand-in of the Android platform: android.widget.ImageView, which keeps the drawable it shows.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/ImageView", DoNotGenerateAcw=true)]
	public class ImageView : View {

		public ImageView (Context context)
			: this (context, null, 0)
		{
		}

		public ImageView (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		// From a layout: the drawable of its src.
		public ImageView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			var a = attrs as LayoutInflater.AttributeSet;
			int src = a == null ? 0 : a.GetAttributeResourceValue (LayoutInflater.AttributeSet.AndroidNamespace, "src", 0);
			if (src != 0)
				SetImageResource (src);
		}

		protected ImageView (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Drawable Drawable { get; private set; }

		public virtual void SetImageDrawable (Drawable drawable)
		{
			Drawable = drawable;
		}

		public virtual void SetImageResource (int resId)
		{
			SetImageDrawable (resId == 0 ? null : Resources.GetDrawable (resId));
		}

		public virtual void SetImageBitmap (Bitmap bm)
		{
			SetImageDrawable (bm == null ? null : new BitmapDrawable (Resources, bm));
		}

		public virtual void SetImageURI (Android.Net.Uri uri)
		{
			// Only the URI's path is opened as a file here; Android also opens content and
			// android.resource URIs through the content resolver.
			SetImageDrawable (uri == null ? null : Drawable.CreateFromPath (uri.Path));
		}
	}
}
