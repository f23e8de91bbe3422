// Stand-in of the Android platform: one argument of a JNI call.
using System;

namespace Android.Runtime {

	public struct JValue {

		public static JValue Zero = new JValue (IntPtr.Zero);

		// The argument as the caller gave it (a handle for object arguments).
		public readonly object Value;

		public JValue (bool value) { Value = value; }
		public JValue (sbyte value) { Value = value; }
		public JValue (char value) { Value = value; }
		public JValue (short value) { Value = value; }
		public JValue (int value) { Value = value; }
		public JValue (long value) { Value = value; }
		public JValue (float value) { Value = value; }
		public JValue (double value) { Value = value; }
		public JValue (IntPtr value) { Value = value; }
		public JValue (IJavaObject value) { Value = value == null ? IntPtr.Zero : value.Handle; }
	}
}
