// Stand-in of the Android platform: android.content.SharedPreferences, a named store of typed values.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/SharedPreferences", "", "Android.Content.ISharedPreferencesInvoker")]
	public interface ISharedPreferences : IJavaObject {

		bool Contains (string key);
		ISharedPreferencesEditor Edit ();
		bool GetBoolean (string key, bool defValue);
		int GetInt (string key, int defValue);
		long GetLong (string key, long defValue);
		string GetString (string key, string defValue);
	}
}
