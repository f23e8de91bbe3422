// Stand-in of the Android platform: android.util.TypedValue, the units of a dimension.
using Android.Runtime;

namespace Android.Util {

	[Register ("android/util/TypedValue", DoNotGenerateAcw=true)]
	public class TypedValue : Java.Lang.Object {

		public static float ApplyDimension (ComplexUnitType unit, float value, DisplayMetrics metrics)
		{
			switch (unit) {
			case ComplexUnitType.Dip:
				return value * metrics.Density;
			case ComplexUnitType.Sp:
				return value * metrics.ScaledDensity;
			default:
				return value;
			}
		}
	}
}
