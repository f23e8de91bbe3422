/*
 * Works out which of the app's two processes is running and reports memory figures for it to the
 * ApplicationProcess base. The constructor gets the ActivityManager once and checks the
 * running-process list to decide whether this is the player process. Each memory property queries
 * that manager again every time it is read.
 */
using System;
using System.Linq;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;

using Environment = System.Environment;
using Uri = System.Uri;

using Hyena;
using Hyena.Data;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Local.Sync;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;

using Vernacular;

namespace Selbevio.Android {
    class AndroidApplicationProcess : ApplicationProcess
    {
        private const string TAG = "AndroidApplicationProcess";
		private string process_name;
		private ActivityManager activity_manager;

		public AndroidApplicationProcess (Application application)
		{
			activity_manager = application.GetSystemService (Context.ActivityService) as ActivityManager;
			
			// Determine which process we're running in.
			string player_process_name = application.PackageName + ":remote";
			int current_process_id = global::Android.OS.Process.MyPid();
			
			// A running process counts as the player only when its pid matches ours and its name
			// is the package name plus ":remote". With no match, FirstOrDefault yields false, so
			// the process is treated as the foreground one.
			IsPlayerService = (from pi in activity_manager.RunningAppProcesses
			                   where pi.Pid == current_process_id && pi.ProcessName == player_process_name
			                   select true).FirstOrDefault();
			
			process_name = (IsPlayerService ? "PlayerService" : "Foreground");
			Log.Info(TAG, "{0} started; MemoryUsageLimit = {1} MB; MemoryClass = {2} MB", ProcessName, MemoryUsageLimit / 1024 / 1024, activity_manager.MemoryClass);
		}

		public bool IsPlayerService { get; private set; }
		
        public override string ProcessName
        {
			get { return process_name; }
		}

		public override long MemoryUsageLimit
        {
			get {
			    ActivityManager.MemoryInfo info = new ActivityManager.MemoryInfo();
				activity_manager.GetMemoryInfo(info);
				long availableMemory = info.AvailMem;
				int memoryClass = activity_manager.MemoryClass * 1024 * 1024;
				// MemoryClass is in megabytes and AvailMem is in bytes, so the class is scaled
				// first. For example, a class of 64 gives 67,108,864 bytes; with 500 MB free, the
				// smaller value is 64 MB and the limit is half of it, 32 MB.
				return Math.Min(availableMemory, memoryClass) / 2;
			}
		}
		
		public override long CurrentMemoryUsage
        {
			get { return 0; }
		}
		
		public override long DeviceTotalMemory
        {
			get { return 0; }
		}
		
		public ActivityManager.MemoryInfo MemoryInfo
        {
			get {
				var info = new ActivityManager.MemoryInfo();
				activity_manager.GetMemoryInfo(info);
				return info;
			}
		}
		
		public int MemoryClass
        {
			get { return activity_manager.MemoryClass; }
		}
    }
}
