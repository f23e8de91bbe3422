/*
 * Exposes a Java session singleton to .NET and lets managed subclasses override its methods. Each
 * Java method comes as a set: a JNI method ID cached on first use, a public virtual wrapper that
 * calls into Java, and a static connector delegate with an n_ callback that Java uses to reach a
 * managed override. A wrapper calls virtually when the object is exactly the bound type. For a
 * managed subclass it calls non-virtually against the Java class, so a subclass that calls base
 * reaches the Java implementation instead of looping back into its own override. Instance fetches
 * the Java singleton, and RegisterApplication passes an application and a connection-state
 * listener to Java, returning Java's boolean.
 */
using Android.App;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using System;

namespace Com.Selbevio.Myspin {	
	[global::Android.Runtime.RegisterAttribute ("com/selbevio/myspin/MySpinSession", DoNotGenerateAcw=true)]
	public class MySpinSession : Java.Lang.Object {
		
		/// <summary>
		/// Nested Java listener class, bound with the same dispatch pattern as the outer class; its
		/// method ID and delegate statics are separate from those of the interface invoker.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("com/selbevio/myspin/MySpinSession$MySpinListener", DoNotGenerateAcw=true)]
		public class MySpinListener : Java.Lang.Object {
			/// <summary>
			/// Filled in by the ref overload of FindClass on the first class_ref read; later reads
			/// reuse the cached handle.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/selbevio/myspin/MySpinSession$MySpinListener", ref java_class_handle);
				}
			}

			/// <summary>
			/// The only constructor wraps an existing Java reference, so instances come from Java
			/// or through subclasses.
			/// </summary>
			protected MySpinListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}
			protected override global::System.Type ThresholdType {
				get { return typeof (MySpinSession.MySpinListener); }
			}
			
			static Delegate cb_onConnectionStateChanged_Z;
			static IntPtr id_onConnectionStateChanged_Z;
			[Register ("onConnectionStateChanged", "(Z)V", "GetOnConnectionStateChanged_ZHandler")]
			public virtual void OnConnectionStateChanged (bool p0)
			{
				if (id_onConnectionStateChanged_Z == IntPtr.Zero)
					id_onConnectionStateChanged_Z = JNIEnv.GetMethodID (class_ref, "onConnectionStateChanged", "(Z)V");
				// When GetType equals ThresholdType the object is exactly this bound class, so a
				// normal virtual call lets Java choose the method. For a managed subclass, the
				// nonvirtual call runs the Java class's own implementation, which keeps an
				// override that calls base from recursing.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_onConnectionStateChanged_Z, new JValue (p0));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onConnectionStateChanged_Z, new JValue (p0));
			}

			static Delegate GetOnConnectionStateChanged_ZHandler ()
			{
				if (cb_onConnectionStateChanged_Z == null)
					cb_onConnectionStateChanged_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_OnConnectionStateChanged_Z);
				return cb_onConnectionStateChanged_Z;
			}

			/// <summary>
			/// Connector target: it resolves the managed peer for native__this and calls the
			/// virtual method, so a managed override runs.
			/// </summary>
			static void n_OnConnectionStateChanged_Z (IntPtr jnienv, IntPtr native__this, bool p0)
			{
				MySpinSession.MySpinListener __this = Java.Lang.Object.GetObject<MySpinSession.MySpinListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnConnectionStateChanged (p0);
			}
		}

		/// <summary>
		/// Field ID for the Java instance field; both accessors look it up lazily and share it.
		/// </summary>
		static IntPtr listener_jfieldId;
		// Metadata.xml XPath field reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/field[@name='listener' and @static = false]"
		[Register ("listener")]
		protected IMySpinConnectionStateListener Listener {
			get {
				if (listener_jfieldId == IntPtr.Zero)
					listener_jfieldId = JNIEnv.GetFieldID (class_ref, "listener", "Lcom/selbevio/myspin/MySpinConnectionStateListener;");
				// GetObjectField returns a local ref; TransferLocalRef passes ownership of it to
				// the returned wrapper.
				IntPtr __ret = JNIEnv.GetObjectField (Handle, listener_jfieldId);
				return global::Java.Lang.Object.GetObject<IMySpinConnectionStateListener> (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (listener_jfieldId == IntPtr.Zero)
					listener_jfieldId = JNIEnv.GetFieldID (class_ref, "listener", "Lcom/selbevio/myspin/MySpinConnectionStateListener;");
				// The temporary local ref is deleted after SetField, since the Java field then
				// holds its own reference to the object.
				IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
				JNIEnv.SetField (Handle, listener_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Cached class handle for the outer class, filled in lazily by class_ref in the same way
		/// as the nested class.
		/// </summary>
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/selbevio/myspin/MySpinSession", ref java_class_handle);
			}
		}

		/// <summary>
		/// Wraps an existing Java reference; Instance produces objects of this type through it.
		/// </summary>
		protected MySpinSession (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (MySpinSession); }
		}

		static IntPtr id_getInstance;
		/// <summary>
		/// A static call with no managed caching, so every read goes to Java's getInstance and
		/// wraps the local ref it returns.
		/// </summary>
		public static MySpinSession Instance {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/method[@name='getInstance' and count(parameter)=0]"
			[Register ("getInstance", "()Lcom/selbevio/myspin/MySpinSession;", "GetGetInstanceHandler")]
			get {
				if (id_getInstance == IntPtr.Zero)
					id_getInstance = JNIEnv.GetStaticMethodID (class_ref, "getInstance", "()Lcom/selbevio/myspin/MySpinSession;");
				return global::Java.Lang.Object.GetObject<MySpinSession> (JNIEnv.CallStaticObjectMethod  (class_ref, id_getInstance), JniHandleOwnership.TransferLocalRef);
			}
		}

#pragma warning disable 0169
		static Delegate cb_isConnected;
		static Delegate GetIsConnectedHandler ()
		{
			if (cb_isConnected == null)
				cb_isConnected = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsConnected);
			return cb_isConnected;
		}

		/// <summary>
		/// Lets Java read IsConnected through a managed subclass that overrides the property.
		/// </summary>
		static bool n_IsConnected (IntPtr jnienv, IntPtr native__this)
		{
			MySpinSession __this = Java.Lang.Object.GetObject<MySpinSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsConnected;
		}
#pragma warning restore 0169

		static IntPtr id_isConnected;
		public virtual bool IsConnected {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/method[@name='isConnected' and count(parameter)=0]"
			[Register ("isConnected", "()Z", "GetIsConnectedHandler")]
			get {
				if (id_isConnected == IntPtr.Zero)
					id_isConnected = JNIEnv.GetMethodID (class_ref, "isConnected", "()Z");
				// Same dispatch rule as the other wrappers: a virtual call for the exact bound
				// type, and a nonvirtual call against the Java class for subclasses.
				if (GetType () == ThresholdType)
					return JNIEnv.CallBooleanMethod  (Handle, id_isConnected);
				else
					return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_isConnected);
			}
		}

#pragma warning disable 0169
		static Delegate cb_onStart;
		static Delegate GetOnStartHandler ()
		{
			if (cb_onStart == null)
				cb_onStart = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStart);
			return cb_onStart;
		}

		/// <summary>
		/// Java callback path into a managed OnStart override.
		/// </summary>
		static void n_OnStart (IntPtr jnienv, IntPtr native__this)
		{
			MySpinSession __this = Java.Lang.Object.GetObject<MySpinSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnStart ();
		}
#pragma warning restore 0169

		static IntPtr id_onStart;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/method[@name='onStart' and count(parameter)=0]"
		[Register ("onStart", "()V", "GetOnStartHandler")]
		public virtual void OnStart ()
		{
			if (id_onStart == IntPtr.Zero)
				id_onStart = JNIEnv.GetMethodID (class_ref, "onStart", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onStart);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onStart);
		}

#pragma warning disable 0169
		static Delegate cb_onStop;
		static Delegate GetOnStopHandler ()
		{
			if (cb_onStop == null)
				cb_onStop = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnStop);
			return cb_onStop;
		}

		/// <summary>
		/// Java callback path into a managed OnStop override.
		/// </summary>
		static void n_OnStop (IntPtr jnienv, IntPtr native__this)
		{
			MySpinSession __this = Java.Lang.Object.GetObject<MySpinSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.OnStop ();
		}
#pragma warning restore 0169

		static IntPtr id_onStop;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/method[@name='onStop' and count(parameter)=0]"
		[Register ("onStop", "()V", "GetOnStopHandler")]
		public virtual void OnStop ()
		{
			if (id_onStop == IntPtr.Zero)
				id_onStop = JNIEnv.GetMethodID (class_ref, "onStop", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onStop);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_onStop);
		}

#pragma warning disable 0169
		/// <summary>
		/// The delegate type's parameters are the JNI environment, this, and the two object
		/// handles, and it returns the boolean result.
		/// </summary>
		static Delegate cb_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_;
		static Delegate GetRegisterApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_Handler ()
		{
			if (cb_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_ == null)
				cb_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_RegisterApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_);
			return cb_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_;
		}

		/// <summary>
		/// Both arguments are wrapped with DoNotTransfer, because Java still owns those references
		/// during the callback; the override's result is returned to Java.
		/// </summary>
		static bool n_RegisterApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			MySpinSession __this = Java.Lang.Object.GetObject<MySpinSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.App.Application p0 = global::Java.Lang.Object.GetObject<global::Android.App.Application> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Com.Selbevio.Myspin.IMySpinConnectionStateListener p1 = global::Java.Lang.Object.GetObject<global::Com.Selbevio.Myspin.IMySpinConnectionStateListener> (native_p1, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.RegisterApplication (p0, p1);
			return __ret;
		}
#pragma warning restore 0169

		static IntPtr id_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/method[@name='registerApplication' and count(parameter)=2 and parameter[1][@type='android.app.Application'] and parameter[2][@type='com.selbevio.myspin.MySpinConnectionStateListener']]"
		[Register ("registerApplication", "(Landroid/app/Application;Lcom/selbevio/myspin/MySpinConnectionStateListener;)Z", "GetRegisterApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_Handler")]
		public virtual bool RegisterApplication (global::Android.App.Application p0, IMySpinConnectionStateListener p1)
		{
			if (id_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_ == IntPtr.Zero)
				id_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_ = JNIEnv.GetMethodID (class_ref, "registerApplication", "(Landroid/app/Application;Lcom/selbevio/myspin/MySpinConnectionStateListener;)Z");
			// Both managed arguments go to Java as object references inside JValues, and Java's
			// boolean result is returned directly.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_, new JValue (p0), new JValue (p1));
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, id_registerApplication_Landroid_app_Application_Lcom_selbevio_myspin_MySpinConnectionStateListener_, new JValue (p0), new JValue (p1));
		}

#pragma warning disable 0169
		static Delegate cb_registerDialog_Landroid_app_Dialog_;
		static Delegate GetRegisterDialog_Landroid_app_Dialog_Handler ()
		{
			if (cb_registerDialog_Landroid_app_Dialog_ == null)
				cb_registerDialog_Landroid_app_Dialog_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_RegisterDialog_Landroid_app_Dialog_);
			return cb_registerDialog_Landroid_app_Dialog_;
		}

		/// <summary>
		/// Wraps the incoming dialog handle without taking ownership and hands it to the managed
		/// override.
		/// </summary>
		static void n_RegisterDialog_Landroid_app_Dialog_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			MySpinSession __this = Java.Lang.Object.GetObject<MySpinSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.App.Dialog p0 = global::Java.Lang.Object.GetObject<global::Android.App.Dialog> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.RegisterDialog (p0);
		}
#pragma warning restore 0169

		static IntPtr id_registerDialog_Landroid_app_Dialog_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.selbevio.myspin']/class[@name='MySpinSession']/method[@name='registerDialog' and count(parameter)=1 and parameter[1][@type='android.app.Dialog']]"
		[Register ("registerDialog", "(Landroid/app/Dialog;)V", "GetRegisterDialog_Landroid_app_Dialog_Handler")]
		public virtual void RegisterDialog (global::Android.App.Dialog p0)
		{
			if (id_registerDialog_Landroid_app_Dialog_ == IntPtr.Zero)
				id_registerDialog_Landroid_app_Dialog_ = JNIEnv.GetMethodID (class_ref, "registerDialog", "(Landroid/app/Dialog;)V");
			// Same dispatch rule as the other wrappers, applied to registerDialog.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_registerDialog_Landroid_app_Dialog_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, id_registerDialog_Landroid_app_Dialog_, new JValue (p0));
		}

	}
}
