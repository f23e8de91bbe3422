using System;
using System.Diagnostics;
using System.IO;

using Xunit;

namespace Selbevio.Tests
{
	public class StartTests
	{
		/// <summary>
		/// The device stand-in starts the app as Android does, in a process of its own (the session
		/// is one per process): with nobody signed in, the launcher hands on to the signed-out host.
		/// </summary>
		[Fact]
		public void LauncherReachesTheSignedOutHost ()
		{
			var root = AppContext.BaseDirectory;
			while (!File.Exists (Path.Combine (root, "Selbevio.sln"))) {
				root = Path.GetDirectoryName (root.TrimEnd (Path.DirectorySeparatorChar));
			}
			var device = Path.Combine (root, "stubs", "Device", "bin", "Debug", "net10.0", "Device.dll");
			var data = Path.Combine (Path.GetTempPath (), "selbevio-start-" + Guid.NewGuid ().ToString ("N"));
			var start = new ProcessStartInfo ("dotnet") { RedirectStandardError = true, RedirectStandardOutput = true };
			foreach (var arg in new [] { device, "--seconds", "6", data }) {
				start.ArgumentList.Add (arg);
			}
			using (var process = Process.Start (start)) {
				process.StandardOutput.ReadToEndAsync ();
				var log = process.StandardError.ReadToEnd ();
				Assert.True (process.WaitForExit (60000));
				Assert.Equal (0, process.ExitCode);
				Assert.Contains ("Session is initialized.", log);
				Assert.Contains ("OnResume: MainActivity", log);
				Assert.Contains ("OnResume: GeneralUnauthorizedUserFragmentActivity", log);
				Assert.DoesNotContain ("FATAL EXCEPTION", log);
			}
		}
	}
}
