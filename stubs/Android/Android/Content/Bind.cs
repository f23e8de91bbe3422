// Stand-in of the Android platform: the Context.BIND_* flags of BindService.
using System;

namespace Android.Content {

	[Flags]
	public enum Bind {
		AutoCreate = 1
	}
}
