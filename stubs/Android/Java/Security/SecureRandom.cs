// Stand-in of the Android platform: java.security.SecureRandom (only passed as null).
namespace Java.Security {

	public class SecureRandom : Java.Lang.Object {
	}
}
