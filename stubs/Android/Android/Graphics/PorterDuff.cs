// Stand-in of the Android platform: android.graphics.PorterDuff and its blend modes.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/PorterDuff", DoNotGenerateAcw=true)]
	public class PorterDuff : Java.Lang.Object {

		/// <summary>
		/// Only two blend modes exist in this stub; Android's PorterDuff.Mode has many more, such
		/// as SrcOver.
		/// </summary>
		[Register ("android/graphics/PorterDuff$Mode", DoNotGenerateAcw=true)]
		public sealed class Mode : Java.Lang.Enum {

			public static Mode Darken { get; } = new Mode ("DARKEN");
			public static Mode Multiply { get; } = new Mode ("MULTIPLY");

			Mode (string name)
				: base (name)
			{
			}
		}
	}
}
