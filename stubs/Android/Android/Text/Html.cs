// Stand-in of the Android platform: android.text.Html. FromHtml gives the text of the markup:
// line and paragraph breaks become new lines, other tags go, and entities are decoded. The
// styling tags would only change how a device draws the text.
using System.Net;
using System.Text.RegularExpressions;
using Android.Runtime;

namespace Android.Text {

	[Register ("android/text/Html", DoNotGenerateAcw=true)]
	public class Html : Java.Lang.Object {

		public static ISpanned FromHtml (string source)
		{
			string text = Regex.Replace (source, @"<br\s*/?>", "\n", RegexOptions.IgnoreCase);
			text = Regex.Replace (text, @"</?(p|div)(\s[^>]*)?>", "\n\n", RegexOptions.IgnoreCase);
			text = Regex.Replace (text, @"<[^>]*>", "");
			text = Regex.Replace (WebUtility.HtmlDecode (text), @"\n{3,}", "\n\n");
			return new SpannableString (text.Trim ('\n'));
		}
	}
}
