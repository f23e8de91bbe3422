// Stand-in of the Android platform: the Context.MODE_* flags of files and preferences.
using System;

namespace Android.Content {

	[Flags]
	public enum FileCreationMode {
		Private = 0
	}
}
