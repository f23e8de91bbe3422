// Stand-in of the Android platform: java.lang.Enum, the base of bound Java enums.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Enum", DoNotGenerateAcw=true)]
	public abstract class Enum : Object {

		readonly string name;

		protected Enum (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		// A constant of an enum the stand-in declares itself.
		internal Enum (string name)
		{
			this.name = name;
		}

		public string Name ()
		{
			return name;
		}

		public override string ToString ()
		{
			return name ?? base.ToString ();
		}
	}
}
