/*
 * Bridges a Java callback interface that reports a boolean connection state into .NET, in both
 * directions. The interface maps the single Java method. The invoker wraps a Java object that
 * implements it, so .NET code can call that object through JNI. Its static connector and native
 * callback let Java calls on a managed implementation reach the managed method. The implementor is
 * a Java-peered object that turns each Java callback into an EventHandler raise, packing the
 * boolean into event args and passing the sender given at construction.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using System;

namespace Com.Selbevio.Myspin {
	[global::Android.Runtime.RegisterAttribute ("com/selbevio/myspin/MySpinConnectionStateListener", "", "Com.Selbevio.Myspin.IMySpinConnectionStateListenerInvoker")]
	public interface IMySpinConnectionStateListener : IJavaObject
	{
		/// <summary>
		/// The third Register argument names the static connector method and the assembly-qualified
		/// invoker type, so the runtime can find GetOnConnectionStateChanged_ZHandler when it binds
		/// a managed implementation to Java.
		/// </summary>
		[Register ("onConnectionStateChanged", "(Z)V", "GetOnConnectionStateChanged_ZHandler:Com.Selbevio.Myspin.IMySpinConnectionStateListenerInvoker, MySpin")]
		void OnConnectionStateChanged (bool p0);
	}

	[Register ("com/selbevio/myspin/MySpinConnectionStateListener", DoNotGenerateAcw=true)]
	internal class IMySpinConnectionStateListenerInvoker : Java.Lang.Object, IMySpinConnectionStateListener {

		/// <summary>
		/// Resolved once, when the type initializes; Validate checks every incoming handle against
		/// this class.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/selbevio/myspin/MySpinConnectionStateListener");
		/// <summary>
		/// Global reference to the runtime class of the wrapped instance, which may be a concrete
		/// implementing class rather than the interface; it is held for the invoker's lifetime and
		/// released in Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Validate runs before the base constructor takes the handle, so an object that does not
		/// implement the interface throws InvalidCastException before it is ever wrapped.
		/// </summary>
		public IMySpinConnectionStateListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// The local ref from GetObjectClass is promoted to a global one and then freed,
			// because a local ref is only valid inside the current JNI frame.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		public static new IMySpinConnectionStateListener GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IMySpinConnectionStateListener> (handle, transfer);
		}

		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						JNIEnv.GetClassNameFromInstance (handle), "com.selbevio.myspin.MySpinConnectionStateListener"));
			return handle;
		}

		protected override void Dispose (bool disposing)
		{
			// The zero check, together with the reset below, keeps a second Dispose from deleting
			// the same global reference twice.
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (IMySpinConnectionStateListenerInvoker); }
		}

#pragma warning disable 0169
		static Delegate cb_onConnectionStateChanged_Z;
		/// <summary>
		/// The delegate is created on the first request and cached in the static field; later calls
		/// return that same instance.
		/// </summary>
		static Delegate GetOnConnectionStateChanged_ZHandler ()
		{
			if (cb_onConnectionStateChanged_Z == null)
				cb_onConnectionStateChanged_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_OnConnectionStateChanged_Z);
			return cb_onConnectionStateChanged_Z;
		}

		/// <summary>
		/// Entry point for calls from Java: it looks up the managed peer without taking ownership
		/// of the handle, then dispatches through the interface.
		/// </summary>
		static void n_OnConnectionStateChanged_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			IMySpinConnectionStateListener __this = Java.Lang.Object.GetObject<IMySpinConnectionStateListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnConnectionStateChanged (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Stays zero until the first call, which looks the ID up against class_ref; later calls
		/// reuse it.
		/// </summary>
		IntPtr id_onConnectionStateChanged_Z;
		public void OnConnectionStateChanged (bool p0)
		{
			if (id_onConnectionStateChanged_Z == IntPtr.Zero)
				id_onConnectionStateChanged_Z = JNIEnv.GetMethodID (class_ref, "onConnectionStateChanged", "(Z)V");
			JNIEnv.CallVoidMethod (Handle, id_onConnectionStateChanged_Z, new JValue (p0));
		}
	}

	public class MySpinConnectionStateEventArgs : EventArgs {
		public MySpinConnectionStateEventArgs (bool p0)
		{
			this.p0 = p0;
		}

		bool p0;
		public bool P0 {
			get { return p0; }
		}
	}

	[global::Android.Runtime.RegisterAttribute ("mono/com/selbevio/myspin/MySpinConnectionStateListenerImplementor")]
	internal sealed class IMySpinConnectionStateListenerImplementor : Java.Lang.Object, IMySpinConnectionStateListener {
		object sender;

		public EventHandler<MySpinConnectionStateEventArgs> Handler;

		/// <summary>
		/// The base constructor gets a zero handle, so the body creates the Java peer through its
		/// no-argument constructor, takes ownership of the new local ref and then finishes
		/// construction.
		/// </summary>
		public IMySpinConnectionStateListenerImplementor (object sender) : base (
				IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle == IntPtr.Zero)
				SetHandle (JNIEnv.StartCreateInstance ("mono/com/selbevio/myspin/MySpinConnectionStateListenerImplementor", "()V"),
				           JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, "()V");
			this.sender = sender;
		}

		public void OnConnectionStateChanged (bool p0)
		{
			// Copying Handler into a local before the null check means a handler removed on
			// another thread between the check and the call cannot cause a null invocation.
			EventHandler<MySpinConnectionStateEventArgs> __h = Handler;
			if (__h != null)
				__h (sender, new MySpinConnectionStateEventArgs (p0));
		}

		/// <summary>
		/// Returns true when no handler is attached; value is dereferenced, so it must not be null.
		/// </summary>
		internal static bool __IsEmpty (IMySpinConnectionStateListenerImplementor value)
		{
			return value.Handler == null;
		}
	}
}
