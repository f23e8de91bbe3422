// Stand-in of the Android platform: java.lang.reflect.Method. Class.GetMethod finds no Java
// method here, so no Method is ever made.
using Android.Runtime;

namespace Java.Lang.Reflect {

	[Register ("java/lang/reflect/Method", DoNotGenerateAcw=true)]
	public sealed class Method : Object {

		Method ()
		{
		}

		public Object Invoke (Object obj, params Object [] args)
		{
			throw new IllegalStateException ("no Java method");
		}
	}
}
