// Stand-in of an Android device: starts the app the way Android does. The device's data partition is a
// folder (ANDROID_DATA); the app's main thread prepares the main looper, the app's Application (the class
// its manifest, here its [Application] declaration, names) is made and created, then its launcher activity
// (MAIN/LAUNCHER) is started and the looper runs. The log is standard error; an exception nothing catches
// ends the app as on a device. --server points the app at a server on this machine through its own developer-
// server settings; --sign-in types the account into the signed-out screen's sign-in form and taps its button.
// This is the app's main process; another process the app declares (":remote") is this program again,
// started by the device when first needed (see Processes.cs): --process names it, --channel is the socket
// to the main process, --main-pid its pid; it makes the Application, and its components when asked.
//   Device [--seconds N] [--server HOST:PORT] [--sign-in EMAIL PASSWORD] [DATA-FOLDER]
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
			string data = null, server = null, email = null, password = null, process = null, channel = null;
			int main_pid = 0;
			for (int i = 0; i < args.Length; i++) {
				if (args [i] == "--process" && i + 1 < args.Length)
					process = args [++i];
				else if (args [i] == "--channel" && i + 1 < args.Length)
					channel = args [++i];
				else if (args [i] == "--main-pid" && i + 1 < args.Length)
					main_pid = int.Parse (args [++i]);
				else if (args [i] == "--seconds" && i + 1 < args.Length)
					seconds = int.Parse (args [++i]);
				else if (args [i] == "--server" && i + 1 < args.Length)
					server = args [++i];
				else if (args [i] == "--sign-in" && i + 2 < args.Length) {
					email = args [++i];
					password = args [++i];
				} else if (!args [i].StartsWith ("-") && data == null)
					data = args [i];
				else {
					Console.Error.WriteLine ("usage: Device [--seconds N] [--server HOST:PORT] [--sign-in EMAIL PASSWORD] [DATA-FOLDER]");
					return 2;
				}
			}
			data = Path.GetFullPath (data ?? Path.Combine (Path.GetTempPath (), "selbevio-device"));
			Directory.CreateDirectory (data);
			var with_clock = DeviceClock.RunWithClock (args, data);
			if (with_clock != null)
				return with_clock.Value;
			Environment.SetEnvironmentVariable ("ANDROID_DATA", data);

			AppDomain.CurrentDomain.UnhandledException += (o, e) =>
				Log.Error ("AndroidRuntime", "FATAL EXCEPTION: " + System.Threading.Thread.CurrentThread.Name + ": " + ((Exception) e.ExceptionObject).Message);

			if (server != null)
				LiveRadio.Install (server);

			System.Threading.Thread.CurrentThread.Name = "main";
			Looper.PrepareMainLooper ();
			var main = new Handler (Looper.MyLooper ());

			Assembly app = Assembly.Load (AppAssembly);
			Type app_type = Array.Find (app.GetTypes (), t => t.IsDefined (typeof (ApplicationAttribute), false)) ?? typeof (Application);
			Type launcher = Array.Find (app.GetTypes (), IsLauncher);
			if (process != null) {
				RunProcess (app_type, process, channel, main_pid);
				return 0;
			}
			Processes.Serve (data);
			Car.Install ();
			CastReceiver.Install ();

			// As the platform's bindApplication: the Application is made through its handle constructor
			// when it has one, then created on the main thread before any of its components.
			main.Post (() => {
				var application = MakeApplication (app_type);
				Log.Info (TAG, "Start proc " + application.PackageName + " (pid " + Environment.ProcessId + ") for activity " + (launcher == null ? "(none)" : launcher.FullName) + ", data " + data);
				if (server != null) {
					// The app's settings store (what Session.UseDevServer and LocalDevServerBaseUri read
					// and write), filled before the app opens it in OnCreate.
					var settings = new Selbevio.Android.AndroidSettings (application, false);
					settings.Set ("UseDevServer", true);
					settings.Set ("LocalDevServerBaseUri", server);
				}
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
			if (email != null)
				main.Post (() => SignIn (main, app_type, email, password));
			if (seconds > 0)
				main.PostDelayed (() => Looper.MyLooper ().Quit (), seconds * 1000L);

			Controls.Start (main);
			Looper.Loop ();
			Log.Info (TAG, "Stopped after " + seconds + " s");
			Processes.EndAll ();
			Environment.Exit (0);
			return 0;
		}

		// The app's Application, made through its handle constructor when it has one.
		static Application MakeApplication (Type app_type)
		{
			return (Application) (app_type.GetConstructor (new [] { typeof (IntPtr), typeof (JniHandleOwnership) }) != null
				? Activator.CreateInstance (app_type, IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
				: Activator.CreateInstance (app_type, true));
		}

		// Another process of the app: its Application is made and created on its main looper (the app's
		// code reads its role from the process's name), then the main process's calls make its components.
		// It ends with the main process.
		static void RunProcess (Type app_type, string process, string channel, int main_pid)
		{
			ProcessChannel.Current = process;
			var main = new Handler (Looper.MyLooper ());
			main.Post (() => MakeApplication (app_type).OnCreate ());
			ProcessChannel.ConnectToMain (channel, main_pid);
			Looper.Loop ();
		}

		// As a user on the signed-out screen: once its sign-in form (the intro view's fragment) is
		// shown, opens it, types the account and taps the sign-in button.
		static void SignIn (Handler main, Type app_type, string email, string password)
		{
			var application = app_type.GetProperty ("Instance").GetValue (null);
			var activity = application?.GetType ().GetProperty ("ForegroundActivity").GetValue (application) as Android.Support.V4.App.FragmentActivity;
			var form = (activity?.SupportFragmentManager.FindFragmentByTag ("ISignInView") ?? activity?.SupportFragmentManager.FindFragmentByTag ("IIntroView"))?.View;
			var button = form?.FindViewById (Selbevio.Android.Resource.Id.signin_button);
			if (button == null) {
				main.PostDelayed (() => SignIn (main, app_type, email, password), 100);
				return;
			}
			form.FindViewById (Selbevio.Android.Resource.Id.show_signin_button).PerformClick ();
			form.FindViewById<Android.Widget.EditText> (Selbevio.Android.Resource.Id.signin_email_input).Text = email;
			form.FindViewById<Android.Widget.EditText> (Selbevio.Android.Resource.Id.password_input).Text = password;
			button.PerformClick ();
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
