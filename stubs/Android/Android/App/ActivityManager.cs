// Stand-in of the Android platform: android.app.ActivityManager, the "activity" service. The app's
// running processes are this one and those it has a channel to (see Android.OS.ProcessChannel); memory
// figures are the host's as .NET sees them.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/ActivityManager", DoNotGenerateAcw=true)]
	public class ActivityManager : Java.Lang.Object {

		readonly Context context;

		internal ActivityManager (Context context)
		{
			this.context = context;
		}

		// The heap the app may use, in megabytes: the GC's limit (a heap hard limit when one is set, else the host's memory),
		// at most a large phone's 256.
		public virtual int MemoryClass {
			get { return (int) Math.Min (256, GC.GetGCMemoryInfo ().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}

		public virtual void GetMemoryInfo (MemoryInfo outInfo)
		{
			GCMemoryInfo info = GC.GetGCMemoryInfo ();
			// The memory the device has (the GC's limit, the heap hard limit here) less the heap in use; the
			// memory load is the host's, which can exceed that limit.
			outInfo.AvailMem = info.TotalAvailableMemoryBytes - info.HeapSizeBytes;
			outInfo.Threshold = info.TotalAvailableMemoryBytes - info.HighMemoryLoadThresholdBytes;
			outInfo.LowMemory = outInfo.AvailMem <= outInfo.Threshold;
		}

		public virtual IList<RunningAppProcessInfo> RunningAppProcesses {
			get {
				var processes = new List<RunningAppProcessInfo> {
					new RunningAppProcessInfo {
						Pid = Android.OS.Process.MyPid (),
						ProcessName = Android.OS.ProcessChannel.FullName (context, Android.OS.ProcessChannel.Current),
						Importance = ActivityThread.HasResumedActivity ? Importance.Foreground : Importance.Background
					}
				};
				foreach (var peer in Android.OS.ProcessChannel.All)
					processes.Add (new RunningAppProcessInfo {
						Pid = peer.Pid,
						ProcessName = Android.OS.ProcessChannel.FullName (context, peer.Name),
						Importance = Importance.Background
					});
				return processes;
			}
		}

		[Register ("android/app/ActivityManager$MemoryInfo", DoNotGenerateAcw=true)]
		public class MemoryInfo : Java.Lang.Object {

			public long AvailMem { get; set; }
			public bool LowMemory { get; set; }
			public long Threshold { get; set; }
		}

		[Register ("android/app/ActivityManager$RunningAppProcessInfo", DoNotGenerateAcw=true)]
		public class RunningAppProcessInfo : Java.Lang.Object {

			public Importance Importance { get; set; }
			public int Pid { get; set; }
			public string ProcessName { get; set; }
		}
	}
}
