// Stand-in of a car's head unit (a mySPIN car display) and of the Java side of the app's MySpin
// binding (001_Com, com.selbevio.myspin): the session is one object whose connection state the
// device sets (`car connect`, `car disconnect`); the listener the app registers hears each change on
// the app's main thread, and a connect opens the registered car screen again. Dialogs registered
// for the car display are kept, not drawn.
//   car connect|disconnect, car    (answers connected or disconnected)
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Com.Selbevio.Myspin;

namespace Device {

	static class Car {

		const string SessionClass = "com/selbevio/myspin/MySpinSession";
		static readonly object sync = new object ();
		static IntPtr session;
		static IntPtr listener;
		static Type screen;
		static bool connected;

		public static readonly List<IntPtr> Dialogs = new List<IntPtr> ();

		// Plays com.selbevio.myspin.MySpinSession for the binding's JNI calls.
		public static void Install ()
		{
			JNIEnv.RegisterJavaClass (SessionClass, Call);
		}

		static object Call (IntPtr jobject, string name, JValue[] args)
		{
			lock (sync) {
				switch (name) {
				case "getInstance":
					if (session == IntPtr.Zero)
						session = JNIEnv.StartCreateInstance (SessionClass, "()V");
					return session;
				case "registerApplication":
					listener = (IntPtr) args [1].Value;
					screen = Java.Lang.Object.GetObject<Activity> (listener, JniHandleOwnership.DoNotTransfer)?.GetType ();
					return true;
				case "isConnected":
					return connected;
				case "registerDialog":
					Dialogs.Add ((IntPtr) args [0].Value);
					return null;
				default: // onStart, onStop
					return null;
				}
			}
		}

		public static bool IsConnected {
			get { lock (sync) return connected; }
		}

		// The head unit's cable: the state changes and the registered listener is told, on the
		// app's main thread, as the SDK does; once plugged in, the car display's launcher opens the
		// registered car screen afresh, which reads the state as it starts.
		public static void SetConnected (bool value)
		{
			IntPtr to;
			Type car_screen;
			lock (sync) {
				if (connected == value)
					return;
				connected = value;
				to = listener;
				car_screen = screen;
			}
			if (to == IntPtr.Zero)
				return;
			new Handler (Looper.MainLooper).Post (() => {
				Java.Lang.Object.GetObject<IMySpinConnectionStateListener> (to, JniHandleOwnership.DoNotTransfer)?.OnConnectionStateChanged (value);
				if (value && car_screen != null)
					Application.Context.StartActivity (new Intent (Application.Context, car_screen).AddFlags (ActivityFlags.NewTask));
			});
		}

	}

	static partial class Controls {

		// `car connect|disconnect`, or `car` for the state.
		static void AddCar ()
		{
			Add ("car", a => {
				switch (a) {
				case "connect":
					Car.SetConnected (true);
					break;
				case "disconnect":
					Car.SetConnected (false);
					break;
				case "":
					break;
				default:
					throw new Failure ("usage: car connect|disconnect");
				}
				return Car.IsConnected ? "connected" : "disconnected";
			});
		}
	}
}
