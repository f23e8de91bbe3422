// Stand-in of the Android platform: android.content.Context, the app's view of the host. There is one
// app here: its files live under $ANDROID_DATA/data/<package> (the system temp folder when ANDROID_DATA
// is unset), a system service is made once per process, and broadcasts, services and activities go
// through Android.App.ActivityThread.
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Util;

namespace Android.Content {

	/// <summary>
	/// Answers the app's context calls on the host: it keeps folders and preference stores under
	/// the data folder, builds services by reflection from a fixed table of names, and passes
	/// component calls to ActivityThread. Unlike Android's abstract Context, every member here has
	/// a body, and a few of them do less than the platform does. ObtainStyledAttributes ignores
	/// defStyleAttr and defStyleRes, so an attribute the element leaves unset gets no default from
	/// a style, whereas Android falls back to them. Both RegisterReceiver overloads return null,
	/// whereas Android returns the current sticky broadcast that matches the filter, if there is
	/// one.
	/// </summary>
	public abstract class Context : Java.Lang.Object {

		public const string ActivityService = "activity";
		public const string AlarmService = "alarm";
		public const string AudioService = "audio";
		public const string ConnectivityService = "connectivity";
		public const string InputMethodService = "input_method";
		public const string LayoutInflaterService = "layout_inflater";
		public const string NotificationService = "notification";
		public const string PowerService = "power";
		public const string SearchService = "search";
		public const string TelephonyService = "phone";
		public const string WifiService = "wifi";
		public const string WindowService = "window";

		// The managed class behind each service name; "clipboard" is Android.Content.ClipboardManager.
		static readonly Dictionary<string, string> service_types = new Dictionary<string, string> {
			{ ActivityService, "Android.App.ActivityManager" },
			{ AlarmService, "Android.App.AlarmManager" },
			{ AudioService, "Android.Media.AudioManager" },
			{ "clipboard", "Android.Content.ClipboardManager" },
			{ ConnectivityService, "Android.Net.ConnectivityManager" },
			{ InputMethodService, "Android.Views.InputMethods.InputMethodManager" },
			{ NotificationService, "Android.App.NotificationManager" },
			{ PowerService, "Android.OS.PowerManager" },
			{ SearchService, "Android.App.SearchManager" },
			{ TelephonyService, "Android.Telephony.TelephonyManager" },
			{ WifiService, "Android.Net.Wifi.WifiManager" },
			{ WindowService, "Android.Views.WindowManagerImpl" },
		};
		static readonly Dictionary<string, Java.Lang.Object> services = new Dictionary<string, Java.Lang.Object> ();
		static readonly Dictionary<string, SharedPreferencesImpl> preferences = new Dictionary<string, SharedPreferencesImpl> ();
		static readonly Dictionary<System.Reflection.Assembly, string> package_names = new Dictionary<System.Reflection.Assembly, string> ();

		Resources resources;
		Java.Lang.Object layout_inflater;

		protected Context ()
		{
		}

		protected Context (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual Resources Resources {
			get { return resources ?? (resources = new Resources (this)); }
		}

		public virtual Context ApplicationContext {
			get { return Application.Context ?? this; }
		}

		// The package the app's manifest names (AndroidManifest.xml beside the app's assembly); without one,
		// as Xamarin.Android does without a manifest entry, the app assembly's name in lower case.
		public virtual string PackageName {
			get {
				var assembly = ApplicationContext.GetType ().Assembly;
				lock (package_names) {
					string name;
					if (!package_names.TryGetValue (assembly, out name)) {
						var manifest = LoadManifest (assembly);
						name = manifest != null ? (string) manifest.Root.Attribute ("package") : null;
						package_names [assembly] = name = name ?? assembly.GetName ().Name.ToLowerInvariant ();
					}
					return name;
				}
			}
		}

		// The app's AndroidManifest.xml beside its assembly, or null without one.
		internal static System.Xml.Linq.XDocument LoadManifest (System.Reflection.Assembly assembly)
		{
			string manifest = System.IO.Path.Combine (System.IO.Path.GetDirectoryName (assembly.Location), "AndroidManifest.xml");
			return System.IO.File.Exists (manifest) ? System.Xml.Linq.XDocument.Load (manifest) : null;
		}

		public virtual PackageManager PackageManager {
			get { return new PackageManager (this); }
		}

		public virtual ApplicationInfo ApplicationInfo {
			get { return PackageManager.GetApplicationInfo (PackageName, 0); }
		}

		public virtual ContentResolver ContentResolver {
			get { return new ContentResolver (this); }
		}

		// The device's data partition.
		internal static string DataRoot {
			get {
				string root = System.Environment.GetEnvironmentVariable ("ANDROID_DATA");
				return string.IsNullOrEmpty (root) ? System.IO.Path.Combine (System.IO.Path.GetTempPath (), "android-data") : root;
			}
		}

		internal string DataDir {
			get { return System.IO.Path.Combine (DataRoot, "data", PackageName); }
		}

		public virtual Java.IO.File FilesDir {
			get { return MakeDir ("files"); }
		}

		// The app's folder on the shared (external) storage, beside the data partition here.
		public virtual Java.IO.File GetExternalFilesDir (string type)
		{
			string path = System.IO.Path.Combine (DataRoot, "media", "Android", "data", PackageName, "files", type ?? "");
			System.IO.Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}

		public virtual Java.IO.File GetDir (string name, FileCreationMode mode)
		{
			return MakeDir ("app_" + name);
		}

		Java.IO.File MakeDir (string name)
		{
			string path = System.IO.Path.Combine (DataDir, name);
			System.IO.Directory.CreateDirectory (path);
			return new Java.IO.File (path);
		}

		// Kept in shared_prefs/<name>.xml under the app's data folder, one store per name per process.
		public virtual ISharedPreferences GetSharedPreferences (string name, FileCreationMode mode)
		{
			string path = System.IO.Path.Combine (DataDir, "shared_prefs", name + ".xml");
			lock (preferences) {
				SharedPreferencesImpl prefs;
				if (!preferences.TryGetValue (path, out prefs))
					preferences [path] = prefs = new SharedPreferencesImpl (path);
				return prefs;
			}
		}

		public virtual Java.Lang.Object GetSystemService (string name)
		{
			if (name == LayoutInflaterService)
				return layout_inflater ?? (layout_inflater = CreateService ("Android.Views.LayoutInflater", this));
			string type_name;
			if (name == null || !service_types.TryGetValue (name, out type_name))
				return null;
			lock (services) {
				Java.Lang.Object service;
				if (!services.TryGetValue (name, out service))
					services [name] = service = CreateService (type_name, ApplicationContext);
				return service;
			}
		}

		// A service class takes the context it serves when it has such a constructor.
		static Java.Lang.Object CreateService (string typeName, Context context)
		{
			Type type = typeof (Context).Assembly.GetType (typeName, true);
			var flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
			if (type.GetConstructor (flags, null, new [] { typeof (Context) }, null) != null)
				return (Java.Lang.Object) Activator.CreateInstance (type, flags, null, new object[] { context }, null);
			return (Java.Lang.Object) Activator.CreateInstance (type, true);
		}

		public TypedArray ObtainStyledAttributes (IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
		{
			return new TypedArray (Resources, set, attrs);
		}

		public TypedArray ObtainStyledAttributes (int[] attrs)
		{
			return new TypedArray (Resources, null, attrs);
		}

		public virtual void SendBroadcast (Intent intent)
		{
			ActivityThread.SendBroadcast (this, intent);
		}

		public virtual Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter)
		{
			ActivityThread.RegisterReceiver (this, receiver, filter, null);
			return null;
		}

		// Only a sender holding broadcastPermission reaches the receiver; the scheduler is not kept (the
		// main looper runs it).
		public virtual Intent RegisterReceiver (BroadcastReceiver receiver, IntentFilter filter, string broadcastPermission, Handler scheduler)
		{
			ActivityThread.RegisterReceiver (this, receiver, filter, broadcastPermission);
			return null;
		}

		public virtual void UnregisterReceiver (BroadcastReceiver receiver)
		{
			ActivityThread.UnregisterReceiver (receiver);
		}

		public virtual void StartActivity (Intent intent)
		{
			ActivityThread.StartActivity (this, intent, -1);
		}

		public virtual ComponentName StartService (Intent service)
		{
			return ActivityThread.StartService (this, service);
		}

		public virtual bool StopService (Intent name)
		{
			return ActivityThread.StopService (this, name);
		}

		public virtual bool BindService (Intent service, IServiceConnection conn, Bind flags)
		{
			return ActivityThread.BindService (this, service, conn, flags);
		}

		public virtual void UnbindService (IServiceConnection conn)
		{
			ActivityThread.UnbindService (conn);
		}
	}
}
