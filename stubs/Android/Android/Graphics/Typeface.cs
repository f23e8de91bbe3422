// Stand-in of the Android platform: android.graphics.Typeface, a font family and style.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Typeface", DoNotGenerateAcw=true)]
	public class Typeface : Java.Lang.Object {

		Typeface (string familyName, TypefaceStyle style)
		{
			FamilyName = familyName;
			Style = style;
		}

		public static Typeface Default { get; } = new Typeface (null, TypefaceStyle.Normal);

		internal string FamilyName { get; private set; }

		public TypefaceStyle Style { get; private set; }

		/// <summary>
		/// The name stays unresolved here; the platform matches installed fonts.
		/// </summary>
		public static Typeface Create (string familyName, TypefaceStyle style)
		{
			return new Typeface (familyName, style);
		}
	}
}
