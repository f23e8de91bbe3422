// Stand-in of the Android platform: java.security.GeneralSecurityException.
namespace Java.Security {

	public class GeneralSecurityException : Java.Lang.Exception {

		public GeneralSecurityException ()
		{
		}

		public GeneralSecurityException (string message)
			: base (message)
		{
		}
	}
}
