// Stand-in of the Android platform: android.graphics.drawable.LayerDrawable, drawables stacked
// in order; its size is that of its largest layer.
using Android.Runtime;

namespace Android.Graphics.Drawables {

	[Register ("android/graphics/drawable/LayerDrawable", DoNotGenerateAcw=true)]
	public class LayerDrawable : Drawable {

		readonly Drawable [] layers;

		public LayerDrawable (Drawable [] layers)
		{
			// A null array throws NullReferenceException here; Android throws
			// IllegalArgumentException.
			this.layers = (Drawable []) layers.Clone ();
		}

		public virtual int NumberOfLayers {
			get { return layers.Length; }
		}

		public virtual Drawable GetDrawable (int index)
		{
			return layers [index];
		}

		public override int IntrinsicWidth {
			get {
				int w = -1;
				foreach (var d in layers)
					w = System.Math.Max (w, d.IntrinsicWidth);
				return w;
			}
		}

		public override int IntrinsicHeight {
			get {
				int h = -1;
				foreach (var d in layers)
					h = System.Math.Max (h, d.IntrinsicHeight);
				return h;
			}
		}

		/// <summary>
		/// Always Translucent here; Android combines the layers' opacities, so all-opaque layers
		/// give Opaque.
		/// </summary>
		public override int Opacity {
			get { return (int) Format.Translucent; }
		}

		public override void Draw (Canvas canvas)
		{
			foreach (var d in layers)
				d.Draw (canvas);
		}

		public override void SetAlpha (int alpha)
		{
			foreach (var d in layers)
				d.SetAlpha (alpha);
		}

		public override void SetColorFilter (ColorFilter colorFilter)
		{
			foreach (var d in layers)
				d.SetColorFilter (colorFilter);
		}

		protected override void OnBoundsChange (Rect bounds)
		{
			foreach (var d in layers)
				d.Bounds = bounds;
		}
	}
}
