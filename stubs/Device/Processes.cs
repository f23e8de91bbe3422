// Stand-in of an Android device: the app's other processes. The device program is the app's main process
// (and the system); when a component declared in another process (":remote") is first needed, the
// Android stand-in asks the device to start that process: this program again, on the same data folder,
// told its process name and the socket to reach the main process on. Its log (standard error and output)
// comes out on the device's standard error, each line prefixed with the process name; its standard input
// is its own, so the device's commands stay the main process's. When the device quits, it ends them.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using ProcessChannel = Android.OS.ProcessChannel;

namespace Device {

	static class Processes {

		static readonly List<Process> started = new List<Process> ();

		// In the main process: lets the Android stand-in start the app's other processes.
		public static void Serve (string data)
		{
			ProcessChannel.Launch = (name, socket) => Start (name, socket, data);
			AppDomain.CurrentDomain.ProcessExit += (o, e) => EndAll ();
		}

		static int Start (string name, string socket, string data)
		{
			var start = new ProcessStartInfo (Environment.ProcessPath) {
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			// Run as `dotnet Device.dll` or as the Device program itself.
			if (Path.GetFileNameWithoutExtension (Environment.ProcessPath) == "dotnet")
				start.ArgumentList.Add (typeof (Processes).Assembly.Location);
			foreach (string arg in new [] { "--process", name, "--channel", socket, "--main-pid", Environment.ProcessId.ToString (), data })
				start.ArgumentList.Add (arg);
			// The live-radio SDK's stand-in plays the server's streams in every process.
			if (LiveRadio.Server != null) {
				start.ArgumentList.Add ("--server");
				start.ArgumentList.Add (LiveRadio.Server);
			}
			var process = new Process { StartInfo = start };
			DataReceivedEventHandler log = (o, e) => {
				if (e.Data != null)
					Console.Error.WriteLine ("[" + name + "] " + e.Data);
			};
			process.ErrorDataReceived += log;
			process.OutputDataReceived += log;
			process.Start ();
			process.BeginErrorReadLine ();
			process.BeginOutputReadLine ();
			lock (started)
				started.Add (process);
			return process.Id;
		}

		public static void EndAll ()
		{
			lock (started) {
				foreach (var process in started) {
					try {
						if (!process.HasExited) {
							process.Kill ();
							process.WaitForExit (2000);
						}
					} catch (InvalidOperationException) {
					}
				}
				started.Clear ();
			}
		}
	}
}
