/*
 * Lets managed code call a Java object that implements com.slidingmenu.lib.MenuInterface through
 * JNI, and lets Java call a managed IMenuInterface implementation through static native-callable
 * delegates. The constructor checks the handle against the Java interface class before the base
 * class takes ownership of it. It then keeps a global reference to the object's runtime class, and
 * each wrapper method looks up its JNI method ID against that class the first time it is called.
 * Each static cb_ delegate is built once by its Get…Handler method, and the n_ method it wraps
 * turns raw JNI pointers into managed peers before dispatching. Dispose releases the cached class
 * reference before the base dispose runs.
 */
using System;

using Android.Runtime;

namespace SlideMenu.Lib {
	/// <summary>
	/// Maps this managed type to the Java interface name. DoNotGenerateAcw tells the Xamarin build
	/// not to emit a Java callable wrapper class for it, so it exists only on the managed side as a
	/// proxy for Java objects.
	/// </summary>
	[Register ("com/slidingmenu/lib/MenuInterface", DoNotGenerateAcw=true)]
	internal class IMenuInterfaceInvoker : Java.Lang.Object, IMenuInterface {
		/// <summary>
		/// Resolved once when the type is first initialised and shared by every instance. It is
		/// used only by Validate to test incoming handles, never for method lookups.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/slidingmenu/lib/MenuInterface");
		/// <summary>
		/// Global reference to the wrapped object's actual runtime class, which may be any class
		/// implementing the interface. Every method ID below is looked up against it. It is zero
		/// again after Dispose.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Validate runs inside the base-constructor argument, so an incompatible handle throws
		/// InvalidCastException before the base class adopts it or any class reference is created.
		/// </summary>
		public IMenuInterfaceInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// This needs to be cached, as JNIEnv.DeleteGlobalRef won't be able to get the object class.
			var class_ref_local = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			// The class reference from GetObjectClass is local and stops being valid once the
			// current native frame ends. Promoting it to a global reference lets the method ID
			// lookups in later calls, and the release in Dispose, use it safely.
			class_ref = JNIEnv.NewGlobalRef (class_ref_local);
			// The local reference is freed at once because the global copy now holds the class.
			// Skipping this would leave a slot used in the JNI local reference table.
			JNIEnv.DeleteLocalRef (class_ref_local);
		}

		/// <summary>
		/// Returns the managed peer for the handle through the runtime's object lookup, typed as
		/// the interface. transfer states whether this call takes over ownership of the incoming
		/// JNI reference.
		/// </summary>
		public static IMenuInterface GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<IMenuInterface> (handle, transfer);
		}

		/// <summary>
		/// Precondition check shared by construction: the handle must refer to an instance of the
		/// interface class cached in java_class_ref.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			// IsInstanceOf is also true for any class implementing the interface. The error
			// message names the real Java class of the handle next to the expected interface name.
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
					JNIEnv.GetClassNameFromInstance (handle), "com.slidingmenu.lib.MenuInterface"));
			// The handle is returned unchanged so the check can sit inline in the constructor
			// chain.
			return handle;
		}

		/// <summary>
		/// The class reference is released before base.Dispose, which lets go of the object handle
		/// itself.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			// Zero means it was never set or is already released, so a second Dispose call does
			// not delete the same global reference twice.
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			// Clearing the field also makes ThresholdClass report zero after disposal.
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Gives the Java.Lang.Object base class the cached runtime class reference instead of one
		/// it would have to look up.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Gives the base class this invoker type as the managed type paired with ThresholdClass.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (IMenuInterfaceInvoker); }
		}

		/// <summary>
		/// Cached process-wide so the wrapper delegate is created only once, no matter how many
		/// instances exist.
		/// </summary>
		static Delegate cb_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// Wraps n_DrawFade… in a delegate through JNINativeWrapper.CreateDelegate. The Action
		/// parameters mirror the JNI call shape: the environment pointer, the receiver, and then
		/// one argument per Java parameter, with objects as IntPtr and the int as int.
		/// </summary>
		static Delegate GetDrawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler ()
		{
			if (cb_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == null)
				cb_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int, IntPtr, IntPtr>) n_DrawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_);
			return cb_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		}

		/// <summary>
		/// Entry point when Java calls drawFade on an object backed by managed code. The receiver
		/// is resolved through the environment pointer to its IMenuInterface peer, so the call
		/// reaches the managed implementation and not this invoker's JNI path.
		/// </summary>
		static void n_DrawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, IntPtr native_p3)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// DoNotTransfer is used for every argument because these references belong to the JNI
			// caller; the managed peers must not take ownership of them or free them.
			global::Android.Graphics.Canvas p0 = global::Java.Lang.Object.GetObject<Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.CustomViewBehind p2 = global::Java.Lang.Object.GetObject<SlideMenu.Lib.CustomViewBehind> (native_p2, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p3 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p3, JniHandleOwnership.DoNotTransfer);
			// The int p1 comes through as-is, and only the object arguments needed conversion.
			__this.DrawFade (p0, p1, p2, p3);
		}

		/// <summary>
		/// Per-instance cache, zero until the first DrawFade call looks it up.
		/// </summary>
		IntPtr id_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// Calls drawFade on the wrapped Java object. The descriptor reads as Canvas, int,
		/// CustomViewBehind and View, returning void (V). The four JValue arguments must follow
		/// exactly that order, or the Java side receives mismatched values.
		/// </summary>
		public void DrawFade (Android.Graphics.Canvas p0, int p1, global::SlideMenu.Lib.CustomViewBehind p2, Android.Views.View p3)
		{
			if (id_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == IntPtr.Zero)
				id_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "drawFade", "(Landroid/graphics/Canvas;ILcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)V");
			// Handle is the wrapped Java object. Because the method ID came from its runtime
			// class, the call reaches that class's implementation.
			JNIEnv.CallVoidMethod (Handle, id_drawFade_Landroid_graphics_Canvas_ILcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
		}

		/// <summary>
		/// Same once-only delegate cache as the one above, for drawSelector.
		/// </summary>
		static Delegate cb_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F;
		/// <summary>
		/// The trailing float in the Action matches the F at the end of the Java descriptor used in
		/// DrawSelector.
		/// </summary>
		static Delegate GetDrawSelector_Landroid_view_View_Landroid_graphics_Canvas_FHandler ()
		{
			if (cb_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F == null)
				cb_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, float>) n_DrawSelector_Landroid_view_View_Landroid_graphics_Canvas_F);
			return cb_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F;
		}

		/// <summary>
		/// Converts the View and Canvas pointers to peers without taking ownership. The float p2 is
		/// passed on directly.
		/// </summary>
		static void n_DrawSelector_Landroid_view_View_Landroid_graphics_Canvas_F (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, float p2)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Canvas p1 = global::Java.Lang.Object.GetObject<Android.Graphics.Canvas> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.DrawSelector (p0, p1, p2);
		}

		/// <summary>
		/// Method ID cache for drawSelector, filled on first use.
		/// </summary>
		IntPtr id_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F;
		/// <summary>
		/// The descriptor (View, Canvas, float) returns void, so CallVoidMethod is used and nothing
		/// comes back.
		/// </summary>
		public void DrawSelector (Android.Views.View p0, Android.Graphics.Canvas p1, float p2)
		{
			if (id_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F == IntPtr.Zero)
				id_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F = JNIEnv.GetMethodID (class_ref, "drawSelector", "(Landroid/view/View;Landroid/graphics/Canvas;F)V");
			JNIEnv.CallVoidMethod (Handle, id_drawSelector_Landroid_view_View_Landroid_graphics_Canvas_F, new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Delegate cache for drawShadow, with the same create-once rule.
		/// </summary>
		static Delegate cb_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I;
		static Delegate GetDrawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_IHandler ()
		{
			if (cb_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I == null)
				cb_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, int>) n_DrawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I);
			return cb_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I;
		}

		/// <summary>
		/// The Canvas and Drawable pointers become managed peers through the same DoNotTransfer
		/// lookup. The int is forwarded unchanged to the managed DrawShadow.
		/// </summary>
		static void n_DrawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, int p2)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Canvas p0 = global::Java.Lang.Object.GetObject<Android.Graphics.Canvas> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Graphics.Drawables.Drawable p1 = global::Java.Lang.Object.GetObject<Android.Graphics.Drawables.Drawable> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.DrawShadow (p0, p1, p2);
		}

		/// <summary>
		/// Method ID cache for drawShadow.
		/// </summary>
		IntPtr id_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I;
		/// <summary>
		/// The descriptor is Canvas, Drawable and int, returning void. The JValue order below
		/// follows it.
		/// </summary>
		public void DrawShadow (Android.Graphics.Canvas p0, Android.Graphics.Drawables.Drawable p1, int p2)
		{
			if (id_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I == IntPtr.Zero)
				id_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I = JNIEnv.GetMethodID (class_ref, "drawShadow", "(Landroid/graphics/Canvas;Landroid/graphics/drawable/Drawable;I)V");
			JNIEnv.CallVoidMethod (Handle, id_drawShadow_Landroid_graphics_Canvas_Landroid_graphics_drawable_Drawable_I, new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Delegate cache for getAbsLeftBound.
		/// </summary>
		static Delegate cb_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// A Func is used here instead of an Action because the Java method returns int; its last
		/// type argument is that return type.
		/// </summary>
		static Delegate GetGetAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler ()
		{
			if (cb_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == null)
				cb_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, int>) n_GetAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_);
			return cb_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		}

		/// <summary>
		/// The int from the managed GetAbsLeftBound is handed back to the Java caller as the native
		/// return value.
		/// </summary>
		static int n_GetAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.CustomViewBehind p0 = global::Java.Lang.Object.GetObject<SlideMenu.Lib.CustomViewBehind> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p1 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p1, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.GetAbsLeftBound (p0, p1);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for getAbsLeftBound.
		/// </summary>
		IntPtr id_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// The descriptor ends in I, so the call goes through CallIntMethod and the Java int result
		/// is returned as-is.
		/// </summary>
		public int GetAbsLeftBound (global::SlideMenu.Lib.CustomViewBehind p0, Android.Views.View p1)
		{
			if (id_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == IntPtr.Zero)
				id_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "getAbsLeftBound", "(Lcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)I");
			int __ret = JNIEnv.CallIntMethod (Handle, id_getAbsLeftBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_, new JValue (p0), new JValue (p1));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for getAbsRightBound, built the same way as the left-bound one.
		/// </summary>
		static Delegate cb_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// Same Func shape as getAbsLeftBound: two object pointers in, int out.
		/// </summary>
		static Delegate GetGetAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler ()
		{
			if (cb_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == null)
				cb_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, int>) n_GetAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_);
			return cb_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		}

		/// <summary>
		/// Resolves the CustomViewBehind and View peers, then returns the int computed by the
		/// managed implementation.
		/// </summary>
		static int n_GetAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.CustomViewBehind p0 = global::Java.Lang.Object.GetObject<SlideMenu.Lib.CustomViewBehind> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p1 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p1, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.GetAbsRightBound (p0, p1);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for getAbsRightBound.
		/// </summary>
		IntPtr id_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// Looked up by its own name with the same descriptor as getAbsLeftBound. Only the method
		/// name tells the two lookups apart.
		/// </summary>
		public int GetAbsRightBound (global::SlideMenu.Lib.CustomViewBehind p0, Android.Views.View p1)
		{
			if (id_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == IntPtr.Zero)
				id_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "getAbsRightBound", "(Lcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)I");
			int __ret = JNIEnv.CallIntMethod (Handle, id_getAbsRightBound_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_, new JValue (p0), new JValue (p1));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for getMenuLeft.
		/// </summary>
		static Delegate cb_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		static Delegate GetGetMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_Handler ()
		{
			if (cb_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == null)
				cb_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, int>) n_GetMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_);
			return cb_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		}

		/// <summary>
		/// The managed GetMenuLeft result flows straight back to Java as the native return value.
		/// </summary>
		static int n_GetMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.CustomViewBehind p0 = global::Java.Lang.Object.GetObject<SlideMenu.Lib.CustomViewBehind> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p1 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p1, JniHandleOwnership.DoNotTransfer);
			int __ret = __this.GetMenuLeft (p0, p1);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for getMenuLeft.
		/// </summary>
		IntPtr id_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_;
		/// <summary>
		/// CallIntMethod is used because the descriptor ends in I.
		/// </summary>
		public int GetMenuLeft (global::SlideMenu.Lib.CustomViewBehind p0, Android.Views.View p1)
		{
			if (id_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ == IntPtr.Zero)
				id_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "getMenuLeft", "(Lcom/slidingmenu/lib/CustomViewBehind;Landroid/view/View;)I");
			int __ret = JNIEnv.CallIntMethod (Handle, id_getMenuLeft_Lcom_slidingmenu_lib_CustomViewBehind_Landroid_view_View_, new JValue (p0), new JValue (p1));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for marginTouchAllowed.
		/// </summary>
		static Delegate cb_marginTouchAllowed_Landroid_view_View_II;
		/// <summary>
		/// The Func ends in bool to match the Java boolean (Z) return. The two ints correspond to
		/// the II in the descriptor.
		/// </summary>
		static Delegate GetMarginTouchAllowed_Landroid_view_View_IIHandler ()
		{
			if (cb_marginTouchAllowed_Landroid_view_View_II == null)
				cb_marginTouchAllowed_Landroid_view_View_II = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, int, bool>) n_MarginTouchAllowed_Landroid_view_View_II);
			return cb_marginTouchAllowed_Landroid_view_View_II;
		}

		/// <summary>
		/// Only the View needs converting. Both ints are passed through, and the managed bool is
		/// returned to Java.
		/// </summary>
		static bool n_MarginTouchAllowed_Landroid_view_View_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.MarginTouchAllowed (p0, p1, p2);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for marginTouchAllowed.
		/// </summary>
		IntPtr id_marginTouchAllowed_Landroid_view_View_II;
		/// <summary>
		/// The descriptor (View, int, int) returns Z, so CallBooleanMethod turns the Java boolean
		/// into a managed bool.
		/// </summary>
		public bool MarginTouchAllowed (Android.Views.View p0, int p1, int p2)
		{
			if (id_marginTouchAllowed_Landroid_view_View_II == IntPtr.Zero)
				id_marginTouchAllowed_Landroid_view_View_II = JNIEnv.GetMethodID (class_ref, "marginTouchAllowed", "(Landroid/view/View;II)Z");
			bool __ret = JNIEnv.CallBooleanMethod (Handle, id_marginTouchAllowed_Landroid_view_View_II, new JValue (p0), new JValue (p1), new JValue (p2));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for menuClosedSlideAllowed.
		/// </summary>
		static Delegate cb_menuClosedSlideAllowed_I;
		/// <summary>
		/// With a single int parameter, the Func is just the environment pointer, the receiver, the
		/// int, and the bool result.
		/// </summary>
		static Delegate GetMenuClosedSlideAllowed_IHandler ()
		{
			if (cb_menuClosedSlideAllowed_I == null)
				cb_menuClosedSlideAllowed_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, bool>) n_MenuClosedSlideAllowed_I);
			return cb_menuClosedSlideAllowed_I;
		}

		/// <summary>
		/// No object arguments here, so the receiver is the only pointer that needs resolving.
		/// </summary>
		static bool n_MenuClosedSlideAllowed_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.MenuClosedSlideAllowed (p0);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for menuClosedSlideAllowed.
		/// </summary>
		IntPtr id_menuClosedSlideAllowed_I;
		/// <summary>
		/// Calls the Java method with descriptor (I)Z: one int in, one boolean out.
		/// </summary>
		public bool MenuClosedSlideAllowed (int p0)
		{
			if (id_menuClosedSlideAllowed_I == IntPtr.Zero)
				id_menuClosedSlideAllowed_I = JNIEnv.GetMethodID (class_ref, "menuClosedSlideAllowed", "(I)Z");
			bool __ret = JNIEnv.CallBooleanMethod (Handle, id_menuClosedSlideAllowed_I, new JValue (p0));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for menuOpenSlideAllowed.
		/// </summary>
		static Delegate cb_menuOpenSlideAllowed_I;
		/// <summary>
		/// Same shape as the closed-slide handler: an int argument and a bool result.
		/// </summary>
		static Delegate GetMenuOpenSlideAllowed_IHandler ()
		{
			if (cb_menuOpenSlideAllowed_I == null)
				cb_menuOpenSlideAllowed_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, bool>) n_MenuOpenSlideAllowed_I);
			return cb_menuOpenSlideAllowed_I;
		}

		/// <summary>
		/// Resolves only the receiver and forwards the int to the managed MenuOpenSlideAllowed.
		/// </summary>
		static bool n_MenuOpenSlideAllowed_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.MenuOpenSlideAllowed (p0);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for menuOpenSlideAllowed.
		/// </summary>
		IntPtr id_menuOpenSlideAllowed_I;
		/// <summary>
		/// Same (I)Z descriptor as menuClosedSlideAllowed, and the lookup is told apart by name
		/// only.
		/// </summary>
		public bool MenuOpenSlideAllowed (int p0)
		{
			if (id_menuOpenSlideAllowed_I == IntPtr.Zero)
				id_menuOpenSlideAllowed_I = JNIEnv.GetMethodID (class_ref, "menuOpenSlideAllowed", "(I)Z");
			bool __ret = JNIEnv.CallBooleanMethod (Handle, id_menuOpenSlideAllowed_I, new JValue (p0));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for menuOpenTouchAllowed.
		/// </summary>
		static Delegate cb_menuOpenTouchAllowed_Landroid_view_View_II;
		/// <summary>
		/// Matches the (View, int, int) boolean signature, like marginTouchAllowed.
		/// </summary>
		static Delegate GetMenuOpenTouchAllowed_Landroid_view_View_IIHandler ()
		{
			if (cb_menuOpenTouchAllowed_Landroid_view_View_II == null)
				cb_menuOpenTouchAllowed_Landroid_view_View_II = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, int, bool>) n_MenuOpenTouchAllowed_Landroid_view_View_II);
			return cb_menuOpenTouchAllowed_Landroid_view_View_II;
		}

		/// <summary>
		/// Converts the View pointer without taking ownership, passes both ints unchanged, and
		/// returns the managed decision to Java.
		/// </summary>
		static bool n_MenuOpenTouchAllowed_Landroid_view_View_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.MenuOpenTouchAllowed (p0, p1, p2);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for menuOpenTouchAllowed.
		/// </summary>
		IntPtr id_menuOpenTouchAllowed_Landroid_view_View_II;
		/// <summary>
		/// The descriptor is View, int, int returning Z, so CallBooleanMethod is used.
		/// </summary>
		public bool MenuOpenTouchAllowed (Android.Views.View p0, int p1, int p2)
		{
			if (id_menuOpenTouchAllowed_Landroid_view_View_II == IntPtr.Zero)
				id_menuOpenTouchAllowed_Landroid_view_View_II = JNIEnv.GetMethodID (class_ref, "menuOpenTouchAllowed", "(Landroid/view/View;II)Z");
			bool __ret = JNIEnv.CallBooleanMethod (Handle, id_menuOpenTouchAllowed_Landroid_view_View_II, new JValue (p0), new JValue (p1), new JValue (p2));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for menuTouchInQuickReturn.
		/// </summary>
		static Delegate cb_menuTouchInQuickReturn_Landroid_view_View_II;
		/// <summary>
		/// Same Func shape as the other touch checks: a View pointer, two ints, and a bool result.
		/// </summary>
		static Delegate GetMenuTouchInQuickReturn_Landroid_view_View_IIHandler ()
		{
			if (cb_menuTouchInQuickReturn_Landroid_view_View_II == null)
				cb_menuTouchInQuickReturn_Landroid_view_View_II = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, int, bool>) n_MenuTouchInQuickReturn_Landroid_view_View_II);
			return cb_menuTouchInQuickReturn_Landroid_view_View_II;
		}

		/// <summary>
		/// Resolves the receiver and the View, then returns the managed MenuTouchInQuickReturn
		/// result.
		/// </summary>
		static bool n_MenuTouchInQuickReturn_Landroid_view_View_II (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, int p2)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.MenuTouchInQuickReturn (p0, p1, p2);
			return __ret;
		}

		/// <summary>
		/// Method ID cache for menuTouchInQuickReturn.
		/// </summary>
		IntPtr id_menuTouchInQuickReturn_Landroid_view_View_II;
		/// <summary>
		/// Looked up with descriptor (View, int, int)Z against the cached runtime class.
		/// </summary>
		public bool MenuTouchInQuickReturn (Android.Views.View p0, int p1, int p2)
		{
			if (id_menuTouchInQuickReturn_Landroid_view_View_II == IntPtr.Zero)
				id_menuTouchInQuickReturn_Landroid_view_View_II = JNIEnv.GetMethodID (class_ref, "menuTouchInQuickReturn", "(Landroid/view/View;II)Z");
			bool __ret = JNIEnv.CallBooleanMethod (Handle, id_menuTouchInQuickReturn_Landroid_view_View_II, new JValue (p0), new JValue (p1), new JValue (p2));
			return __ret;
		}

		/// <summary>
		/// Delegate cache for scrollBehindTo.
		/// </summary>
		static Delegate cb_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F;
		/// <summary>
		/// The Action parameters follow the descriptor order: two ints, a CustomViewBehind pointer,
		/// then a float, with no return value.
		/// </summary>
		static Delegate GetScrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_FHandler ()
		{
			if (cb_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F == null)
				cb_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int, int, IntPtr, float>) n_ScrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F);
			return cb_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F;
		}

		/// <summary>
		/// Both ints and the float arrive as plain values, so only the CustomViewBehind pointer is
		/// converted before dispatch.
		/// </summary>
		static void n_ScrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F (IntPtr jnienv, IntPtr native__this, int p0, int p1, IntPtr native_p2, float p3)
		{
			IMenuInterface __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.IMenuInterface> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.CustomViewBehind p2 = global::Java.Lang.Object.GetObject<SlideMenu.Lib.CustomViewBehind> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.ScrollBehindTo (p0, p1, p2, p3);
		}

		/// <summary>
		/// Method ID cache for scrollBehindTo.
		/// </summary>
		IntPtr id_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F;
		/// <summary>
		/// The descriptor reads int, int, CustomViewBehind and float, returning void. The JValue
		/// list below keeps that order.
		/// </summary>
		public void ScrollBehindTo (int p0, int p1, global::SlideMenu.Lib.CustomViewBehind p2, float p3)
		{
			if (id_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F == IntPtr.Zero)
				id_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F = JNIEnv.GetMethodID (class_ref, "scrollBehindTo", "(IILcom/slidingmenu/lib/CustomViewBehind;F)V");
			JNIEnv.CallVoidMethod (Handle, id_scrollBehindTo_IILcom_slidingmenu_lib_CustomViewBehind_F, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3));
		}

	}
}
