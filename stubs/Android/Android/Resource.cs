// Stand-in of the Android platform: android.R, the ids of the platform's own resources (real values;
// Android.Content.Res.Resources holds what they stand for).
namespace Android {

	public sealed class Resource {

		public sealed class Animation {
			public const int FadeIn = 17432576;
		}

		public sealed class Attribute {
			public const int ActionBarSize = 16843499;
		}

		public sealed class Color {
			public const int Black = 17170444;
			public const int PrimaryTextLight = 17170435;
			public const int White = 17170443;
		}

		public sealed class Drawable {
			public const int StatSysWarning = 17301642;
		}

		public sealed class Id {
			public const int Text1 = 16908308;
			public const int Text2 = 16908309;
		}

		public sealed class Integer {
			public const int ConfigMediumAnimTime = 17694721;
			public const int ConfigShortAnimTime = 17694720;
		}

		public sealed class Layout {
			public const int SimpleListItem1 = 17367043;
		}
	}
}
