/*
 * Declares presenter option enums for intro actions, photo sources, share service states and share
 * targets.
 */
namespace Syroza.Selbevio.UI.Presenters {

	public enum IntroAction {
		SignIn,
		SignUp
	}

	public enum PhotoSourceTypes {
		Facebook,
		Twitter
	}

	public enum ShareServiceState {
		Connect,
		Share
	}

	public enum ShareType {
		Link,
		Facebook,
		Twitter,
		Selbevio,
		SMS
	}
}
