// Stand-in of the Android platform: android.graphics.Shader.
using Android.Runtime;

namespace Android.Graphics {

	[Register ("android/graphics/Shader", DoNotGenerateAcw=true)]
	public class Shader : Java.Lang.Object {

		/// <summary>
		/// Of the platform's tile modes, Mirror is missing here.
		/// </summary>
		[Register ("android/graphics/Shader$TileMode", DoNotGenerateAcw=true)]
		public sealed class TileMode : Java.Lang.Enum {

			public static TileMode Clamp { get; } = new TileMode ("CLAMP");
			public static TileMode Repeat { get; } = new TileMode ("REPEAT");

			TileMode (string name)
				: base (name)
			{
			}
		}
	}
}
