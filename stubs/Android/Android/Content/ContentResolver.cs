// Stand-in of the Android platform: android.content.ContentResolver. A "content:" address goes to the
// app's provider that declares its authority ([ContentProvider] on a class of a loaded assembly),
// made and created once per process; a "file:" address is opened from the host's disk.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/ContentResolver", DoNotGenerateAcw=true)]
	public class ContentResolver : Java.Lang.Object {

		public const string SchemeContent = "content";
		public const string SchemeFile = "file";

		static readonly Dictionary<string, ContentProvider> providers = new Dictionary<string, ContentProvider> ();

		readonly Context context;

		public ContentResolver (Context context)
		{
			this.context = context;
		}

		ContentProvider Acquire (Android.Net.Uri uri)
		{
			string authority = uri.Authority;
			if (uri.Scheme != SchemeContent || authority == null)
				return null;
			lock (providers) {
				ContentProvider provider;
				if (providers.TryGetValue (authority, out provider))
					return provider;
				foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
					if (assembly.IsDynamic)
						continue;
					Type[] types;
					try {
						types = assembly.GetTypes ();
					} catch (System.Reflection.ReflectionTypeLoadException e) {
						types = e.Types;
					}
					foreach (var type in types) {
						if (type == null || type.IsAbstract || !typeof (ContentProvider).IsAssignableFrom (type))
							continue;
						var declared = (ContentProviderAttribute) Attribute.GetCustomAttribute (type, typeof (ContentProviderAttribute), false);
						if (declared == null || Array.IndexOf (declared.Authorities, authority) < 0)
							continue;
						provider = (ContentProvider) Activator.CreateInstance (type, true);
						provider.Context = context.ApplicationContext;
						providers [authority] = provider;
						provider.OnCreate ();
						return provider;
					}
				}
			}
			return null;
		}

		public ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			ContentProvider provider = Acquire (uri);
			return provider == null ? null : provider.Query (uri, projection, selection, selectionArgs, sortOrder);
		}

		public System.IO.Stream OpenInputStream (Android.Net.Uri uri)
		{
			if (uri.Scheme == SchemeFile)
				return System.IO.File.OpenRead (uri.Path);
			ContentProvider provider = Acquire (uri);
			if (provider == null)
				throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
			var fd = provider.OpenAssetFile (uri, "r");
			if (fd == null)
				throw new Java.IO.FileNotFoundException ("Unable to open " + uri);
			return fd.CreateInputStream ();
		}
	}
}
