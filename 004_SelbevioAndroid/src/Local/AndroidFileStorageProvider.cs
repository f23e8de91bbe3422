using System;
using System.IO;
using Android.Content;
using Syroza.Selbevio.Local;

namespace Selbevio.Android.Local
{
	/// <summary>
	/// The file storage on the storage location the user chose (internal, external or a custom
	/// folder); unavailable until a driver for that location is given through Initialize.
	/// </summary>
	public class AndroidFileStorageProvider : FileStorageProvider
	{
		private readonly Context context;
		private IAndroidStorageDriver driver;

		public AndroidFileStorageProvider (Context context)
		{
			this.context = context;
		}

		public bool IsInitialized {
			get { return driver != null; }
		}

		public void Initialize (IAndroidStorageDriver driver)
		{
			this.driver = driver;
			driver.ConfigurabilityChanged += (o, e) => OnConfigurabilityChanged ();
			ManuallyRefreshState ();
			OnConfigurabilityChanged ();
		}

		public AndroidStorage StorageType {
			get { return driver == null ? AndroidStorage.Unknown : driver.StorageType; }
		}

		public override bool IsAvailable {
			get { return driver != null && driver.CanWriteToStorage && base.IsAvailable; }
		}

		public override bool IsConfigurable {
			get { return driver != null && driver.CanWriteToStorage; }
		}

		public override string RootPath {
			get {
				if (driver == null || driver.RootFile == null) {
					return null;
				}
				if (driver.ShouldCreateRootFile) {
					driver.RootFile.Mkdirs ();
				}
				return driver.RootFile.AbsolutePath;
			}
		}

		public override long AvailableFreeSpace {
			get {
				var root = RootPath;
				return root == null ? 0 : new DriveInfo (root).AvailableFreeSpace;
			}
		}

		public override void ManuallyRefreshState ()
		{
			IsAvailable = driver != null && driver.CanWriteToStorage;
		}
	}

	/// <summary>
	/// The app's private storage, always there.
	/// </summary>
	public class AndroidInternalFileStorageProvider : AndroidFileStorageProvider
	{
		public AndroidInternalFileStorageProvider (Context context) : base (context)
		{
			Initialize (new AndroidInternalStorageDriver (context));
		}
	}
}
