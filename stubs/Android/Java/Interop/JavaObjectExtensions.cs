// Stand-in of the Android platform: the Java.Interop namespace the bindings name; JavaCast as there.
using System;
using Android.Runtime;

namespace Java.Interop {

	public static class JavaObjectExtensions {

		public static TResult JavaCast<TResult> (this IJavaObject instance)
			where TResult : class, IJavaObject
		{
			return Android.Runtime.Extensions.JavaCast<TResult> (instance);
		}
	}
}
