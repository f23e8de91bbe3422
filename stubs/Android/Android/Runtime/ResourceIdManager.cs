// Stand-in of the Android platform: Android.Runtime.ResourceIdManager. A device renumbers the ids of
// library resources to the app's when it starts; here the app's Resource class holds the only ids.
namespace Android.Runtime {

	public static class ResourceIdManager {

		public static void UpdateIdValues ()
		{
		}
	}
}
