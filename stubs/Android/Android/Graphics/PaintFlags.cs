// Stand-in of the Android platform: the flags of android.graphics.Paint.
using System;

namespace Android.Graphics {

	[Flags]
	public enum PaintFlags {
		AntiAlias = 1
	}
}
