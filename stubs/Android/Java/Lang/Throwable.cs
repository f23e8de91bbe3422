// Stand-in of the Android platform: java.lang.Throwable, a managed exception with a Java peer.
using System;
using Android.Runtime;

namespace Java.Lang {

	[Register ("java/lang/Throwable", DoNotGenerateAcw=true)]
	public class Throwable : System.Exception, IJavaObject {

		IntPtr handle;

		public Throwable ()
		{
			handle = JNIEnv.StartCreateInstance (GetType (), "()V");
		}

		public Throwable (string message)
			: base (message)
		{
			handle = JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;)V");
		}

		public Throwable (string message, Throwable cause)
			: base (message, cause)
		{
			handle = JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Ljava/lang/Throwable;)V");
		}

		public Throwable (IntPtr handle, JniHandleOwnership transfer)
		{
			this.handle = handle;
		}

		public IntPtr Handle {
			get { return handle; }
		}

		public Throwable Cause {
			get { return InnerException as Throwable; }
		}

		public string LocalizedMessage {
			get { return Message; }
		}

		/// <summary>
		/// Only clears the handle; the platform's Throwable also deletes the JNI reference it
		/// holds.
		/// </summary>
		public void Dispose ()
		{
			handle = IntPtr.Zero;
		}
	}
}
