// Stand-in of the Android platform: android.app.ActivityThread, which runs the app's components on
// the main looper. The app's manifest is its classes' declarations: a component is found by its
// class, or by an action its [IntentFilter] names. A service declared in another process is started,
// stopped and bound there (see Android.OS.ProcessChannel); a broadcast reaches the receivers of each
// running process. In its process a service is made once and bound in place; activities live in the
// main process and form one task, the last one started on top. An intent none of the app's activities
// takes goes to the device's other apps (OtherApps).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Content;
using Android.OS;

namespace Android.App {

	static class ActivityThread {

		class ServiceRecord {
			public Service Service;
			public bool Started;
			public int LastStartId;
			public IBinder Binder;
			public readonly List<IServiceConnection> Connections = new List<IServiceConnection> ();
		}

		class Registration {
			public Context Context;
			public BroadcastReceiver Receiver;
			public IntentFilter Filter;
			public string Permission;
		}

		static readonly object sync = new object ();
		static readonly List<Registration> receivers = new List<Registration> ();
		static readonly Dictionary<Type, ServiceRecord> services = new Dictionary<Type, ServiceRecord> ();
		static readonly List<Activity> task = new List<Activity> ();
		static Handler main;

		static void Post (Action action)
		{
			lock (sync) {
				if (main == null)
					main = new Handler (Looper.MainLooper);
			}
			main.Post (action);
		}

		static IEnumerable<Type> AppTypes ()
		{
			foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies ()) {
				if (assembly.IsDynamic)
					continue;
				Type[] types;
				try {
					types = assembly.GetTypes ();
				} catch (ReflectionTypeLoadException e) {
					types = e.Types;
				}
				foreach (Type type in types)
					if (type != null && !type.IsAbstract && typeof (Java.Lang.Object).IsAssignableFrom (type))
						yield return type;
			}
		}

		// A class by its Java name: the name its declaration gives, its [Register] name, or its managed
		// name (whose namespace Java spells in lower case).
		internal static Type FindClass (string name)
		{
			foreach (Type type in AppTypes ()) {
				if (type.FullName == name || string.Equals (type.FullName, name, StringComparison.OrdinalIgnoreCase))
					return type;
				var activity = (ActivityAttribute) Attribute.GetCustomAttribute (type, typeof (ActivityAttribute), false);
				var receiver = (BroadcastReceiverAttribute) Attribute.GetCustomAttribute (type, typeof (BroadcastReceiverAttribute), false);
				var register = (Android.Runtime.RegisterAttribute) Attribute.GetCustomAttribute (type, typeof (Android.Runtime.RegisterAttribute), false);
				if ((activity != null && activity.Name == name) || (receiver != null && receiver.Name == name)
						|| (register != null && register.Name.Replace ('/', '.') == name))
					return type;
			}
			return null;
		}

		static bool Handles (Type type, string action)
		{
			foreach (IntentFilterAttribute filter in Attribute.GetCustomAttributes (type, typeof (IntentFilterAttribute), false))
				if (Array.IndexOf (filter.Actions, action) >= 0)
					return true;
			return false;
		}

		static IEnumerable<Type> Resolve (Intent intent, Type kind)
		{
			if (intent.Component != null) {
				Type type = FindClass (intent.Component.ClassName);
				if (type != null && kind.IsAssignableFrom (type))
					yield return type;
				yield break;
			}
			if (intent.Action == null)
				yield break;
			foreach (Type type in AppTypes ())
				if (kind.IsAssignableFrom (type) && Handles (type, intent.Action))
					yield return type;
		}

		static Type ResolveOne (Intent intent, Type kind)
		{
			foreach (Type type in Resolve (intent, kind))
				return type;
			return null;
		}

		static Application App (Context context)
		{
			return (Application.Context ?? context.ApplicationContext) as Application;
		}

		// Broadcasts

		internal static void RegisterReceiver (Context context, BroadcastReceiver receiver, IntentFilter filter, string permission)
		{
			lock (receivers)
				receivers.Add (new Registration { Context = context, Receiver = receiver, Filter = filter, Permission = permission });
		}

		// The app holds the permissions its manifest's uses-permission entries name; another app (the
		// device's am) holds none of them.
		static HashSet<string> held_permissions;

		static bool AppHolds (Context context, string permission)
		{
			lock (receivers) {
				if (held_permissions == null) {
					held_permissions = new HashSet<string> ();
					var manifest = Context.LoadManifest ((App (context) ?? context).GetType ().Assembly);
					if (manifest != null)
						foreach (var e in manifest.Root.Elements ("uses-permission"))
							held_permissions.Add ((string) e.Attribute ((System.Xml.Linq.XNamespace) "http://schemas.android.com/apk/res/android" + "name"));
				}
				return held_permissions.Contains (permission);
			}
		}

		internal static void UnregisterReceiver (BroadcastReceiver receiver)
		{
			lock (receivers) {
				if (receivers.RemoveAll (r => r.Receiver == receiver) == 0)
					throw new Java.Lang.IllegalArgumentException ("Receiver not registered: " + receiver);
			}
		}

		// Here, and in each other running process of the app (a process of a declared receiver that
		// takes it is started for it); fromOtherApp when another app sends it.
		internal static void SendBroadcast (Context context, Intent intent, bool fromOtherApp = false)
		{
			var targets = new List<ProcessChannel> (ProcessChannel.All);
			foreach (Type type in Resolve (intent, typeof (BroadcastReceiver))) {
				var channel = ProcessChannel.IsHere (type) ? null : ProcessChannel.To (ProcessChannel.ProcessOf (type), true);
				if (channel != null && !targets.Contains (channel))
					targets.Add (channel);
			}
			foreach (var channel in targets) {
				try {
					channel.Broadcast (intent, fromOtherApp);
				} catch (Java.Lang.RuntimeException) {
					// that process has just died
				}
			}
			DeliverBroadcast (context, intent, fromOtherApp);
		}

		// Each receiver registered here for the action whose permission the sender holds, then each
		// declared receiver of this process that takes it (a new instance for every broadcast, as on a device).
		internal static void DeliverBroadcast (Context context, Intent intent, bool fromOtherApp)
		{
			Post (() => {
				List<Registration> matching;
				lock (receivers)
					matching = intent.Component != null ? new List<Registration> () : receivers.FindAll (r => r.Filter.HasAction (intent.Action)
						&& (r.Permission == null || (!fromOtherApp && AppHolds (context, r.Permission))));
				foreach (var r in matching)
					r.Receiver.OnReceive (r.Context, new Intent (intent));
				foreach (Type type in Resolve (intent, typeof (BroadcastReceiver))) {
					if (!ProcessChannel.IsHere (type))
						continue;
					var receiver = (BroadcastReceiver) Activator.CreateInstance (type, true);
					receiver.OnReceive (App (context) ?? context, new Intent (intent));
				}
			});
		}

		// Services

		static ServiceRecord Create (Context context, Type type)
		{
			ServiceRecord record;
			if (services.TryGetValue (type, out record))
				return record;
			var service = (Service) Activator.CreateInstance (type, true);
			service.Attach (App (context) ?? context.ApplicationContext);
			record = new ServiceRecord { Service = service };
			services [type] = record;
			service.OnCreate ();
			return record;
		}

		static void DestroyIfUnused (Type type, ServiceRecord record)
		{
			if (record.Started || record.Connections.Count > 0)
				return;
			services.Remove (type);
			record.Service.OnDestroy ();
		}

		internal static ComponentName StartService (Context context, Intent intent)
		{
			Type type = ResolveOne (intent, typeof (Service));
			if (type == null)
				return null;
			if (!ProcessChannel.IsHere (type)) {
				ProcessChannel.To (ProcessChannel.ProcessOf (type), true).StartService (intent);
				return new ComponentName (context.PackageName, type.FullName);
			}
			Post (() => {
				ServiceRecord record = Create (context, type);
				record.Started = true;
				record.Service.OnStartCommand (intent, 0, ++record.LastStartId);
			});
			return new ComponentName (context.PackageName, type.FullName);
		}

		internal static bool StopService (Context context, Intent intent)
		{
			Type type = ResolveOne (intent, typeof (Service));
			if (type == null)
				return false;
			if (!ProcessChannel.IsHere (type))
				ProcessChannel.To (ProcessChannel.ProcessOf (type), false)?.StopService (intent);
			else
				Post (() => Stop (type));
			return true;
		}

		internal static void StopSelf (Type type)
		{
			Post (() => Stop (type));
		}

		static void Stop (Type type)
		{
			ServiceRecord record;
			if (!services.TryGetValue (type, out record))
				return;
			record.Started = false;
			DestroyIfUnused (type, record);
		}

		internal static bool BindService (Context context, Intent intent, IServiceConnection conn, Bind flags)
		{
			Type type = ResolveOne (intent, typeof (Service));
			if (type == null)
				return false;
			if (!ProcessChannel.IsHere (type)) {
				var channel = ProcessChannel.To (ProcessChannel.ProcessOf (type), (flags & Bind.AutoCreate) != 0);
				channel?.Bind (intent, conn, flags, new ComponentName (context.PackageName, type.FullName));
				return channel != null;
			}
			Post (() => {
				ServiceRecord record;
				if (!services.TryGetValue (type, out record)) {
					if ((flags & Bind.AutoCreate) == 0)
						return;
					record = Create (context, type);
				}
				if (record.Binder == null)
					record.Binder = record.Service.OnBind (intent);
				if (!record.Connections.Contains (conn))
					record.Connections.Add (conn);
				if (record.Binder != null)
					conn.OnServiceConnected (new ComponentName (context.PackageName, type.FullName), record.Binder);
			});
			return true;
		}

		internal static void UnbindService (IServiceConnection conn)
		{
			foreach (var channel in ProcessChannel.All)
				channel.Unbind (conn);
			Post (() => {
				foreach (var entry in new List<KeyValuePair<Type, ServiceRecord>> (services)) {
					if (entry.Value.Connections.Remove (conn))
						DestroyIfUnused (entry.Key, entry.Value);
				}
			});
		}

		// Activities

		internal static bool HasResumedActivity {
			get {
				lock (task)
					return task.Exists (a => a.Resumed);
			}
		}

		static Activity Top {
			get { return task.Count == 0 ? null : task [task.Count - 1]; }
		}

		internal static void StartActivity (Context context, Intent intent, int requestCode)
		{
			if (ProcessChannel.Main != null) {
				ProcessChannel.Main.StartActivity (intent);
				return;
			}
			Type type = ResolveOne (intent, typeof (Activity));
			if (type == null && intent.Component == null) {
				OtherApps.Open (intent, context as Activity, requestCode);	// for the device's other apps (a browser, the store, a chooser)
				return;
			}
			if (type == null)
				throw new ActivityNotFoundException ("Unable to find explicit activity class " + intent.Component.FlattenToString ());
			Activity caller = context as Activity;
			Post (() => {
				lock (task) {
					Activity existing = task.FindLast (a => a.GetType () == type && !a.IsFinishing);
					bool clear_top = (intent.Flags & ActivityFlags.ClearTop) != 0;
					bool single_top = (intent.Flags & ActivityFlags.SingleTop) != 0;
					if (existing != null && (clear_top || (single_top && existing == Top))) {
						for (int i = task.Count - 1; task [i] != existing; i--)
							Finish (task [i], false);
						if (single_top || !clear_top) {
							existing.Intent = intent;
							existing.PerformNewIntent (intent);
							if (!existing.Resumed)
								existing.PerformResume ();
							return;
						}
						Finish (existing, false);
					}
					Activity previous = Top;
					if (previous != null && previous.Resumed)
						previous.PerformPause ();
					var activity = (Activity) Activator.CreateInstance (type, true);
					activity.Attach (App (context) ?? context.ApplicationContext, intent, requestCode >= 0 ? caller : null, requestCode);
					task.Add (activity);
					activity.PerformCreate ();
					if (previous != null && !previous.IsFinishing) {
						previous.PerformStop ();
						var declared = (ActivityAttribute) Attribute.GetCustomAttribute (previous.GetType (), typeof (ActivityAttribute), false);
						if (declared != null && declared.NoHistory)
							Finish (previous, false);
					}
				}
			});
		}

		internal static void Finish (Activity activity)
		{
			Post (() => {
				lock (task)
					Finish (activity, true);
			});
		}

		// Takes the activity out of the task; the one below comes back when the top one goes.
		// An activity another app started ends with a result: what that app, had it asked for one,
		// gets back (the code and the extras).
		static void LogResultToOtherApp (Activity activity)
		{
			var extras = new System.Text.StringBuilder ();
			var bundle = activity.ResultData == null ? null : activity.ResultData.Extras;
			if (bundle != null) {
				foreach (string key in bundle.KeySet ())
					extras.Append (' ').Append (key).Append ('=').Append ((object) bundle.GetString (key) ?? bundle.Get (key));
			}
			Android.Util.Log.Info ("ActivityManager", "Result of " + activity.GetType ().Name + " to the calling app: " + (int) activity.ResultCode + extras);
		}

		static void Finish (Activity activity, bool resumeNext)
		{
			int index = task.IndexOf (activity);
			if (index < 0)
				return;
			bool was_top = index == task.Count - 1;
			if (activity.Resumed)
				activity.PerformPause ();
			task.RemoveAt (index);
			Activity next = Top;
			if (activity.ResultTo != null && task.Contains (activity.ResultTo))
				activity.ResultTo.DispatchActivityResult (activity.RequestCode, activity.ResultCode, activity.ResultData);
			else if (activity.ResultTo == null && (activity.ResultCode != Result.Canceled || activity.ResultData != null))
				LogResultToOtherApp (activity);
			if (resumeNext && was_top && next != null)
				next.PerformResume ();
			activity.PerformStop ();
			activity.PerformDestroy ();
		}
	}
}
