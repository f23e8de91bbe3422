// Stand-in of the Android platform: the interface of every managed peer of a Java object.
using System;

namespace Android.Runtime {

	public interface IJavaObject : IDisposable {
		IntPtr Handle { get; }
	}
}
