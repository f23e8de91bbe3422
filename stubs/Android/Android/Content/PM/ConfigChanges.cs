// Stand-in of the Android platform: the ActivityInfo.CONFIG_* flags (real values).
using System;

namespace Android.Content.PM {

	[Flags]
	public enum ConfigChanges {
		Keyboard = 16,
		KeyboardHidden = 32,
		Orientation = 128,
		ScreenSize = 1024,
		SmallestScreenSize = 2048
	}
}
