using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

using Xunit;

namespace Selbevio.Tests
{
	/// <summary>
	/// The app runs on the device stand-in in a process of its own (the session is one per
	/// process); what it did is read from its log.
	/// </summary>
	public class StartTests
	{
		static readonly string root = FindRoot ();

		static string FindRoot ()
		{
			var dir = AppContext.BaseDirectory;
			while (!File.Exists (Path.Combine (dir, "Selbevio.sln"))) {
				dir = Path.GetDirectoryName (dir.TrimEnd (Path.DirectorySeparatorChar));
			}
			return dir;
		}

		static Process Start (string project, params string [] args)
		{
			var start = new ProcessStartInfo ("dotnet") { RedirectStandardError = true, RedirectStandardOutput = true };
			start.ArgumentList.Add (Path.Combine (root, "stubs", project, "bin", "Debug", "net10.0", project + ".dll"));
			foreach (var arg in args) {
				start.ArgumentList.Add (arg);
			}
			var process = Process.Start (start);
			process.StandardOutput.ReadToEndAsync ();
			return process;
		}

		/// <summary>
		/// Runs the app for a few seconds on a fresh device and gives its log.
		/// </summary>
		static string RunDevice (params string [] args)
		{
			var data = Path.Combine (Path.GetTempPath (), "selbevio-device-" + Guid.NewGuid ().ToString ("N"));
			using (var process = Start ("Device", args.Append (data).ToArray ())) {
				var log = process.StandardError.ReadToEnd ();
				Assert.True (process.WaitForExit (60000));
				Assert.Equal (0, process.ExitCode);
				Assert.DoesNotContain ("FATAL EXCEPTION", log);
				return log;
			}
		}

		[Fact]
		public void LauncherReachesTheSignedOutHost ()
		{
			var log = RunDevice ("--seconds", "6");

			Assert.Contains ("Session is initialized.", log);
			Assert.Contains ("OnResume: MainActivity", log);
			Assert.Contains ("OnResume: GeneralUnauthorizedUserFragmentActivity", log);
		}

		/// <summary>
		/// With the app pointed at the server stand-in, signing in on the signed-out screen with the
		/// data file's account reaches the signed-in host; a wrong password leaves the app signed out.
		/// </summary>
		[Fact]
		public void SignInReachesTheSignedInHostOnlyWithTheRightPassword ()
		{
			var probe = new TcpListener (IPAddress.Loopback, 0);
			probe.Start ();
			var server_address = "127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop ();
			using (var server = Start ("Server", server_address.Substring (10))) {
				try {
					Assert.Contains ("listening", server.StandardError.ReadLine ());
					server.StandardError.ReadToEndAsync ();

					var signed_in = RunDevice ("--seconds", "8", "--server", server_address, "--sign-in", "ann@example.org", "ann-secret");
					Assert.Contains ("Authentication state change: Authenticating->Authenticated", signed_in);
					Assert.Contains ("Loaded CurrentUser: Ann Lee (s1)", signed_in);
					var after = signed_in.Substring (signed_in.IndexOf ("OnResume: GeneralUnauthorizedUserFragmentActivity"));
					Assert.Contains ("OnResume: MainActivity", after);

					var refused = RunDevice ("--seconds", "8", "--server", server_address, "--sign-in", "ann@example.org", "not-her-password");
					Assert.Contains ("Authentication state change: Authenticating->NotAuthenticated", refused);
					Assert.DoesNotContain ("->Authenticated", refused);
					Assert.DoesNotContain ("Loaded CurrentUser", refused);
					after = refused.Substring (refused.IndexOf ("OnResume: GeneralUnauthorizedUserFragmentActivity"));
					Assert.DoesNotContain ("OnResume: MainActivity", after);
				} finally {
					server.Kill ();
				}
			}
		}
	}
}
