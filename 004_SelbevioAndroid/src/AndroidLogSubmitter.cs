/*
 * Builds the Android-specific sections of a diagnostic log report: a header of user, device,
 * playback, time, storage, memory and process details, a networking section, and a tail of recent
 * logcat output. The three overrides each append to the StringBuilder passed in by the caller, and
 * most values are read through lambdas handed to SafeProperty. A nested handler forwards uncaught
 * Java exceptions to SubmitCrashLog on the submitter that created it.
 */
using System;
using System.IO;
using System.Text;

using Android.App;
using Android.Net.Wifi;
using JavaType = Java.Lang.Object;
using JavaThread = Java.Lang.Thread;
using JavaThrowable = Java.Lang.Throwable;
using JavaDalvikOperatingSystem = Java.Lang.Runtime;
using AndroidDevice = Android.OS.Build;
using AndroidDeviceVersion = Android.OS.Build.VERSION;

using Hyena;
using Syroza;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Selbevio.Android;
using Selbevio.Android.Util;
using Selbevio.Android.Player;
using Selbevio.Android.MobileCarrier;
using Syroza.Selbevio.Util;

namespace Selbevio.Android
{
	class AndroidLogSubmitter : LogSubmitterBase
	{
		/// <summary>
		/// Capacity of the ring buffer in AppendLog, so only the newest 512 lines read from logcat
		/// are kept.
		/// </summary>
		const int MAX_LOG_LINES = 512;

		/// <summary>
		/// Arguments for Runtime.Exec. They dump the most recent 1024 entries and exit (-t), format
		/// each entry with thread and time columns (-v threadtime), and narrow the output by the -s
		/// tag filter. AppendLog then keeps only the last MAX_LOG_LINES of these.
		/// </summary>
		static string[] logcat_command_line = new string[] { "logcat", "-t", "1024", "-v", "threadtime", "-s", "*:E System.err:* SELBEVIO:* MediaPlayer:*" };

		/// <summary>
		/// Created by the constructor and bound to this submitter. It is public so callers can
		/// install it as a Java thread's uncaught exception handler.
		/// </summary>
		public readonly DalvikUncaughtExceptionHandler JavaUncaughtExceptionHandler;

		public AndroidLogSubmitter ()
		{
			// Base initialization runs first, so the handler built next holds a reference to an
			// already initialized submitter.
			Initialize ();

			JavaUncaughtExceptionHandler = new DalvikUncaughtExceptionHandler (this);
		}

		protected override string AppName {
			get {
				return "android";
			}
		}

		/// <summary>
		/// Subclasses Java.Lang.Object so it can be handed to Java APIs. It forwards each uncaught
		/// Throwable's message and stack trace to the owning submitter's crash log.
		/// </summary>
		public class DalvikUncaughtExceptionHandler : JavaType, JavaThread.IUncaughtExceptionHandler
		{
			AndroidLogSubmitter log_submitter;

			public DalvikUncaughtExceptionHandler (AndroidLogSubmitter logSubmitter)
			{
				log_submitter = logSubmitter;
			}

			void JavaThread.IUncaughtExceptionHandler.UncaughtException (JavaThread thread, JavaThrowable ex)
			{
				this.log_submitter.SubmitCrashLog (ex.Message, ex.StackTrace);
			}
		}

		/// <summary>
		/// Appends groups in this order: user id and email, device build fields, playback
		/// configuration, time and app version, storage settings, memory figures, and running
		/// processes, with a blank line after each group.
		/// </summary>
		protected override void AppendHeader (StringBuilder sb)
		{
			// User information
			sb.AppendLine ("User id   : " + SafeProperty (() => (string)Session.CurrentUser.ObjectKey));
			sb.AppendLine ("User email: " + SafeProperty (() => Session.CurrentUser.Email));
			sb.AppendLine ();

			// Device information
			sb.AppendLine ("Manufacturer      : " +
				SafeProperty (() => AndroidDevice.Manufacturer));
			sb.AppendLine ("Model             : " +
				SafeProperty (() => AndroidDevice.Model));
			sb.AppendLine ("Brand             : " +
				SafeProperty (() => AndroidDevice.Brand));
			sb.AppendLine ("Product           : " +
				SafeProperty (() => AndroidDevice.Product));
			sb.AppendLine ("Device            : " +
				SafeProperty (() => AndroidDevice.Device));
			sb.AppendLine ("Host              : " +
				SafeProperty (() => AndroidDevice.Host));
			sb.AppendLine ("Build ID          : " +
				SafeProperty (() => AndroidDevice.Display));
			sb.AppendLine ("Android Version   : " +
				SafeProperty (() => AndroidDeviceVersion.Release));
			sb.AppendLine ("Kernel Version    : " +
				SafeProperty (() => DeviceHelper.KernelVersion));
			sb.AppendLine ("User Agent        : " +
				SafeProperty (() => Syroza.Services.Settings.Get<string> ("background.useragent", null)));
			sb.AppendLine ("Runtime           : " +
				SafeProperty (() => DeviceHelper.CurrentRuntime));
			sb.AppendLine ();
			
			// The engine is MediaPlayer when there is no media decoder, and otherwise NativeAudio
			// or AudioTrack depending on UseNativePlayback.
			sb.AppendLine ("Playback Engine   : " + SafeProperty (() => {
				if (!DeviceHelper.HasMediaDecoder)
					return "MediaPlayer";
				return DeviceHelper.UseNativePlayback ?
					"NativeAudio" : "AudioTrack";
			})
			);
			// Sampling rate, frame size and playback mode are reported only for decoder-based
			// engines. The two native-buffer lines appear only when native playback is also in
			// use.
			if (DeviceHelper.HasMediaDecoder) {
				sb.AppendLine ("Sampling Rate     : " + SafeProperty (() => DeviceHelper.NativeSamplingRateHz));
				sb.AppendLine ("Device Frame Size : " + SafeProperty (() => DeviceHelper.NativeBufferSizeFrames));
				if (DeviceHelper.UseNativePlayback) {
					sb.AppendLine ("Frame Size Factor : " + SafeProperty (() => DeviceHelper.PlaybackNumFramesFactor));
					
					sb.AppendLine ("Playback Buffer Frames : " + SafeProperty (() => SelbevioNativePlayer.CalculateNumBufferFrames(
						(uint)DeviceHelper.NativeBufferSizeFrames)));
				}
				
				sb.AppendLine ("Playback Mode     : " + SafeProperty (() => Session.PlaybackMode.ToString ()));
			}
			
			sb.AppendLine ("Audio Output      : " + SafeProperty (() => DeviceHelper.AudioOutputDeviceName));
			sb.AppendLine ();

			// Time and selbevio information
			sb.AppendLine ("Time              : " + SafeProperty (() => DateTime.UtcNow.ToString ()));
			sb.AppendLine ("TimeZone          : " + SafeProperty (() => TimeZone.CurrentTimeZone.StandardName));
			// Only the whole-hours part of the offset is printed, so a +5:30 zone shows as 5 and
			// the minutes are dropped.
			sb.AppendLine ("UTC Offset        : " + SafeProperty (() => TimeZone.CurrentTimeZone.GetUtcOffset (DateTime.Now).Hours.ToString ()));
			sb.AppendLine ("Selbevio.Android Version : " + SafeProperty (() => Selbevio.Android.Application.Instance.AppVersion));
			sb.AppendLine ("Selbevio.Android Package : " + SafeProperty (() => Selbevio.Android.Application.Instance.PackageName));
			sb.AppendLine ("Background Process: " + SafeProperty (() => Session.IsInBackgroundProcess.ToString ()));
			sb.AppendLine ();

			// The storage lines are skipped when the session implementation is not an
			// AndroidSession.
			var androidSession = Session.Implementation as AndroidSession;
			if (androidSession != null) {
				sb.AppendLine ("Storage Location  : " + SafeProperty (() => androidSession.StorageLocation.ToString ()));
				sb.AppendLine ("Storage Path      : " + SafeProperty (() => androidSession.CustomStoragePath));
				sb.AppendLine ();
			}

			sb.AppendLine ("Chunked Encoding: " + SafeProperty (() => DeviceHelper.DeviceRequiresChunkedEncoding));
			sb.AppendLine ();

			// Memory information
			var android_app_process = ApplicationProcess.Current as AndroidApplicationProcess;

			// We might not be in a valid process that we can get memory info from, e.g.
			// we are in repro deleting database files.
			ActivityManager.MemoryInfo memory_info = null;
			// If ApplicationProcess.Current is not an AndroidApplicationProcess,
			// android_app_process is null and this access throws. The catch then writes the
			// exception in place of the memory figures.
			try {
				memory_info = android_app_process.MemoryInfo;
			} catch(Exception e) {
				sb.AppendLine ("Memory Info Not Available: " + e.ToString());
			}

			// Memory class, available memory and the low-memory fields are written only when
			// MemoryInfo was obtained.
			if (memory_info != null) {
				sb.AppendLine ("Memory Class      : " + SafeProperty (() => android_app_process.MemoryClass.ToString ()) + "MB");
				sb.AppendLine ("Available Memory  : " + SafeProperty (() => memory_info.AvailMem.ToString ()));
				sb.AppendLine ("Is Low Memory     : " + SafeProperty (() => memory_info.LowMemory.ToString ()));
				sb.AppendLine ("Low Mem Threshold : " + SafeProperty (() => memory_info.Threshold.ToString ()));
				sb.AppendLine ();
			}
			sb.AppendLine ("Java Total Memory : " + SafeProperty (() => JavaDalvikOperatingSystem.GetRuntime ().TotalMemory ().ToString ()));
			sb.AppendLine ("Java Max Memory   : " + SafeProperty (() => JavaDalvikOperatingSystem.GetRuntime ().MaxMemory ().ToString ()));
			sb.AppendLine ("Mono Allocd Memory: " + SafeProperty (() => GC.GetTotalMemory (false).ToString ()));
			sb.AppendLine ();

			// Running processes
			var activity_manager = Selbevio.Android.Application.Instance.GetSystemService (global::Android.Content.Context.ActivityService) as ActivityManager;
			// The process list is left out entirely when the activity service does not cast to
			// ActivityManager.
			if (activity_manager != null) {
				sb.AppendLine ("Processes:");
				foreach (var app_process in activity_manager.RunningAppProcesses) {
					sb.AppendFormat ("  {0} ({1})",
						app_process.ProcessName, app_process.Importance);
					sb.AppendLine();
				}
				sb.AppendLine ();
			}
		}

		/// <summary>
		/// Writes the WiFi connection info and the carrier MCC+MNC. Any exception, including one
		/// from a null WifiManager, ends the section with its message, and the finally always adds
		/// the trailing blank line.
		/// </summary>
		protected override void AppendNetworking (StringBuilder sb)
		{
			// Networking
			sb.AppendLine ("Connection Status:");
			try {
				var app_instance = Selbevio.Android.Application.Instance;
				var wifi_manager = app_instance.GetSystemService (global::Android.Content.Context.WifiService) as WifiManager;
				var wifi_info = wifi_manager.ConnectionInfo;
				var mobile_helper = new AndroidMobileCarrierHelper (app_instance);

				if (wifi_info != null) {
					sb.AppendLine ("Wireless Network    : " + SafeProperty (() => wifi_info.ToString ()));
				} else {
					sb.AppendLine ("Wireless Network    : Unknown");
				}
				sb.AppendLine ("MCC+MNC             : " + SafeProperty (() => mobile_helper.CarrierMccMnc));
			} catch (Exception ex) {
				sb.Append ("Exception getting Networking: ").AppendLine (ex.Message);
			} finally {
				sb.AppendLine ();
			}
		}

		/// <summary>
		/// Runs logcat, keeps the last MAX_LOG_LINES lines in a ring buffer and appends them oldest
		/// first. An exception from starting or reading the process is reported as a single line.
		/// </summary>
		protected override void AppendLog (StringBuilder sb)
		{
			// Log file
			sb.AppendLine ("Android Log:");
			try {
				using (var logcat_process = JavaDalvikOperatingSystem.GetRuntime ().Exec (logcat_command_line)) {
					using (var logcat_reader = new StreamReader (logcat_process.InputStream)) {
						string log_line;
						var log_lines = new string[MAX_LOG_LINES];
						int index = 0;

						while ((log_line = logcat_reader.ReadLine ()) != null) {
							// index counts every line read. The modulo makes the buffer reuse
							// slots, so once more than 512 lines arrive each new line overwrites
							// the oldest entry.
							log_lines [index++ % MAX_LOG_LINES] = log_line;
						}

						// Slot 0 is empty only when logcat produced no lines, and in that case
						// nothing is appended.
						if (log_lines [0] != null) {
							// wrap around
							if (index >= MAX_LOG_LINES) {
								int saved_index = index % MAX_LOG_LINES;
								index = saved_index;

								do {
									sb.AppendLine (log_lines [index]);
									index = (index + 1) % MAX_LOG_LINES;
								} while (index != saved_index);
							} else {
								// otherwise there is enough room
								index = 0;

								// With fewer than 512 lines the slots fill from 0, so printing
								// stops at the first null slot. For example, 10 lines print slots
								// 0..9 and stop at slot 10.
								do {
									sb.AppendLine (log_lines [index]);
									index = (index + 1) % MAX_LOG_LINES;
								} while (index != MAX_LOG_LINES && log_lines [index] != null);
							}
						}
					}
				}
			} catch (Exception ex) {
				sb.Append ("Exception: ").AppendLine (ex.Message);
			} finally {
				sb.AppendLine ();
			}
		}
	}
}
