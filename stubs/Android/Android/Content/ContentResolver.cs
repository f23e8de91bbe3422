// Stand-in of the Android platform: android.content.ContentResolver. A "content:" address goes to the
// app's provider that declares its authority ([ContentProvider] on a class of a loaded assembly),
// made and created once per process, in the process its declaration names (a query or file of a
// provider of another process is asked of that process, see Android.OS.ProcessChannel); a "file:"
// address is opened from the host's disk.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.OS;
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

		static Type FindProvider (string authority)
		{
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
					if (declared != null && Array.IndexOf (declared.Authorities, authority) >= 0)
						return type;
				}
			}
			return null;
		}

		// The provider here, or the channel to the process that runs it.
		ContentProvider Acquire (Android.Net.Uri uri, out ProcessChannel remote)
		{
			remote = null;
			string authority = uri.Authority;
			if (uri.Scheme != SchemeContent || authority == null)
				return null;
			lock (providers) {
				ContentProvider provider;
				if (providers.TryGetValue (authority, out provider))
					return provider;
				Type type = FindProvider (authority);
				if (type == null)
					return null;
				if (!ProcessChannel.IsHere (type)) {
					remote = ProcessChannel.To (ProcessChannel.ProcessOf (type), true);
					return null;
				}
				provider = (ContentProvider) Activator.CreateInstance (type, true);
				provider.Context = context.ApplicationContext;
				providers [authority] = provider;
				provider.OnCreate ();
				return provider;
			}
		}

		public ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			ProcessChannel remote;
			ContentProvider provider = Acquire (uri, out remote);
			if (remote != null)
				return remote.Query (uri, projection, selection, selectionArgs, sortOrder);
			return provider == null ? null : provider.Query (uri, projection, selection, selectionArgs, sortOrder);
		}

		public System.IO.Stream OpenInputStream (Android.Net.Uri uri)
		{
			if (uri.Scheme == SchemeFile)
				return System.IO.File.OpenRead (uri.Path);
			ProcessChannel remote;
			ContentProvider provider = Acquire (uri, out remote);
			if (remote != null)
				return System.IO.File.OpenRead (remote.OpenFile (uri, "r"));
			if (provider == null)
				throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
			var fd = provider.OpenAssetFile (uri, "r");
			if (fd == null)
				throw new Java.IO.FileNotFoundException ("Unable to open " + uri);
			return fd.CreateInputStream ();
		}

		// For another process: the path of the file this process's provider opens for the address.
		internal static string OpenPath (Context context, Android.Net.Uri uri, string mode)
		{
			ProcessChannel remote;
			ContentProvider provider = new ContentResolver (context).Acquire (uri, out remote);
			if (provider == null)
				throw new Java.IO.FileNotFoundException ("No content provider: " + uri);
			ParcelFileDescriptor fd = provider.OpenFile (uri, mode);
			if (fd == null)
				throw new Java.IO.FileNotFoundException ("Unable to open " + uri);
			string path = fd.Stream.Name;
			fd.Stream.Dispose ();
			return path;
		}
	}
}
