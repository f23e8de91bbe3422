// Stand-in of the Android platform: the app's processes and the binder driver between them. A component
// declared with a Process (":remote") runs in an OS process of its own, which the device starts the first
// time one of its components is needed; the main process is the device's own. Two processes talk over a
// Unix domain socket in the device's data folder: each frame is a call (start, bind or unbind a service, a
// broadcast, a Messenger's message, a provider's query or file, a notification, a widget's views, an
// activity to start) with the parcel's values. A binder crossing is the sender's object under a number;
// the other side gets a proxy of it. When a process dies, the bindings to its services end.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Appwidget;
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Widget;

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo ("Device")]

namespace Android.OS {

	sealed class ProcessChannel {

		const string TAG = "ActivityManager";

		enum Call : byte {
			StartService, StopService, Bind, Unbind, Connected, Disconnected, Broadcast, Message,
			Query, OpenFile, Reply, Notify, Cancel, UpdateAppWidget, Widgets, StartActivity, LowMemory
		}

		// The process this is: "" for the app's main one, else the name its components declare (":remote").
		internal static string Current = "";

		// Set by the device: starts the app's process of that name, which connects to the socket at the
		// given path; gives its pid.
		internal static Func<string, string, int> Launch;

		static readonly Dictionary<string, ProcessChannel> peers = new Dictionary<string, ProcessChannel> ();

		readonly string name;
		readonly object write_sync = new object ();
		readonly List<byte[]> pending = new List<byte[]> ();
		Stream stream;
		bool dead;
		ManualResetEventSlim ready;

		readonly Dictionary<int, IBinder> exported = new Dictionary<int, IBinder> ();
		readonly Dictionary<IBinder, int> export_ids = new Dictionary<IBinder, int> ();
		readonly Dictionary<int, RemoteBinder> proxies = new Dictionary<int, RemoteBinder> ();
		readonly Dictionary<int, KeyValuePair<IServiceConnection, ComponentName>> bound = new Dictionary<int, KeyValuePair<IServiceConnection, ComponentName>> ();
		readonly Dictionary<int, RemoteConnection> served = new Dictionary<int, RemoteConnection> ();
		readonly Dictionary<int, TaskCompletionSource<BinaryReader>> calls = new Dictionary<int, TaskCompletionSource<BinaryReader>> ();
		int next_id;

		ProcessChannel (string name)
		{
			this.name = name;
		}

		internal int Pid { get; private set; }

		// The process's name as RunningAppProcesses gives it: the package, then the declared name.
		internal static string FullName (Context context, string process)
		{
			return (context ?? Application.Context).PackageName + process;
		}

		// Where a component of the app runs: the Process its declaration names, else the main process.
		internal static string ProcessOf (Type type)
		{
			var service = (ServiceAttribute) Attribute.GetCustomAttribute (type, typeof (ServiceAttribute), false);
			var provider = (ContentProviderAttribute) Attribute.GetCustomAttribute (type, typeof (ContentProviderAttribute), false);
			return service?.Process ?? provider?.Process ?? "";
		}

		// Without a device to start processes (the app hosted by a test), everything runs in this one.
		internal static bool IsHere (Type type)
		{
			return ProcessOf (type) == Current || (Current == "" && Launch == null);
		}

		// The channel to the named process; the main process starts another one when asked to.
		internal static ProcessChannel To (string process, bool start)
		{
			lock (peers) {
				ProcessChannel channel;
				if (peers.TryGetValue (process, out channel) || !start || process == "" || Launch == null)
					return channel;
				channel = peers [process] = new ProcessChannel (process);
				string path = Path.Combine (Context.DataRoot, "proc" + process.Replace (':', '-') + ".sock");
				File.Delete (path);
				var listener = new Socket (AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
				listener.Bind (new UnixDomainSocketEndPoint (path));
				listener.Listen (1);
				channel.Pid = Launch (process, path);
				Log.Info (TAG, "Start proc " + FullName (null, process) + " (pid " + channel.Pid + ")");
				new Thread (() => {
					try {
						while (!listener.Poll (200000, SelectMode.SelectRead))
							if (System.Diagnostics.Process.GetProcessById (channel.Pid).HasExited)
								throw new IOException ("it has exited");
						var socket = listener.Accept ();
						listener.Dispose ();
						File.Delete (path);
						channel.Run (new NetworkStream (socket, true));
					} catch (Exception e) {
						Log.WriteLine (LogPriority.Warn, TAG, "Process " + process + " never connected: " + e.Message);
						channel.Die ();
					}
				}) { IsBackground = true, Name = "binder " + process }.Start ();
				return channel;
			}
		}

		// In a process the device started: the channel to the main one, whose end ends this process. The
		// calls that come in wait for what the main looper already holds (the Application's creation);
		// answers to this process's own calls don't.
		internal static void ConnectToMain (string path, int mainPid)
		{
			var socket = new Socket (AddressFamily.Unix, SocketType.Stream, ProtocolType.Unspecified);
			socket.Connect (new UnixDomainSocketEndPoint (path));
			var channel = new ProcessChannel ("") { Pid = mainPid, ready = new ManualResetEventSlim () };
			lock (peers)
				peers [""] = channel;
			new Handler (Looper.MainLooper).Post (channel.ready.Set);
			new Thread (() => channel.Run (new NetworkStream (socket, true))) { IsBackground = true, Name = "binder" }.Start ();
		}

		internal static List<ProcessChannel> All {
			get {
				lock (peers)
					return new List<ProcessChannel> (peers.Values);
			}
		}

		internal string Name {
			get { return name; }
		}

		// Ends the app's process of that pid, as Process.KillProcess does; false when it is none of them.
		internal static bool Kill (int pid)
		{
			foreach (var channel in All) {
				if (channel.Pid != pid)
					continue;
				try {
					System.Diagnostics.Process.GetProcessById (pid).Kill ();
				} catch (ArgumentException) {
				}
				return true;
			}
			return false;
		}

		void Run (Stream connected)
		{
			lock (write_sync) {
				stream = connected;
				foreach (var frame in pending)
					stream.Write (frame, 0, frame.Length);
				pending.Clear ();
			}
			var reader = new BinaryReader (connected);
			try {
				for (;;) {
					int length = reader.ReadInt32 ();
					var frame = new BinaryReader (new MemoryStream (reader.ReadBytes (length)));
					var call = (Call) frame.ReadByte ();
					if (call != Call.Reply && ready != null)
						ready.Wait ();
					try {
						Dispatch (call, frame);
					} catch (Exception e) when (!(e is IOException)) {
						Log.WriteLine (LogPriority.Error, TAG, "A call from " + FullName (null, name) + " failed: " + e);
					}
				}
			} catch (Exception e) when (e is IOException || e is EndOfStreamException || e is ObjectDisposedException) {
			}
			Die ();
		}

		// The other process is gone: its binders are dead, so each binding to its services ends.
		void Die ()
		{
			List<KeyValuePair<IServiceConnection, ComponentName>> lost;
			lock (peers) {
				if (dead)
					return;
				dead = true;
				if (peers.TryGetValue (name, out var current) && current == this)
					peers.Remove (name);
				// When the other process dies, each binding to its services is dropped here, so
				// the client never hears from the service again. On Android the binding stays
				// active after onServiceDisconnected, and onServiceConnected follows once the
				// service runs again.
				lost = new List<KeyValuePair<IServiceConnection, ComponentName>> (bound.Values);
				bound.Clear ();
			}
			lock (calls) {
				foreach (var call in calls.Values)
					call.TrySetException (new Java.Lang.RuntimeException ("android.os.DeadObjectException"));
				calls.Clear ();
			}
			if (name == "") {
				// The main process ended: as on a device when the app's process group goes, this one ends too.
				System.Diagnostics.Process.GetCurrentProcess ().Kill ();
				return;
			}
			Log.Info (TAG, "Process " + FullName (null, name) + " (pid " + Pid + ") has died");
			var main = new Handler (Looper.MainLooper);
			foreach (var entry in lost) {
				var connection = entry;
				Log.Info (TAG, "Disconnected from " + entry.Value.FlattenToString () + ": its process died");
				main.Post (() => connection.Key.OnServiceDisconnected (connection.Value));
			}
		}

		void Send (Call call, Action<BinaryWriter> write)
		{
			var buffer = new MemoryStream ();
			var writer = new BinaryWriter (buffer);
			writer.Write (0);
			writer.Write ((byte) call);
			write (writer);
			writer.Flush ();
			byte[] frame = buffer.ToArray ();
			BitConverter.TryWriteBytes (new Span<byte> (frame, 0, 4), frame.Length - 4);
			lock (write_sync) {
				// A dead peer gives a Java.Lang.RuntimeException whose message names
				// DeadObjectException. On Android the call throws android.os.DeadObjectException
				// itself, a RemoteException, so a catch of that type does not see these.
				if (dead)
					throw new Java.Lang.RuntimeException ("android.os.DeadObjectException");
				if (stream == null) {
					pending.Add (frame);
					return;
				}
				try {
					stream.Write (frame, 0, frame.Length);
				} catch (IOException) {
					throw new Java.Lang.RuntimeException ("android.os.DeadObjectException");
				}
			}
		}

		// Sends a call and waits for its answer, as a binder transaction does.
		BinaryReader Transact (Call call, Action<BinaryWriter> write)
		{
			var answer = new TaskCompletionSource<BinaryReader> ();
			int id;
			lock (calls) {
				id = ++next_id;
				calls [id] = answer;
			}
			Send (call, w => {
				w.Write (id);
				write (w);
			});
			// A call left unanswered after 30 seconds fails as a dead object. A binder transaction
			// on Android has no such limit and blocks until the other side answers or dies.
			if (!answer.Task.Wait (30000))
				throw new Java.Lang.RuntimeException ("android.os.DeadObjectException: no answer from " + FullName (null, name));
			BinaryReader reply = answer.Task.Result;
			if (!reply.ReadBoolean ())
				throw new Java.Lang.RuntimeException (reply.ReadString ());
			return reply;
		}

		// Runs a call that waits for its answer on a binder thread, and answers.
		void Answer (BinaryReader frame, Action<BinaryWriter> answer)
		{
			int id = frame.ReadInt32 ();
			ThreadPool.QueueUserWorkItem (_ => {
				var buffer = new MemoryStream ();
				var writer = new BinaryWriter (buffer);
				try {
					writer.Write (true);
					answer (writer);
				} catch (Exception e) {
					buffer.SetLength (0);
					writer.Write (false);
					writer.Write (e.GetType ().FullName + ": " + e.Message);
				}
				writer.Flush ();
				byte[] result = buffer.ToArray ();
				try {
					Send (Call.Reply, w => {
						w.Write (id);
						w.Write (result.Length);
						w.Write (result);
					});
				} catch (Java.Lang.RuntimeException) {
				}
			});
		}

		static void OnMain (Action action)
		{
			new Handler (Looper.MainLooper).Post (action);
		}

		static Context App {
			get { return Application.Context; }
		}

		void Dispatch (Call call, BinaryReader r)
		{
			switch (call) {
			case Call.StartService: {
				var intent = (Intent) ReadValue (r);
				Log.WriteLine (LogPriority.Debug, "Binder", "startService " + intent + " from " + FullName (null, name));
				ActivityThread.StartService (App, intent);
				break;
			}
			case Call.StopService:
				ActivityThread.StopService (App, (Intent) ReadValue (r));
				break;
			case Call.Bind: {
				int id = r.ReadInt32 ();
				var intent = (Intent) ReadValue (r);
				var flags = (Bind) r.ReadInt32 ();
				var connection = new RemoteConnection (this, id);
				lock (served)
					served [id] = connection;
				ActivityThread.BindService (App, intent, connection, flags);
				break;
			}
			case Call.Unbind: {
				int id = r.ReadInt32 ();
				RemoteConnection connection;
				lock (served) {
					if (!served.TryGetValue (id, out connection))
						break;
					served.Remove (id);
				}
				ActivityThread.UnbindService (connection);
				break;
			}
			case Call.Connected:
			case Call.Disconnected: {
				int id = r.ReadInt32 ();
				var component = (ComponentName) ReadValue (r);
				var binder = call == Call.Connected ? (IBinder) ReadValue (r) : null;
				KeyValuePair<IServiceConnection, ComponentName> entry;
				lock (peers) {
					if (!bound.TryGetValue (id, out entry))
						break;
				}
				Log.Info (TAG, (binder != null ? "Connected to " : "Disconnected from ") + component.FlattenToString () + " in " + FullName (null, name));
				OnMain (() => {
					if (binder != null)
						entry.Key.OnServiceConnected (component, binder);
					else
						entry.Key.OnServiceDisconnected (component);
				});
				break;
			}
			case Call.Broadcast: {
				var intent = (Intent) ReadValue (r);
				bool from_other_app = r.ReadBoolean ();
				Log.WriteLine (LogPriority.Debug, "Binder", "Broadcast " + intent + " from " + FullName (null, name));
				ActivityThread.DeliverBroadcast (App, intent, from_other_app);
				break;
			}
			case Call.Message: {
				var target = (IBinder) ReadValue (r);
				var message = Message.Obtain ();
				message.What = r.ReadInt32 ();
				message.Arg1 = r.ReadInt32 ();
				message.Arg2 = r.ReadInt32 ();
				message.Data = (Bundle) ReadValue (r);
				message.ReplyTo = (Messenger) ReadValue (r);
				Log.WriteLine (LogPriority.Debug, "Binder", "Message what=" + message.What + " from " + FullName (null, name) + (message.ReplyTo != null ? ", with its ReplyTo" : ""));
				Messenger.For (target).Send (message);
				break;
			}
			case Call.Query: {
				Answer (r, w => {
					var uri = (Android.Net.Uri) ReadValue (r);
					var projection = (string[]) ReadValue (r);
					var selection = (string) ReadValue (r);
					var args = (string[]) ReadValue (r);
					var order = (string) ReadValue (r);
					ICursor cursor = new ContentResolver (App).Query (uri, projection, selection, args, order);
					WriteCursor (w, cursor);
				});
				break;
			}
			case Call.OpenFile:
				Answer (r, w => {
					var uri = (Android.Net.Uri) ReadValue (r);
					string mode = r.ReadString ();
					w.Write (ContentResolver.OpenPath (App, uri, mode));
				});
				break;
			case Call.Reply: {
				int id = r.ReadInt32 ();
				var result = new BinaryReader (new MemoryStream (r.ReadBytes (r.ReadInt32 ())));
				TaskCompletionSource<BinaryReader> answer;
				lock (calls) {
					if (calls.TryGetValue (id, out answer))
						calls.Remove (id);
				}
				answer?.TrySetResult (result);
				break;
			}
			case Call.Notify: {
				int id = r.ReadInt32 ();
				var notification = ReadNotification (r);
				OnMain (() => ((NotificationManager) App.GetSystemService (Context.NotificationService)).Notify (id, notification));
				break;
			}
			case Call.Cancel: {
				int id = r.ReadInt32 ();
				OnMain (() => ((NotificationManager) App.GetSystemService (Context.NotificationService)).Cancel (id));
				break;
			}
			case Call.UpdateAppWidget: {
				int id = r.ReadInt32 ();
				bool partially = r.ReadBoolean ();
				var views = (RemoteViews) ReadValue (r);
				if (partially)
					OnMain (() => AppWidgetManager.GetInstance (App).PartiallyUpdateAppWidget (id, views));
				else
					OnMain (() => AppWidgetManager.GetInstance (App).UpdateAppWidget (id, views));
				break;
			}
			case Call.Widgets:
				Answer (r, w => {
					string method = r.ReadString ();
					object arg = ReadValue (r);
					var widgets = AppWidgetManager.GetInstance (App);
					if (method == "GetAppWidgetIds")
						WriteValue (w, widgets.GetAppWidgetIds ((ComponentName) arg));
					else if (method == "GetAppWidgetOptions")
						WriteValue (w, widgets.GetAppWidgetOptions ((int) arg));
					else if (method == "NotifyAppWidgetViewDataChanged") {
						widgets.NotifyAppWidgetViewDataChanged ((int []) arg, 0);
						WriteValue (w, null);
					}
					else {
						// Of the provider info, only InitialLayout and MinHeight cross to the
						// other process, where Widgets rebuilds it from them. On Android,
						// AppWidgetManager.getAppWidgetInfo gives the whole AppWidgetProviderInfo.
						var info = widgets.GetAppWidgetInfo ((int) arg);
						WriteValue (w, info == null ? null : new [] { info.InitialLayout, info.MinHeight });
					}
				});
				break;
			case Call.StartActivity: {
				var intent = (Intent) ReadValue (r);
				OnMain (() => App.StartActivity (intent));
				break;
			}
			case Call.LowMemory:
				OnMain (((Application) App).OnLowMemory);
				break;
			}
		}

		// The calls one process makes to another

		internal void StartService (Intent intent)
		{
			Send (Call.StartService, w => WriteValue (w, intent));
		}

		internal void StopService (Intent intent)
		{
			Send (Call.StopService, w => WriteValue (w, intent));
		}

		internal void Bind (Intent intent, IServiceConnection connection, Bind flags, ComponentName component)
		{
			int id;
			lock (peers) {
				// A connection is bound to a service once, however often it asks.
				foreach (var entry in bound.Values)
					if (entry.Key == connection && entry.Value.Equals (component))
						return;
				id = ++next_id;
				bound [id] = new KeyValuePair<IServiceConnection, ComponentName> (connection, component);
			}
			Send (Call.Bind, w => {
				w.Write (id);
				WriteValue (w, intent);
				w.Write ((int) flags);
			});
		}

		internal void Unbind (IServiceConnection connection)
		{
			var ids = new List<int> ();
			lock (peers) {
				foreach (var entry in bound)
					if (entry.Value.Key == connection)
						ids.Add (entry.Key);
				foreach (int id in ids)
					bound.Remove (id);
			}
			foreach (int id in ids)
				Send (Call.Unbind, w => w.Write (id));
		}

		internal void Broadcast (Intent intent, bool fromOtherApp)
		{
			Send (Call.Broadcast, w => {
				WriteValue (w, intent);
				w.Write (fromOtherApp);
			});
		}

		internal void SendMessage (RemoteBinder target, Message message)
		{
			Send (Call.Message, w => {
				WriteValue (w, target);
				w.Write (message.What);
				w.Write (message.Arg1);
				w.Write (message.Arg2);
				WriteValue (w, message.Data);
				WriteValue (w, message.ReplyTo);
			});
		}

		internal ICursor Query (Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			return ReadCursor (Transact (Call.Query, w => {
				WriteValue (w, uri);
				WriteValue (w, projection);
				WriteValue (w, selection);
				WriteValue (w, selectionArgs);
				WriteValue (w, sortOrder);
			}));
		}

		// The provider's file, as the path of the file it opened (both processes share the data folder).
		internal string OpenFile (Android.Net.Uri uri, string mode)
		{
			return Transact (Call.OpenFile, w => {
				WriteValue (w, uri);
				w.Write (mode);
			}).ReadString ();
		}

		internal void Notify (int id, Notification notification)
		{
			Send (Call.Notify, w => {
				w.Write (id);
				WriteNotification (w, notification);
			});
		}

		internal void Cancel (int id)
		{
			Send (Call.Cancel, w => w.Write (id));
		}

		internal void UpdateAppWidget (int id, RemoteViews views, bool partially = false)
		{
			Send (Call.UpdateAppWidget, w => {
				w.Write (id);
				w.Write (partially);
				WriteValue (w, views);
			});
		}

		// A read of the home screen's widgets, which the main process keeps.
		internal object Widgets (string method, object arg)
		{
			object value = ReadValue (Transact (Call.Widgets, w => {
				w.Write (method);
				WriteValue (w, arg);
			}));
			var info = value as int[];
			if (method == "GetAppWidgetInfo" && info != null)
				return new AppWidgetProviderInfo { InitialLayout = info [0], MinHeight = info [1] };
			return value;
		}

		internal void StartActivity (Intent intent)
		{
			Send (Call.StartActivity, w => WriteValue (w, intent));
		}

		// Memory runs short: the system calls OnLowMemory in each of the app's processes.
		internal static void LowMemory ()
		{
			((Application) App).OnLowMemory ();
			foreach (var channel in All)
				channel.Send (Call.LowMemory, w => { });
		}

		// The main process, from a process the device started; null in the main process.
		internal static ProcessChannel Main {
			get { return Current == "" ? null : To ("", false); }
		}

		// Parcel values

		enum Tag : byte {
			Null, Boolean, Int, Long, Float, Double, String, Bytes, Ints, Longs, Strings, Bundle, Intent, Uri,
			Component, LocalBinder, RemoteBinder, Messenger, PendingIntent, RemoteViews
		}

		void WriteValue (BinaryWriter w, object value)
		{
			switch (value) {
			case null:
				w.Write ((byte) Tag.Null);
				break;
			case bool b:
				w.Write ((byte) Tag.Boolean);
				w.Write (b);
				break;
			case int i:
				w.Write ((byte) Tag.Int);
				w.Write (i);
				break;
			case long l:
				w.Write ((byte) Tag.Long);
				w.Write (l);
				break;
			case float f:
				w.Write ((byte) Tag.Float);
				w.Write (f);
				break;
			case double d:
				w.Write ((byte) Tag.Double);
				w.Write (d);
				break;
			case string s:
				w.Write ((byte) Tag.String);
				w.Write (s);
				break;
			case Enum e:
				WriteValue (w, Convert.ToInt32 (e));
				break;
			case Java.Lang.ICharSequence cs:
				WriteValue (w, cs.ToString ());
				break;
			case byte[] bytes:
				w.Write ((byte) Tag.Bytes);
				w.Write (bytes.Length);
				w.Write (bytes);
				break;
			case int[] ints:
				w.Write ((byte) Tag.Ints);
				w.Write (ints.Length);
				foreach (int i in ints)
					w.Write (i);
				break;
			case long[] longs:
				w.Write ((byte) Tag.Longs);
				w.Write (longs.Length);
				foreach (long l in longs)
					w.Write (l);
				break;
			case string[] strings:
				w.Write ((byte) Tag.Strings);
				w.Write (strings.Length);
				foreach (string s in strings)
					WriteValue (w, s);
				break;
			case Bundle bundle:
				w.Write ((byte) Tag.Bundle);
				var keys = bundle.KeySet ();
				w.Write (keys.Count);
				foreach (string key in keys) {
					w.Write (key);
					WriteValue (w, bundle.GetValue (key));
				}
				break;
			// Only the action, data, type, flags, component and extras cross. On Android an
			// Intent's categories, package and its other fields also reach the other process.
			case Intent intent:
				w.Write ((byte) Tag.Intent);
				WriteValue (w, intent.Action);
				WriteValue (w, intent.Data);
				WriteValue (w, intent.Type);
				w.Write ((int) intent.Flags);
				WriteValue (w, intent.Component);
				WriteValue (w, intent.Extras);
				break;
			case Android.Net.Uri uri:
				w.Write ((byte) Tag.Uri);
				w.Write (uri.ToString ());
				break;
			case ComponentName component:
				w.Write ((byte) Tag.Component);
				w.Write (component.PackageName);
				w.Write (component.ClassName);
				break;
			case Messenger messenger:
				w.Write ((byte) Tag.Messenger);
				WriteValue (w, messenger.Binder);
				break;
			case RemoteBinder proxy when proxy.Channel == this:
				w.Write ((byte) Tag.RemoteBinder);
				w.Write (proxy.Id);
				break;
			case IBinder binder:
				w.Write ((byte) Tag.LocalBinder);
				lock (exported) {
					if (!export_ids.TryGetValue (binder, out int id)) {
						id = export_ids.Count + 1;
						export_ids [binder] = id;
						exported [id] = binder;
					}
					w.Write (id);
				}
				break;
			case PendingIntent pending:
				w.Write ((byte) Tag.PendingIntent);
				w.Write (pending.KindValue);
				w.Write (pending.RequestCode);
				WriteValue (w, pending.TargetIntent);
				break;
			case RemoteViews views:
				w.Write ((byte) Tag.RemoteViews);
				w.Write (views.Package);
				w.Write (views.LayoutId);
				w.Write (views.Calls.Count);
				foreach (var c in views.Calls) {
					w.Write ((string) c [0]);
					w.Write (c.Length - 1);
					for (int i = 1; i < c.Length; i++)
						WriteValue (w, c [i]);
				}
				break;
			// A value of any other type arrives as null, with a warning. On Android,
			// Parcel.writeValue throws a RuntimeException for a value it cannot marshal.
			default:
				Log.WriteLine (LogPriority.Warn, TAG, "A " + value.GetType ().FullName + " can't be parcelled; it reaches the other process as null");
				w.Write ((byte) Tag.Null);
				break;
			}
		}

		object ReadValue (BinaryReader r)
		{
			switch ((Tag) r.ReadByte ()) {
			case Tag.Boolean:
				return r.ReadBoolean ();
			case Tag.Int:
				return r.ReadInt32 ();
			case Tag.Long:
				return r.ReadInt64 ();
			case Tag.Float:
				return r.ReadSingle ();
			case Tag.Double:
				return r.ReadDouble ();
			case Tag.String:
				return r.ReadString ();
			case Tag.Bytes:
				return r.ReadBytes (r.ReadInt32 ());
			case Tag.Ints: {
				var ints = new int [r.ReadInt32 ()];
				for (int i = 0; i < ints.Length; i++)
					ints [i] = r.ReadInt32 ();
				return ints;
			}
			case Tag.Longs: {
				var longs = new long [r.ReadInt32 ()];
				for (int i = 0; i < longs.Length; i++)
					longs [i] = r.ReadInt64 ();
				return longs;
			}
			case Tag.Strings: {
				var strings = new string [r.ReadInt32 ()];
				for (int i = 0; i < strings.Length; i++)
					strings [i] = (string) ReadValue (r);
				return strings;
			}
			case Tag.Bundle: {
				var bundle = new Bundle ();
				int count = r.ReadInt32 ();
				for (int i = 0; i < count; i++) {
					string key = r.ReadString ();
					bundle.Put (key, ReadValue (r));
				}
				return bundle;
			}
			case Tag.Intent: {
				var action = (string) ReadValue (r);
				var data = (Android.Net.Uri) ReadValue (r);
				var type = (string) ReadValue (r);
				var flags = (ActivityFlags) r.ReadInt32 ();
				var component = (ComponentName) ReadValue (r);
				var extras = (Bundle) ReadValue (r);
				return new Intent (action, data, type, flags, component, extras);
			}
			case Tag.Uri:
				return Android.Net.Uri.Parse (r.ReadString ());
			case Tag.Component:
				return new ComponentName (r.ReadString (), r.ReadString ());
			case Tag.Messenger:
				return Messenger.For ((IBinder) ReadValue (r));
			case Tag.RemoteBinder:
				// One of this process's own binders, back from the other side.
				lock (exported) {
					exported.TryGetValue (r.ReadInt32 (), out IBinder binder);
					return binder;
				}
			case Tag.LocalBinder:
				lock (proxies) {
					int id = r.ReadInt32 ();
					if (!proxies.TryGetValue (id, out RemoteBinder proxy))
						proxies [id] = proxy = new RemoteBinder (this, id);
					return proxy;
				}
			case Tag.PendingIntent: {
				int kind = r.ReadInt32 ();
				int code = r.ReadInt32 ();
				return PendingIntent.FromParcel (App, kind, code, (Intent) ReadValue (r));
			}
			case Tag.RemoteViews: {
				var views = new RemoteViews (r.ReadString (), r.ReadInt32 ());
				int count = r.ReadInt32 ();
				for (int i = 0; i < count; i++) {
					string method = r.ReadString ();
					var args = new object [r.ReadInt32 ()];
					for (int j = 0; j < args.Length; j++)
						args [j] = ReadValue (r);
					views.Replay (method, args);
				}
				return views;
			}
			default:
				return null;
			}
		}

		/// <summary>
		/// Only these fields cross; the other side sets the content intent, title and text again
		/// through SetLatestEventInfo. On Android the whole Notification is parcelled, sound,
		/// vibration and extras included.
		/// </summary>
		void WriteNotification (BinaryWriter w, Notification n)
		{
			w.Write (n.Icon);
			w.Write (n.When);
			WriteValue (w, n.TickerText);
			w.Write ((int) n.Flags);
			w.Write (n.Priority);
			WriteValue (w, n.ContentIntent);
			WriteValue (w, n.ContentView);
			WriteValue (w, n.BigContentView);
			WriteValue (w, n.ContentTitle);
			WriteValue (w, n.ContentText);
		}

		Notification ReadNotification (BinaryReader r)
		{
			var n = new Notification (r.ReadInt32 (), null);
			n.When = r.ReadInt64 ();
			n.TickerText = (string) ReadValue (r);
			n.Flags = (NotificationFlags) r.ReadInt32 ();
			n.Priority = r.ReadInt32 ();
			var intent = (PendingIntent) ReadValue (r);
			n.ContentView = (RemoteViews) ReadValue (r);
			n.BigContentView = (RemoteViews) ReadValue (r);
			var title = (string) ReadValue (r);
			var text = (string) ReadValue (r);
			n.SetLatestEventInfo (App, title, text, intent);
			return n;
		}

		// A cursor crosses as its columns and rows; the other side reads them from a MatrixCursor.
		void WriteCursor (BinaryWriter w, ICursor cursor)
		{
			// Every cell crosses as its GetString text, and a cursor that is not an AbstractCursor
			// reaches the other side as null. On Android a cursor crosses in a CursorWindow, which
			// keeps each cell's type (integer, float, string, blob or null).
			var rows = cursor as AbstractCursor;
			if (rows == null) {
				w.Write (false);
				return;
			}
			w.Write (true);
			string[] columns = rows.GetColumnNames ();
			WriteValue (w, columns);
			w.Write (rows.Count);
			for (int i = 0; i < rows.Count; i++) {
				rows.MoveToPosition (i);
				for (int c = 0; c < columns.Length; c++)
					WriteValue (w, rows.GetString (c));
			}
			cursor.Close ();
		}

		ICursor ReadCursor (BinaryReader r)
		{
			if (!r.ReadBoolean ())
				return null;
			var columns = (string[]) ReadValue (r);
			var cursor = new MatrixCursor (columns);
			int count = r.ReadInt32 ();
			for (int i = 0; i < count; i++) {
				var row = cursor.NewRow ();
				for (int c = 0; c < columns.Length; c++)
					row.Add (ReadValue (r));
			}
			return cursor;
		}

		// A binder of the other process: a Messenger's sends on it reach that process's handler.
		internal sealed class RemoteBinder : Binder {

			public readonly ProcessChannel Channel;
			public readonly int Id;
			internal Messenger Messenger;

			public RemoteBinder (ProcessChannel channel, int id)
			{
				Channel = channel;
				Id = id;
			}
		}

		// The connection a service here is bound with for a client in the other process.
		sealed class RemoteConnection : Java.Lang.Object, IServiceConnection {

			readonly ProcessChannel channel;
			readonly int id;

			public RemoteConnection (ProcessChannel channel, int id)
			{
				this.channel = channel;
				this.id = id;
			}

			public void OnServiceConnected (ComponentName name, IBinder service)
			{
				channel.Send (Call.Connected, w => {
					w.Write (id);
					channel.WriteValue (w, name);
					channel.WriteValue (w, service);
				});
			}

			public void OnServiceDisconnected (ComponentName name)
			{
				channel.Send (Call.Disconnected, w => {
					w.Write (id);
					channel.WriteValue (w, name);
				});
			}
		}
	}
}
