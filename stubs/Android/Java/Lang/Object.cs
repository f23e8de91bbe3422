// Stand-in of the Android platform: java.lang.Object and the managed peer of every Java object.
// A peer is found again from its handle; a handle with no peer gets one of the type asked for
// (its Invoker for an interface or abstract class).
using System;
using System.Collections.Generic;
using System.Reflection;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Object", DoNotGenerateAcw=true)]
	public class Object : IJavaObject, IDisposable {

		static readonly Dictionary<IntPtr, WeakReference> peers = new Dictionary<IntPtr, WeakReference> ();

		IntPtr handle;
		int hash_code;

		public Object ()
		{
			if (Handle != IntPtr.Zero)
				return;
			SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, "()V");
		}

		public Object (IntPtr handle, JniHandleOwnership transfer)
		{
			SetHandle (handle, transfer);
		}

		public IntPtr Handle {
			get { return handle; }
		}

		protected virtual IntPtr ThresholdClass {
			get { return JNIEnv.FindClass ("java/lang/Object"); }
		}

		protected virtual Type ThresholdType {
			get { return typeof (Object); }
		}

		protected void SetHandle (IntPtr value, JniHandleOwnership transfer)
		{
			handle = value;
			if (hash_code == 0)
				hash_code = value.GetHashCode ();
			if (value == IntPtr.Zero || (transfer & JniHandleOwnership.DoNotRegister) != 0)
				return;
			lock (peers) {
				WeakReference old;
				if (!peers.TryGetValue (value, out old) || !old.IsAlive)
					peers [value] = new WeakReference (this);
			}
		}

		public static T GetObject<T> (IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return GetObject<T> (handle, transfer);
		}

		public static T GetObject<T> (IntPtr handle, JniHandleOwnership transfer)
			where T : class, IJavaObject
		{
			return (T) GetObject (handle, transfer, typeof (T));
		}

		public static IJavaObject GetObject (IntPtr handle, JniHandleOwnership transfer, Type type)
		{
			if (handle == IntPtr.Zero)
				return null;
			lock (peers) {
				WeakReference peer;
				if (peers.TryGetValue (handle, out peer)) {
					var target = peer.Target as IJavaObject;
					if (target != null && type.IsInstanceOfType (target))
						return target;
				}
			}
			Type known = TypeManager.GetJavaToManagedType (JNIEnv.GetClassNameFromInstance (handle).Replace ('.', '/'));
			if (known != null && type.IsAssignableFrom (known))
				type = known;
			if (type.IsInterface || type.IsAbstract)
				type = type.Assembly.GetType (type.FullName + "Invoker", true);
			var ctor = type.GetConstructor (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
					new [] { typeof (IntPtr), typeof (JniHandleOwnership) }, null);
			if (ctor == null)
				throw new NotSupportedException (string.Format ("Unable to activate instance of type {0} from native handle 0x{1:x}.", type, handle.ToInt64 ()));
			return (IJavaObject) ctor.Invoke (new object[] { handle, transfer });
		}

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this);
		}

		/// <summary>
		/// Only drops the peer entry and clears the handle; the platform's Object also deletes its
		/// JNI reference.
		/// </summary>
		protected virtual void Dispose (bool disposing)
		{
			if (handle == IntPtr.Zero)
				return;
			lock (peers) {
				WeakReference peer;
				if (peers.TryGetValue (handle, out peer) && peer.Target == this)
					peers.Remove (handle);
			}
			handle = IntPtr.Zero;
		}

		public override string ToString ()
		{
			// Managed type name and handle in hex; the platform's Object calls the Java toString
			// instead.
			return GetType ().FullName + "@" + handle.ToString ("x");
		}

		public Class Class {
			get { return Class.FromType (GetType ()); }
		}

		public virtual bool Equals (Object obj)
		{
			// Compares by reference or handle, not through the Java equals method the platform's
			// Object calls.
			return Equals ((object) obj);
		}

		public static implicit operator Object (int value)
		{
			return new Integer (value);
		}

		public static implicit operator Object (string value)
		{
			return value == null ? null : new String (value);
		}

		public static explicit operator int (Object value)
		{
			return ((Integer) value).IntValue ();
		}

		public override bool Equals (object obj)
		{
			var other = obj as IJavaObject;
			return ReferenceEquals (this, obj) || (other != null && handle != IntPtr.Zero && other.Handle == handle);
		}

		// Taken from the first handle, so it stays the same after Dispose.
		public override int GetHashCode ()
		{
			// The handle's hash, not the Java hashCode the platform's Object returns.
			return hash_code;
		}
	}
}
