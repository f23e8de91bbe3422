// Stand-in of the Android platform: the Build.VERSION_CODES API levels (real values).
namespace Android.OS {

	public enum BuildVersionCodes {
		Froyo = 8,
		Honeycomb = 11,
		IceCreamSandwich = 14,
		JellyBean = 16,
		JellyBeanMr1 = 17,
		JellyBeanMr2 = 18,
		Kitkat = 19
	}
}
