// Stand-in of the Android platform: the Configuration.ORIENTATION_* values (real values).
namespace Android.Content.Res {

	public enum Orientation {
		Portrait = 1,
		Landscape = 2
	}
}
