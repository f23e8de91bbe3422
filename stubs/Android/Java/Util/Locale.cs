// Stand-in of the Android platform: java.util.Locale; the default one is the host's culture.
using System.Globalization;
using Android.Runtime;

namespace Java.Util {

	[Register ("java/util/Locale", DoNotGenerateAcw=true)]
	public sealed class Locale : Java.Lang.Object {

		Locale (string language, string variant)
		{
			Language = language;
			Variant = variant;
		}

		// The invariant culture stands for Java's root locale, whose language is "".
		public static Locale Default {
			get {
				var culture = CultureInfo.CurrentCulture;
				return new Locale (culture.Equals (CultureInfo.InvariantCulture) ? "" : culture.TwoLetterISOLanguageName, "");
			}
		}

		public string Language { get; private set; }

		public string Variant { get; private set; }
	}
}
