/*
 * Holds constant strings that brand the Android app: package names, display names and the search
 * configuration resource.
 */
using Android.Content;
using Android.Widget;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;

namespace Selbevio.Android
{
    public class PartnerTheme
    {
        public class App
        {
            public const string PackageName = "com.selbevio.android.ui";
            public const string AppBrand = "Selbevio";
            public const string ProductName = "Selbevio";
            public const string UpdatePackageName = "com.selbevio.android.ui";
        }

        public class Search
        {
            /// <summary>
            /// This is an Android resource reference to an XML file, resolved by the platform
            /// rather than used as literal text.
            /// </summary>
            public const string Info = "@xml/theme_selbevio_search_info";
        }
    }
}
