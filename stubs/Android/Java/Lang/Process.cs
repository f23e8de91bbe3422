// Stand-in of the Android platform: java.lang.Process, a program started by Runtime.Exec.
using System.Diagnostics;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Process", DoNotGenerateAcw=true)]
	public class Process : Object {

		readonly System.Diagnostics.Process process;

		internal Process (string [] cmdarray)
		{
			// Standard error stays the host's here; Java's Process pipes it to a stream of its
			// own.
			var info = new ProcessStartInfo (cmdarray [0]) { RedirectStandardOutput = true, UseShellExecute = false };
			for (int i = 1; i < cmdarray.Length; i++)
				info.ArgumentList.Add (cmdarray [i]);
			process = System.Diagnostics.Process.Start (info);
		}

		readonly System.IO.Stream output;

		// One whose output is given whole.
		internal Process (string output)
		{
			this.output = new System.IO.MemoryStream (System.Text.Encoding.UTF8.GetBytes (output));
		}

		public System.IO.Stream InputStream {
			get { return output ?? process.StandardOutput.BaseStream; }
		}

		protected override void Dispose (bool disposing)
		{
			if (disposing && process != null)
				process.Dispose ();
			base.Dispose (disposing);
		}
	}
}
