/*
 * Places file storage in a Selbevio folder under the user's application-data directory, in a
 * subfolder named by the given app id or else the session's, and reports free space on the drive
 * holding that folder.
 */
using System;
using System.IO;
using Syroza;
using Syroza.Selbevio;
using Syroza.Android;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.App;
using Environment = System.Environment;
using Android.Content.PM;

namespace Syroza.Selbevio.Local
{
	public sealed class DesktopFileStorageProvider : FileStorageProvider
	{
		string root_path;

		public DesktopFileStorageProvider(SessionImplementationBase session, string appId = null)
		{
			string appData = Environment.GetFolderPath (Environment.SpecialFolder.ApplicationData);
			// The path is built once. For example, app id "x" gives ApplicationData/Selbevio/x,
			// and it never changes afterwards.
			root_path = Path.Combine (appData, Path.Combine ("Selbevio", appId ?? session.AppId));
			drive_info = new DriveInfo(Path.GetPathRoot(root_path));
		}

		public override string RootPath {
			get {
				return root_path;
			}
		}

		DriveInfo drive_info;

		public override long AvailableFreeSpace {
			get {
				return drive_info.AvailableFreeSpace;
			}
		}
	}
}
