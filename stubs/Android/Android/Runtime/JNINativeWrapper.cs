// Stand-in of the Android platform: wraps a callback that Java would call. No Java calls here, so
// the delegate is handed back as it is.
using System;

namespace Android.Runtime {

	public static class JNINativeWrapper {

		public static Delegate CreateDelegate (Delegate dlg)
		{
			if (dlg == null)
				throw new ArgumentNullException ("dlg");
			return dlg;
		}
	}
}
