// Stand-in of the Android platform: android.content.ContentProvider. The host makes one provider
// per authority the first time a ContentResolver asks for it (see ContentResolver).
using System;
using Android.Content.Res;
using Android.Database;
using Android.OS;
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/ContentProvider", DoNotGenerateAcw=true)]
	public abstract class ContentProvider : Java.Lang.Object {

		protected ContentProvider ()
		{
		}

		protected ContentProvider (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context Context { get; internal set; }

		public abstract bool OnCreate ();
		public abstract ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder);
		public abstract string GetType (Android.Net.Uri uri);
		public abstract Android.Net.Uri Insert (Android.Net.Uri uri, ContentValues values);
		public abstract int Update (Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs);
		public abstract int Delete (Android.Net.Uri uri, string selection, string[] selectionArgs);

		public virtual ParcelFileDescriptor OpenFile (Android.Net.Uri uri, string mode)
		{
			throw new Java.IO.FileNotFoundException ("No files supported by provider at " + uri);
		}

		public virtual AssetFileDescriptor OpenAssetFile (Android.Net.Uri uri, string mode)
		{
			ParcelFileDescriptor fd = OpenFile (uri, mode);
			return fd == null ? null : new AssetFileDescriptor (fd, 0, -1);
		}
	}
}
