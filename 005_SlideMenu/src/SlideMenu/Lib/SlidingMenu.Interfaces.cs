/*
 * Lets managed code and Java pass SlidingMenu's canvas-transformer, open and close callbacks in
 * both directions. Each Java interface has a managed interface. An invoker class wraps a Java
 * object that implements that interface: it checks the handle, holds a global reference to the
 * object's class, and calls the Java method through a cached method ID. The invoker's static n_
 * handler does the reverse and turns an incoming Java call into a call on the managed peer. For
 * open and close, an implementor class creates its own Java object and forwards each call to a
 * multicast EventHandler, which SlidingMenu's Open and Close events add to and remove from.
 */
using System;
using Android.Runtime;

namespace SlideMenu.Lib {

	public partial class SlidingMenu {

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.slidingmenu.lib']/interface[@name='SlidingMenu$CanvasTransformer']"
		[Register ("com/slidingmenu/lib/SlidingMenu$CanvasTransformer", "", "SlideMenu.Lib.SlidingMenu/ICanvasTransformerInvoker")]
		public partial interface ICanvasTransformer : IJavaObject {

			[Register ("transformCanvas", "(Landroid/graphics/Canvas;F)V", "GetTransformCanvas_Landroid_graphics_Canvas_FHandler:SlideMenu.Lib.SlidingMenu/ICanvasTransformerInvoker, SlideMenu")]
			void TransformCanvas (global::Android.Graphics.Canvas p0, float p1);
		}

		[global::Android.Runtime.Register ("com/slidingmenu/lib/SlidingMenu$CanvasTransformer", DoNotGenerateAcw=true)]
		internal class ICanvasTransformerInvoker : global::Java.Lang.Object, ICanvasTransformer {

			/// <summary>
			/// Resolved once, when the type is first used, and shared by every invoker; only
			/// Validate reads it, to test handles against the Java interface itself.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/slidingmenu/lib/SlidingMenu$CanvasTransformer");
			/// <summary>
			/// Per-instance global reference to the wrapped object's own runtime class, which can
			/// be any class implementing the interface; method IDs for outgoing calls are looked up
			/// against it.
			/// </summary>
			IntPtr class_ref;

			public static ICanvasTransformer GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<ICanvasTransformer> (handle, transfer);
			}

			/// <summary>
			/// Runs inside the constructor initializer, before the base constructor. A handle whose
			/// object does not implement the Java interface therefore throws InvalidCastException
			/// before any peer is bound to it.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.slidingmenu.lib.SlidingMenu.CanvasTransformer"));
				return handle;
			}

			/// <summary>
			/// Deletes the class global reference and zeroes the field, so a second Dispose skips
			/// the delete; then the base releases the object handle.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public ICanvasTransformerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass returns a local reference, valid only until the current native
				// frame ends. Promoting it to a global reference keeps it usable for later calls.
				// The local is then freed so that repeated construction does not pile up local
				// references.
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ICanvasTransformerInvoker); }
			}

			/// <summary>
			/// Static, so one delegate serves every instance: the null check builds it on the first
			/// request and returns the same one afterwards.
			/// </summary>
			static Delegate cb_transformCanvas_Landroid_graphics_Canvas_F;
			static Delegate GetTransformCanvas_Landroid_graphics_Canvas_FHandler ()
			{
				if (cb_transformCanvas_Landroid_graphics_Canvas_F == null)
					cb_transformCanvas_Landroid_graphics_Canvas_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, float>) n_TransformCanvas_Landroid_graphics_Canvas_F);
				return cb_transformCanvas_Landroid_graphics_Canvas_F;
			}

			/// <summary>
			/// Java reaches this when it calls transformCanvas on a managed implementation. Both
			/// handles stay owned by the JNI call (DoNotTransfer), so the peers found or made here
			/// take no ownership; the float arrives unchanged.
			/// </summary>
			static void n_TransformCanvas_Landroid_graphics_Canvas_F (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, float p1)
			{
				SlideMenu.Lib.SlidingMenu.ICanvasTransformer __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::Android.Graphics.Canvas p0 = global::Java.Lang.Object.GetObject<global::Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
				__this.TransformCanvas (p0, p1);
			}

			IntPtr id_transformCanvas_Landroid_graphics_Canvas_F;
			public void TransformCanvas (global::Android.Graphics.Canvas p0, float p1)
			{
				// Cached per instance rather than statically, because it is resolved against this
				// instance's class_ref; the first call pays the lookup and later calls reuse it.
				if (id_transformCanvas_Landroid_graphics_Canvas_F == IntPtr.Zero)
					id_transformCanvas_Landroid_graphics_Canvas_F = JNIEnv.GetMethodID (class_ref, "transformCanvas", "(Landroid/graphics/Canvas;F)V");
				// The JValues carry the Canvas handle and the float in the order the signature
				// lists them.
				JNIEnv.CallVoidMethod (Handle, id_transformCanvas_Landroid_graphics_Canvas_F, new JValue (p0), new JValue (p1));
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.slidingmenu.lib']/interface[@name='SlidingMenu$OnCloseListener']"
		[Register ("com/slidingmenu/lib/SlidingMenu$OnCloseListener", "", "SlideMenu.Lib.SlidingMenu/IOnCloseListenerInvoker")]
		public partial interface IOnCloseListener : IJavaObject {

			[Register ("onClose", "()V", "GetOnCloseHandler:SlideMenu.Lib.SlidingMenu/IOnCloseListenerInvoker, SlideMenu")]
			void OnClose ();
		}

		/// <summary>
		/// Same wrapping pattern as ICanvasTransformerInvoker, for a callback with no arguments and
		/// no result.
		/// </summary>
		[global::Android.Runtime.Register ("com/slidingmenu/lib/SlidingMenu$OnCloseListener", DoNotGenerateAcw=true)]
		internal class IOnCloseListenerInvoker : global::Java.Lang.Object, IOnCloseListener {

			static IntPtr java_class_ref = JNIEnv.FindClass ("com/slidingmenu/lib/SlidingMenu$OnCloseListener");
			IntPtr class_ref;

			public static IOnCloseListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnCloseListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.slidingmenu.lib.SlidingMenu.OnCloseListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnCloseListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IOnCloseListenerInvoker); }
			}

			static Delegate cb_onClose;
			static Delegate GetOnCloseHandler ()
			{
				if (cb_onClose == null)
					cb_onClose = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnClose);
				return cb_onClose;
			}

			/// <summary>
			/// Only the receiver needs converting, as onClose carries no arguments.
			/// </summary>
			static void n_OnClose (IntPtr jnienv, IntPtr native__this)
			{
				SlideMenu.Lib.SlidingMenu.IOnCloseListener __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.SlidingMenu.IOnCloseListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnClose ();
			}

			IntPtr id_onClose;
			public void OnClose ()
			{
				if (id_onClose == IntPtr.Zero)
					id_onClose = JNIEnv.GetMethodID (class_ref, "onClose", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onClose);
			}
		}

		[global::Android.Runtime.Register ("mono/com/slidingmenu/lib/SlidingMenu_OnCloseListenerImplementor")]
		internal sealed class IOnCloseListenerImplementor : global::Java.Lang.Object, IOnCloseListener {

			object sender;

			public EventHandler Handler;

			/// <summary>
			/// The base is given no handle, so the body creates the Java object.
			/// StartCreateInstance allocates an instance of the registered Java class, SetHandle
			/// takes over its local reference, and FinishCreateInstance runs the no-argument
			/// constructor.
			/// </summary>
			public IOnCloseListenerImplementor (object sender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle == IntPtr.Zero)
					SetHandle (JNIEnv.StartCreateInstance ("mono/com/slidingmenu/lib/SlidingMenu_OnCloseListenerImplementor", "()V"),
							JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				// Every handler receives this stored object as sender, not the implementor.
				this.sender = sender;
			}

			public void OnClose ()
			{
				// Copying the delegate first means a removal on another thread, between the null
				// check and the call, cannot leave a null to invoke.
				EventHandler __h = Handler;
				if (__h != null)
					__h (sender, EventArgs.Empty);
			}

			/// <summary>
			/// True once every handler has been removed; SlidingMenu's event remove accessors use
			/// this to unregister the listener and drop the implementor.
			/// </summary>
			internal static bool __IsEmpty (IOnCloseListenerImplementor value)
			{
				return value.Handler == null;
			}
		}

		// Metadata.xml XPath interface reference: path="/api/package[@name='com.slidingmenu.lib']/interface[@name='SlidingMenu$OnOpenListener']"
		[Register ("com/slidingmenu/lib/SlidingMenu$OnOpenListener", "", "SlideMenu.Lib.SlidingMenu/IOnOpenListenerInvoker")]
		public partial interface IOnOpenListener : IJavaObject {

			[Register ("onOpen", "()V", "GetOnOpenHandler:SlideMenu.Lib.SlidingMenu/IOnOpenListenerInvoker, SlideMenu")]
			void OnOpen ();
		}

		/// <summary>
		/// Mirrors IOnCloseListenerInvoker, calling onOpen instead of onClose.
		/// </summary>
		[global::Android.Runtime.Register ("com/slidingmenu/lib/SlidingMenu$OnOpenListener", DoNotGenerateAcw=true)]
		internal class IOnOpenListenerInvoker : global::Java.Lang.Object, IOnOpenListener {

			static IntPtr java_class_ref = JNIEnv.FindClass ("com/slidingmenu/lib/SlidingMenu$OnOpenListener");
			IntPtr class_ref;

			public static IOnOpenListener GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return global::Java.Lang.Object.GetObject<IOnOpenListener> (handle, transfer);
			}

			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
								JNIEnv.GetClassNameFromInstance (handle), "com.slidingmenu.lib.SlidingMenu.OnOpenListener"));
				return handle;
			}

			protected override void Dispose (bool disposing)
			{
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}

			public IOnOpenListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (IOnOpenListenerInvoker); }
			}

			static Delegate cb_onOpen;
			static Delegate GetOnOpenHandler ()
			{
				if (cb_onOpen == null)
					cb_onOpen = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnOpen);
				return cb_onOpen;
			}

			static void n_OnOpen (IntPtr jnienv, IntPtr native__this)
			{
				SlideMenu.Lib.SlidingMenu.IOnOpenListener __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.SlidingMenu.IOnOpenListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.OnOpen ();
			}

			IntPtr id_onOpen;
			public void OnOpen ()
			{
				if (id_onOpen == IntPtr.Zero)
					id_onOpen = JNIEnv.GetMethodID (class_ref, "onOpen", "()V");
				JNIEnv.CallVoidMethod (Handle, id_onOpen);
			}
		}

		/// <summary>
		/// Same construction and dispatch as IOnCloseListenerImplementor; OnOpen raises Handler
		/// with EventArgs.Empty.
		/// </summary>
		[global::Android.Runtime.Register ("mono/com/slidingmenu/lib/SlidingMenu_OnOpenListenerImplementor")]
		internal sealed class IOnOpenListenerImplementor : global::Java.Lang.Object, IOnOpenListener {

			object sender;

			public EventHandler Handler;

			public IOnOpenListenerImplementor (object sender) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle == IntPtr.Zero)
					SetHandle (JNIEnv.StartCreateInstance ("mono/com/slidingmenu/lib/SlidingMenu_OnOpenListenerImplementor", "()V"),
							JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				this.sender = sender;
			}

			public void OnOpen ()
			{
				EventHandler __h = Handler;
				if (__h != null)
					__h (sender, EventArgs.Empty);
			}

			internal static bool __IsEmpty (IOnOpenListenerImplementor value)
			{
				return value.Handler == null;
			}
		}
	}
}
