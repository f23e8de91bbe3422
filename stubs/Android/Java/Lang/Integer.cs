// Stand-in of the Android platform: java.lang.Integer, a boxed int.
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Integer", DoNotGenerateAcw=true)]
	public sealed class Integer : Object {

		readonly int value;

		public Integer (int value)
		{
			this.value = value;
		}

		public int IntValue ()
		{
			return value;
		}

		public override string ToString ()
		{
			return value.ToString ();
		}
	}
}
