// Stand-in of an Android device: its wall clock, one for all of its processes. The device runs with
// libDeviceClock.so (DeviceClock.c) loaded first, which moves the realtime clock the processes read
// (DateTime.Now as well as Java's time) ahead by the milliseconds in the data folder's "clock" file;
// the clock command adds to it. Where the library can't be loaded, only Java's time moves.
using System;
using System.Diagnostics;
using System.IO;

namespace Device {

	static class DeviceClock {

		const string Variable = "ANDROID_DEVICE_CLOCK";

		// In a device started without the library: runs the device again with it, on the same
		// standard input, output and error, and gives its exit code; else null.
		public static int? RunWithClock (string [] args, string data)
		{
			var library = Path.Combine (AppContext.BaseDirectory, "libDeviceClock.so");
			if (Environment.GetEnvironmentVariable (Variable) != null || !File.Exists (library))
				return null;
			var start = new ProcessStartInfo (Environment.ProcessPath) { UseShellExecute = false };
			if (Path.GetFileNameWithoutExtension (Environment.ProcessPath) == "dotnet")
				start.ArgumentList.Add (typeof (DeviceClock).Assembly.Location);
			foreach (var arg in args)
				start.ArgumentList.Add (arg);
			start.Environment ["LD_PRELOAD"] = library;
			start.Environment [Variable] = Path.Combine (data, "clock");
			using (var device = Process.Start (start)) {
				device.WaitForExit ();
				return device.ExitCode;
			}
		}

		// Moves the device's clock ahead; false where only Java's time can be moved.
		public static bool MoveAhead (long milliseconds)
		{
			var file = Environment.GetEnvironmentVariable (Variable);
			if (file == null)
				return false;
			long now = 0;
			if (File.Exists (file))
				long.TryParse (File.ReadAllText (file).Trim (), out now);
			File.WriteAllText (file, (now + milliseconds).ToString ());
			// Each process's clock reads the file again within 200 ms.
			System.Threading.Thread.Sleep (250);
			return true;
		}
	}
}
