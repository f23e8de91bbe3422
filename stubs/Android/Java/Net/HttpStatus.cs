// Stand-in of the Android platform: the HTTP status code enum of java.net.HttpURLConnection; a
// value is the status number.
namespace Java.Net {

	public enum HttpStatus {
	}
}
