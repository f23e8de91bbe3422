// Stand-in of the Android platform: the DisplayMetrics.DENSITY_* values (real values).
namespace Android.Util {

	public enum DisplayMetricsDensity {
		Medium = 160
	}
}
