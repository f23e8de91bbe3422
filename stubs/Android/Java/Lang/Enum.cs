// Stand-in of the Android platform: java.lang.Enum, the base of bound Java enums.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Enum", DoNotGenerateAcw=true)]
	public abstract class Enum : Object {

		protected Enum (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}
	}
}
