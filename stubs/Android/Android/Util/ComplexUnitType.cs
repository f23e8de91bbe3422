// Stand-in of the Android platform: the TypedValue.COMPLEX_UNIT_* units (real values).
namespace Android.Util {

	public enum ComplexUnitType {
		Px = 0,
		Dip = 1,
		Sp = 2
	}
}
