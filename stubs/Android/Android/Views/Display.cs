// Stand-in of the Android platform: android.view.Display, the screen: its size is the device's.
using Android.Runtime;
using Android.Util;

namespace Android.Views {

	[Register ("android/view/Display", DoNotGenerateAcw=true)]
	public class Display : Java.Lang.Object {

		readonly DisplayMetrics metrics;

		internal Display (DisplayMetrics metrics)
		{
			this.metrics = metrics;
		}

		public virtual int Width {
			get { return metrics.WidthPixels; }
		}

		public virtual int Height {
			get { return metrics.HeightPixels; }
		}

		public virtual void GetMetrics (DisplayMetrics outMetrics)
		{
			outMetrics.SetTo (metrics);
		}
	}
}
