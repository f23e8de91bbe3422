// Stand-in of an Android device: its volume keys. `key volume-up|volume-down` presses and releases the key
// on the foreground activity, as the key's press and release.
using Android.Views;

namespace Device {

	static partial class Controls {

		static void AddKeys ()
		{
			Add ("key", a => OnMain (() => Key (a)));
		}

		static string Key (string name)
		{
			Keycode code;
			if (name == "volume-up")
				code = Keycode.VolumeUp;
			else if (name == "volume-down")
				code = Keycode.VolumeDown;
			else
				throw new Failure ("usage: key volume-up|volume-down");
			var activity = Foreground ();
			if (activity == null)
				throw new Failure ("no activity is shown");
			if (activity.OnKeyDown (code, new KeyEvent (KeyEventActions.Down, code)))
				activity.OnKeyUp (code, new KeyEvent (KeyEventActions.Up, code));
			return "";
		}
	}
}
