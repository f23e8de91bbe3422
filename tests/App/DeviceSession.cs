using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

using Xunit.Sdk;

// Each device runs the app's two processes and its server; two at once on CI's two cores run
// past the tests' waits now and then.
[assembly: Xunit.CollectionBehavior (DisableTestParallelization = true)]

namespace Selbevio.Tests
{
	/// <summary>
	/// The app on the device stand-in, driven through the device's commands, with the server
	/// stand-in on a free 127.0.0.1 port; both end on Dispose.
	/// </summary>
	public sealed class DeviceSession : IDisposable
	{
		public static readonly string Root = FindRoot ();

		readonly Process server;
		Process device;
		readonly StringBuilder server_log = new StringBuilder (), device_log = new StringBuilder ();
		BlockingCollection<string> answers;
		readonly System.Collections.Generic.List<string> device_args = new System.Collections.Generic.List<string> ();

		/// <param name="withServer">start the server stand-in and point the app at it</param>
		/// <param name="email">with <paramref name="password"/>: an account of stubs/Server/data.json,
		/// signed in through the signed-out screen (the device's --sign-in)</param>
		/// <param name="otherServer">"127.0.0.1:PORT" of another session's server, for a second device on it</param>
		public DeviceSession (bool withServer = true, string email = null, string password = null, string otherServer = null)
		{
			DataFolder = Path.Combine (Path.GetTempPath (), "selbevio-device-" + Guid.NewGuid ().ToString ("N"));
			var args = new System.Collections.Generic.List<string> ();
			if (otherServer != null) {
				ServerAddress = otherServer;
				args.Add ("--server");
				args.Add (otherServer);
			} else if (withServer) {
				var probe = new TcpListener (IPAddress.Loopback, 0);
				probe.Start ();
				int port = ((IPEndPoint) probe.LocalEndpoint).Port;
				probe.Stop ();
				ServerAddress = "127.0.0.1:" + port;
				server = Start ("Server", server_log, port.ToString ());
				var listening = DateTime.UtcNow.AddSeconds (30);
				while (!ServerLog.Contains ("listening")) {
					if (server.HasExited || DateTime.UtcNow > listening)
						throw new XunitException ("The server stand-in did not start:\n" + ServerLog);
					System.Threading.Thread.Sleep (20);
				}
				args.Add ("--server");
				args.Add (ServerAddress);
			}
			device_args.AddRange (args);
			device_args.Add (DataFolder);
			if (email != null) {
				args.Add ("--sign-in");
				args.Add (email);
				args.Add (password);
			}
			args.Add (DataFolder);
			StartDevice (args);
		}

		void StartDevice (System.Collections.Generic.List<string> args)
		{
			var lines = answers = new BlockingCollection<string> ();
			device = Start ("Device", device_log, args.ToArray ());
			device.OutputDataReceived += (sender, e) => {
				if (e.Data == null)
					lines.CompleteAdding ();
				else
					lines.Add (e.Data);
			};
			device.BeginOutputReadLine ();
		}

		/// <summary>
		/// Ends the app (the device's quit) and starts it again on the same data folder and server,
		/// as after a reboot; whoever was signed in stays signed in.
		/// </summary>
		public void Restart ()
		{
			if (!device.HasExited) {
				device.StandardInput.WriteLine ("quit");
				device.StandardInput.Flush ();
			}
			if (!device.WaitForExit (30000))
				device.Kill (true);
			device.WaitForExit ();
			device.Dispose ();
			StartDevice (device_args);
		}

		public static string FindRoot ()
		{
			var dir = AppContext.BaseDirectory;
			while (!File.Exists (Path.Combine (dir, "Selbevio.sln"))) {
				dir = Path.GetDirectoryName (dir.TrimEnd (Path.DirectorySeparatorChar));
			}
			return dir;
		}

		Process Start (string project, StringBuilder log, params string [] args)
		{
			var start = new ProcessStartInfo ("dotnet") {
				RedirectStandardError = true, RedirectStandardOutput = true, RedirectStandardInput = project == "Device"
			};
			start.ArgumentList.Add (Path.Combine (Root, "stubs", project, "bin", "Debug", "net10.0", project + ".dll"));
			foreach (var arg in args) {
				start.ArgumentList.Add (arg);
			}
			var process = Process.Start (start);
			process.ErrorDataReceived += (sender, e) => {
				lock (log) {
					log.Append (e.Data).Append ('\n');
				}
			};
			process.BeginErrorReadLine ();
			if (project != "Device") {
				process.StandardOutput.ReadToEndAsync ();
			}
			return process;
		}

		/// <summary>Whether the app's main process (the device) has ended, as after a sign-out.</summary>
		public bool HasExited {
			get { return device.HasExited; }
		}

		/// <summary>"127.0.0.1:PORT" of the server stand-in, or null without one.</summary>
		public string ServerAddress { get; private set; }

		/// <summary>The device's data folder (fresh for each session).</summary>
		public string DataFolder { get; private set; }

		public string DeviceLog {
			get { lock (device_log) { return device_log.ToString (); } }
		}

		public string ServerLog {
			get { lock (server_log) { return server_log.ToString (); } }
		}

		/// <summary>
		/// Sends one command and gives its answer (without the closing "."). An "error: " answer
		/// fails the test unless <paramref name="allowError"/> is set.
		/// </summary>
		public string Send (string command, bool allowError = false, int timeoutSeconds = 60)
		{
			// A view or menu item that is not shown yet is waited for, as a person waits for it.
			var shown = DateTime.UtcNow.AddSeconds (15);
			string text = Answer (command, timeoutSeconds);
			while (!allowError && DateTime.UtcNow < shown && (text.StartsWith ("error: no view ")
				|| text.StartsWith ("error: no menu item ") || text.StartsWith ("error: no options menu "))) {
				System.Threading.Thread.Sleep (250);
				text = Answer (command, timeoutSeconds);
			}
			if (!allowError && text.StartsWith ("error: ")) {
				throw new XunitException ("\"" + command + "\" failed: " + text + "the device's log:\n" + DeviceLog);
			}
			return text;
		}

		string Answer (string command, int timeoutSeconds)
		{
			device.StandardInput.WriteLine (command);
			device.StandardInput.Flush ();
			var answer = new StringBuilder ();
			var until = DateTime.UtcNow.AddSeconds (timeoutSeconds);
			for (;;) {
				string line;
				var left = until - DateTime.UtcNow;
				if (left < TimeSpan.Zero || !answers.TryTake (out line, left)) {
					throw new XunitException ("No answer to \"" + command + "\"" + (answers.IsCompleted ? " (the device has ended)" : "") + "; the device's log:\n" + DeviceLog);
				}
				if (line == ".") {
					break;
				}
				answer.Append (line).Append ('\n');
			}
			return answer.ToString ();
		}

		/// <summary>The screen as text (the device's screen command).</summary>
		public string Screen ()
		{
			return Send ("screen");
		}

		/// <summary>Waits until the screen shows the text; gives the screen's lines that hold it.</summary>
		public string WaitFor (string text, int seconds = 30)
		{
			return Send ("wait " + text + " " + seconds, timeoutSeconds: seconds + 60);
		}

		public void Dispose ()
		{
			foreach (var process in new [] { device, server }) {
				if (process == null) {
					continue;
				}
				try {
					if (!process.HasExited) {
						process.Kill (true);
					}
					process.WaitForExit (10000);
				} catch (InvalidOperationException) {
				}
				process.Dispose ();
			}
			try {
				Directory.Delete (DataFolder, true);
			} catch (IOException) {
			} catch (UnauthorizedAccessException) {
			}
		}
	}
}
