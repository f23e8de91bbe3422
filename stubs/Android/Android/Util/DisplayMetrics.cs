// Stand-in of the Android platform: android.util.DisplayMetrics, the size and density of a display.
using Android.Runtime;

namespace Android.Util {

	/// <summary>
	/// Copies these five fields only; the platform's setTo also copies xdpi and ydpi.
	/// </summary>
	[Register ("android/util/DisplayMetrics", DoNotGenerateAcw=true)]
	public class DisplayMetrics : Java.Lang.Object {

		public DisplayMetrics ()
		{
		}

		public float Density { get; set; }
		public DisplayMetricsDensity DensityDpi { get; set; }
		public float ScaledDensity { get; set; }
		public int HeightPixels { get; set; }
		public int WidthPixels { get; set; }

		public void SetTo (DisplayMetrics o)
		{
			Density = o.Density;
			DensityDpi = o.DensityDpi;
			ScaledDensity = o.ScaledDensity;
			HeightPixels = o.HeightPixels;
			WidthPixels = o.WidthPixels;
		}
	}
}
