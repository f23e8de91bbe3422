// Stand-in of the Android platform: java.io.File, a path on the host's file system.
using System.IO;
using Android.Runtime;

namespace Java.IO {

	[Register ("java/io/File", DoNotGenerateAcw=true)]
	public class File : Java.Lang.Object {

		readonly string path;

		public File (string pathname)
		{
			path = pathname;
		}

		public File (File parent, string child)
		{
			path = parent == null ? child : Path.Combine (parent.path, child);
		}

		public virtual string AbsolutePath {
			get { return Path.GetFullPath (path); }
		}

		// True only when this call made the directory.
		public virtual bool Mkdirs ()
		{
			if (Directory.Exists (path) || System.IO.File.Exists (path))
				return false;
			try {
				Directory.CreateDirectory (path);
				return true;
			} catch (IOException) {
				return false;
			} catch (System.UnauthorizedAccessException) {
				return false;
			}
		}

		public override string ToString ()
		{
			return path;
		}
	}
}
