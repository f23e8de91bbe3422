/*
 * Provides three storage locations as drivers that each report their kind, their root folder and
 * whether that folder can be written: the app's private folder, which is always writable and never
 * created; the app's folder on shared storage, which is writable only while the platform returns
 * one; and a folder given by path, which is created whenever its writability is checked.
 */
using System;
using System.IO;
using Android.Content;

namespace Selbevio.Android.Local
{
	/// <summary>
	/// The app's private files folder.
	/// </summary>
	public class AndroidInternalStorageDriver : IAndroidStorageDriver
	{
		private readonly Context context;

		public AndroidInternalStorageDriver (Context context)
		{
			this.context = context;
		}

		public event EventHandler ConfigurabilityChanged;

		public AndroidStorage StorageType {
			get { return AndroidStorage.Internal; }
		}

		public Java.IO.File RootFile {
			get { return context.FilesDir; }
		}

		public bool CanWriteToStorage {
			get { return true; }
		}

		public bool ShouldCreateRootFile {
			get { return false; }
		}
	}

	/// <summary>
	/// The app's folder on the shared (SD card) storage.
	/// </summary>
	public class AndroidExternalStorageDriver : IAndroidStorageDriver
	{
		private readonly Context context;

		public AndroidExternalStorageDriver (Context context)
		{
			this.context = context;
		}

		public event EventHandler ConfigurabilityChanged;

		public AndroidStorage StorageType {
			get { return AndroidStorage.External; }
		}

		public Java.IO.File RootFile {
			// GetExternalFilesDir returns null when shared storage is unavailable, and it is read
			// anew on each call.
			get { return context.GetExternalFilesDir (null); }
		}

		public bool CanWriteToStorage {
			get { return RootFile != null; }
		}

		public bool ShouldCreateRootFile {
			get { return true; }
		}
	}

	/// <summary>
	/// A folder the user picked.
	/// </summary>
	public class AndroidCustomStorageDriver : IAndroidStorageDriver
	{
		private readonly Java.IO.File root;

		public AndroidCustomStorageDriver (Context context, string path)
		{
			root = new Java.IO.File (path);
		}

		public event EventHandler ConfigurabilityChanged;

		public AndroidStorage StorageType {
			get { return AndroidStorage.Custom; }
		}

		public Java.IO.File RootFile {
			get { return root; }
		}

		public bool CanWriteToStorage {
			get {
				// The result of Mkdirs is ignored because it is false for a folder that already
				// exists; the folder counts as writable whenever it exists afterwards.
				root.Mkdirs ();
				return Directory.Exists (root.AbsolutePath);
			}
		}

		public bool ShouldCreateRootFile {
			get { return true; }
		}
	}
}
