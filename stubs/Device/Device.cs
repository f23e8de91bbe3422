// Stand-in of an Android device: starts the app the way Android does. The device's data partition is a
// folder (ANDROID_DATA); the app's main thread prepares the main looper, the app's Application (the class
// its manifest, here its [Application] declaration, names) is made and created, then its launcher activity
// (MAIN/LAUNCHER) is started and the looper runs. The log is standard error; an exception nothing catches
// ends the app as on a device.
//   Device [--seconds N] [DATA-FOLDER]
using System;
using System.IO;
using System.Reflection;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Device {

	static class Device {

		const string TAG = "ActivityManager";
		const string AppAssembly = "SelbevioAndroid";

		static int Main (string[] args)
		{
			int seconds = 0;
			string data = null;
			for (int i = 0; i < args.Length; i++) {
				if (args [i] == "--seconds" && i + 1 < args.Length)
					seconds = int.Parse (args [++i]);
				else if (!args [i].StartsWith ("-") && data == null)
					data = args [i];
				else {
					Console.Error.WriteLine ("usage: Device [--seconds N] [DATA-FOLDER]");
					return 2;
				}
			}
			data = Path.GetFullPath (data ?? Path.Combine (Path.GetTempPath (), "selbevio-device"));
			Directory.CreateDirectory (data);
			Environment.SetEnvironmentVariable ("ANDROID_DATA", data);

			AppDomain.CurrentDomain.UnhandledException += (o, e) =>
				Log.Error ("AndroidRuntime", "FATAL EXCEPTION: " + System.Threading.Thread.CurrentThread.Name + ": " + ((Exception) e.ExceptionObject).Message);

			System.Threading.Thread.CurrentThread.Name = "main";
			Looper.PrepareMainLooper ();
			var main = new Handler (Looper.MyLooper ());

			Assembly app = Assembly.Load (AppAssembly);
			Type app_type = Array.Find (app.GetTypes (), t => t.IsDefined (typeof (ApplicationAttribute), false)) ?? typeof (Application);
			Type launcher = Array.Find (app.GetTypes (), IsLauncher);
			Log.Info (TAG, "Start proc " + AppAssembly.ToLowerInvariant () + " for activity " + (launcher == null ? "(none)" : launcher.FullName) + ", data " + data);

			// As the platform's bindApplication: the Application is made through its handle constructor
			// when it has one, then created on the main thread before any of its components.
			main.Post (() => {
				var application = (Application) (app_type.GetConstructor (new [] { typeof (IntPtr), typeof (JniHandleOwnership) }) != null
					? Activator.CreateInstance (app_type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
					: Activator.CreateInstance (app_type, true));
				application.OnCreate ();
				if (launcher == null) {
					Log.Warn (TAG, "No launcher activity in {0}", AppAssembly);
					return;
				}
				var intent = new Intent (application, launcher);
				intent.SetAction (Intent.ActionMain);
				intent.AddFlags (ActivityFlags.NewTask);
				Log.Info (TAG, "START " + intent);
				application.StartActivity (intent);
			});
			if (seconds > 0)
				main.PostDelayed (() => Looper.MyLooper ().Quit (), seconds * 1000L);

			Looper.Loop ();
			Log.Info (TAG, "Stopped after " + seconds + " s");
			Environment.Exit (0);
			return 0;
		}

		static bool IsLauncher (Type type)
		{
			if (!typeof (Activity).IsAssignableFrom (type) || type.IsAbstract)
				return false;
			var activity = (ActivityAttribute) Attribute.GetCustomAttribute (type, typeof (ActivityAttribute), false);
			if (activity != null && activity.MainLauncher)
				return true;
			foreach (IntentFilterAttribute filter in Attribute.GetCustomAttributes (type, typeof (IntentFilterAttribute), false))
				if (Array.IndexOf (filter.Actions, Intent.ActionMain) >= 0 && filter.Categories != null && Array.IndexOf (filter.Categories, Intent.CategoryLauncher) >= 0)
					return true;
			return false;
		}
	}
}
