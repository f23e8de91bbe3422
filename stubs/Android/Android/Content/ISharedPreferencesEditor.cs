// Stand-in of the Android platform: android.content.SharedPreferences.Editor.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/SharedPreferences$Editor", "", "Android.Content.ISharedPreferencesEditorInvoker")]
	public interface ISharedPreferencesEditor : IJavaObject {

		/// <summary>
		/// Unlike the platform's editor, this one has no put, remove or apply methods.
		/// </summary>
		ISharedPreferencesEditor Clear ();
		bool Commit ();
	}
}
