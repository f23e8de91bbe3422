// Stand-in of the Android platform: android.content.pm.PackageManager. The only package installed is
// the app itself: its version is the app assembly's, its meta-data and launcher come from the
// [Application], [MetaData], [Activity] and [IntentFilter] declarations of its classes.
using System;
using System.Reflection;
using Android.App;
using Android.OS;
using Android.Runtime;

namespace Android.Content.PM {

	[Register ("android/content/pm/PackageManager", DoNotGenerateAcw=true)]
	public class PackageManager : Java.Lang.Object {

		readonly Context context;

		public PackageManager (Context context)
		{
			this.context = context;
		}

		Assembly App (string packageName)
		{
			Context app = context.ApplicationContext;
			if (packageName != app.PackageName)
				throw new NameNotFoundException (packageName);
			return app.GetType ().Assembly;
		}

		/// <summary>
		/// The flags are ignored and only VersionName is set, whereas the platform fills many
		/// fields.
		/// </summary>
		public virtual PackageInfo GetPackageInfo (string packageName, PackageInfoFlags flags)
		{
			Assembly app = App (packageName);
			var version = (AssemblyInformationalVersionAttribute) Attribute.GetCustomAttribute (app, typeof (AssemblyInformationalVersionAttribute));
			return new PackageInfo { VersionName = version != null ? version.InformationalVersion : app.GetName ().Version.ToString () };
		}

		public virtual ApplicationInfo GetApplicationInfo (string packageName, PackageInfoFlags flags)
		{
			Assembly app = App (packageName);
			var info = new ApplicationInfo { PackageName = packageName };
			if ((flags & PackageInfoFlags.MetaData) == 0)
				return info;
			info.MetaData = new Bundle ();
			foreach (var type in app.GetTypes ()) {
				if (!Attribute.IsDefined (type, typeof (ApplicationAttribute), false))
					continue;
				// A resource entry is stored as its reference text, whereas the platform stores
				// the resource's integer id.
				foreach (MetaDataAttribute data in Attribute.GetCustomAttributes (type, typeof (MetaDataAttribute), false))
					info.MetaData.PutString (data.Name, data.Value ?? data.Resource);
			}
			return info;
		}

		// The activity declared as the main launcher, or null for a package that is not installed.
		public virtual Intent GetLaunchIntentForPackage (string packageName)
		{
			Assembly app;
			try {
				app = App (packageName);
			} catch (NameNotFoundException) {
				return null;
			}
			foreach (var type in app.GetTypes ()) {
				var activity = (ActivityAttribute) Attribute.GetCustomAttribute (type, typeof (ActivityAttribute), false);
				if (activity == null || !typeof (Activity).IsAssignableFrom (type))
					continue;
				bool launcher = activity.MainLauncher;
				foreach (IntentFilterAttribute filter in Attribute.GetCustomAttributes (type, typeof (IntentFilterAttribute), false))
					launcher |= Array.IndexOf (filter.Actions, Intent.ActionMain) >= 0 && filter.Categories != null
						&& Array.IndexOf (filter.Categories, Intent.CategoryLauncher) >= 0;
				if (launcher)
					return new Intent (Intent.ActionMain).SetClass (context, type).AddFlags (ActivityFlags.NewTask);
			}
			return null;
		}

		public class NameNotFoundException : Android.Util.AndroidException {

			public NameNotFoundException (string name)
				: base (name)
			{
			}
		}
	}
}
