// Stand-in of the Android platform: android.text.TextUtils.
using System.Text;
using Android.Runtime;

namespace Android.Text {

	[Register ("android/text/TextUtils", DoNotGenerateAcw=true)]
	public class TextUtils : Java.Lang.Object {

		// Escapes the characters HTML gives meaning to.
		public static string HtmlEncode (string s)
		{
			var sb = new StringBuilder ();
			foreach (char c in s) {
				switch (c) {
				case '<': sb.Append ("&lt;"); break;
				case '>': sb.Append ("&gt;"); break;
				case '&': sb.Append ("&amp;"); break;
				case '\'': sb.Append ("&#39;"); break;
				case '"': sb.Append ("&quot;"); break;
				default: sb.Append (c); break;
				}
			}
			return sb.ToString ();
		}

		[Register ("android/text/TextUtils$TruncateAt", DoNotGenerateAcw=true)]
		public sealed class TruncateAt : Java.Lang.Enum {

			/// <summary>
			/// Only End and Middle are here; the platform's TruncateAt also has Start and Marquee.
			/// </summary>
			public static TruncateAt End { get; } = new TruncateAt ("END");
			public static TruncateAt Middle { get; } = new TruncateAt ("MIDDLE");

			TruncateAt (string name)
				: base (name)
			{
			}
		}
	}
}
