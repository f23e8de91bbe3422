// Stand-in of the Android platform: java.lang.String, a managed string with a Java peer.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/String", DoNotGenerateAcw=true)]
	public sealed class String : Object, ICharSequence {

		readonly string value;

		public String ()
			: this ("")
		{
		}

		public String (string toCopy)
		{
			value = toCopy;
		}

		public override string ToString ()
		{
			return value;
		}
	}
}
