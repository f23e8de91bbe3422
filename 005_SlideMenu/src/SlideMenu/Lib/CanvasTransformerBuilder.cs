/*
 * Lets C# code create the Java class com/slidingmenu/lib/CanvasTransformerBuilder and call its
 * concatTransformer, rotate, translate and zoom methods, each of which returns a
 * SlidingMenu.ICanvasTransformer. Each public method looks up its JNI method ID on first use and
 * caches it in a static field. It then calls the Java method either virtually or, for a C#
 * subclass, non-virtually on the bound Java class. Java can also call back into C#: the third
 * argument of each Register attribute names a Get...Handler method, which builds and caches a
 * delegate over a static n_ callback, and that callback invokes the C# virtual method. All method
 * lookups resolve against the class reference cached in java_class_handle through class_ref.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.Lang;

namespace SlideMenu.Lib {

	/// <summary>
	/// DoNotGenerateAcw=true tells the Android runtime not to produce a Java callable wrapper for
	/// this type, because the Java class named here already exists; the name must match the
	/// slash-separated class path used in class_ref.
	/// </summary>
	[global::Android.Runtime.Register ("com/slidingmenu/lib/CanvasTransformerBuilder", DoNotGenerateAcw=true)]
	public class CanvasTransformerBuilder : global::Java.Lang.Object {
		/// <summary>
		/// Holds the Java class reference that JNIEnv.FindClass fills through its ref argument; it
		/// stays zero until class_ref is first read, and later reads reuse it.
		/// </summary>
		internal static System.IntPtr java_class_handle;

		/// <summary>
		/// The runtime uses this constructor to wrap a Java object that already exists; transfer
		/// says whether the wrapper takes ownership of javaReference or leaves it with the caller.
		/// </summary>
		protected CanvasTransformerBuilder (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Caches the method ID of the Java no-argument constructor "&lt;init&gt;" "()V"; only the
		/// exact-type branch of the public constructor fills it and reads it.
		/// </summary>
		static IntPtr id_ctor;
		[Android.Runtime.Register (".ctor", "()V", "")]
		public CanvasTransformerBuilder ()
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base call passes IntPtr.Zero, so Handle is normally still zero here; a non-zero
			// handle means a Java instance is already bound, and creating a second one would
			// orphan it.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// A C# subclass must be instantiated through the Java type registered for that
				// subclass, found from its runtime type, so that Java calls reach the subclass's
				// overrides; the base Java class would not know about them.
				if (GetType () != typeof (CanvasTransformerBuilder)) {
					// StartCreateInstance allocates the Java object and returns a local reference,
					// and TransferLocalRef hands that reference to this wrapper, so Handle is set
					// before the Java constructor runs.
					SetHandle (
							global::Android.Runtime.JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// FinishCreateInstance runs the "()V" constructor on the object that is
					// already bound, so any callback the constructor makes into C# finds this
					// wrapper through Handle.
					global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The exact-type path creates a plain
				// com/slidingmenu/lib/CanvasTransformerBuilder, resolving the constructor ID only
				// on the first construction.
				if (id_ctor == IntPtr.Zero)
					id_ctor = global::Android.Runtime.JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				// Same two-step order as the subclass path: bind the handle first, then run the
				// constructor identified by id_ctor on class_ref.
				global::Android.Runtime.JNIEnv.FinishCreateInstance (Handle,
						class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Every GetMethodID call and every non-virtual call in this class goes through this
		/// property, so the class lookup happens once and is then served from java_class_handle.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/slidingmenu/lib/CanvasTransformerBuilder", ref java_class_handle);
			}
		}

		/// <summary>
		/// The methods below compare the runtime type with ThresholdType to decide whether to call
		/// the Java method virtually; for a subclass, ThresholdClass is the Java class whose
		/// implementation receives the non-virtual call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CanvasTransformerBuilder); }
		}

		/// <summary>
		/// Caches the delegate that Java invokes for concatTransformer; the getter below creates it
		/// on first request only.
		/// </summary>
		static Delegate cb_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_;
#pragma warning disable 0169
		/// <summary>
		/// Found by name from the Register attribute on ConcatTransformer when a C# subclass
		/// overrides it; JNINativeWrapper.CreateDelegate wraps the n_ method so it can be
		/// registered with Java, and the Func shape matches (env, this, argument) returning a
		/// reference.
		/// </summary>
		private static Delegate GetConcatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_Handler ()
		{
			if (cb_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_ == null)
				cb_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_ConcatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_);
			return cb_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_;
		}

		/// <summary>
		/// Runs when Java calls concatTransformer on an object backed by C#; it wraps the receiver
		/// and the argument without taking ownership of either reference, since Java owns them.
		/// Calling the virtual C# method lets a subclass override decide the result.
		/// </summary>
		static IntPtr n_ConcatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer p0 = global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.ConcatTransformer (p0);
			// The result goes back to Java as a new local reference; the C# wrapper keeps its own.
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Caches the method ID for concatTransformer with its exact signature; the ID is used only
		/// on the virtual-call branch.
		/// </summary>
		static IntPtr id_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_;
		[Register ("concatTransformer", "(Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetConcatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_Handler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer ConcatTransformer (global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer p0)
		{
			if (id_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_ == IntPtr.Zero)
				id_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_ = JNIEnv.GetMethodID (class_ref, "concatTransformer", "(Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			// When the object is exactly CanvasTransformerBuilder, a normal virtual Java call is
			// correct. For a subclass, the Java object's override would route back through the n_
			// callback into C#. The non-virtual call on ThresholdClass therefore runs the Java
			// base implementation, so a subclass calling base.ConcatTransformer does not recurse.
			// That branch looks up the method ID on every call instead of using the cached field.
			// TransferLocalRef lets the returned wrapper take over the local reference that Java
			// returned.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_concatTransformer_Lcom_slidingmenu_lib_SlidingMenu_CanvasTransformer_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "concatTransformer", "(Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0)), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the four-int rotate overload; the field and method names carry the
		/// JNI parameter codes, IIII, so this overload stays distinct from the one with the
		/// Interpolator.
		/// </summary>
		static Delegate cb_rotate_IIII;
#pragma warning disable 0169
		/// <summary>
		/// Referenced by name from the Register attribute on Rotate(int, int, int, int) and built
		/// once, as in the concatTransformer handler.
		/// </summary>
		private static Delegate GetRotate_IIIIHandler ()
		{
			if (cb_rotate_IIII == null)
				cb_rotate_IIII = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, IntPtr>) n_Rotate_IIII);
			return cb_rotate_IIII;
		}

		/// <summary>
		/// The ints arrive as plain values and pass straight to Rotate in the same order; only the
		/// receiver needs wrapping, and the result leaves as a new local reference.
		/// </summary>
		static IntPtr n_Rotate_IIII (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.Rotate (p0, p1, p2, p3);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		static IntPtr id_rotate_IIII;
		/// <summary>
		/// Arguments become JValue entries in the order p0 to p3, and the Java method receives them
		/// positionally; what each one means is defined by the Java class.
		/// </summary>
		[Register ("rotate", "(IIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetRotate_IIIIHandler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer Rotate (int p0, int p1, int p2, int p3)
		{
			if (id_rotate_IIII == IntPtr.Zero)
				id_rotate_IIII = JNIEnv.GetMethodID (class_ref, "rotate", "(IIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			// Same dispatch rule as ConcatTransformer: virtual for the exact type, non-virtual on
			// ThresholdClass for subclasses.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_rotate_IIII, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "rotate", "(IIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the rotate overload that adds an Interpolator; its suffix matches the
		/// extra Landroid/view/animation/Interpolator; parameter code.
		/// </summary>
		static Delegate cb_rotate_IIIILandroid_view_animation_Interpolator_;
#pragma warning disable 0169
		private static Delegate GetRotate_IIIILandroid_view_animation_Interpolator_Handler ()
		{
			if (cb_rotate_IIIILandroid_view_animation_Interpolator_ == null)
				cb_rotate_IIIILandroid_view_animation_Interpolator_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, IntPtr, IntPtr>) n_Rotate_IIIILandroid_view_animation_Interpolator_);
			return cb_rotate_IIIILandroid_view_animation_Interpolator_;
		}

		/// <summary>
		/// Like n_Rotate_IIII, but the fifth argument is an object reference and must first be
		/// wrapped as an IInterpolator, without taking ownership, before the five-argument Rotate
		/// is called.
		/// </summary>
		static IntPtr n_Rotate_IIIILandroid_view_animation_Interpolator_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3, IntPtr native_p4)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.Animations.IInterpolator p4 = global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator> (native_p4, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.Rotate (p0, p1, p2, p3, p4);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Separate cache from id_rotate_IIII because the two overloads have different signatures
		/// and therefore different method IDs.
		/// </summary>
		static IntPtr id_rotate_IIIILandroid_view_animation_Interpolator_;
		/// <summary>
		/// The Interpolator wrapper is passed as a JValue, which carries its Java handle, in fifth
		/// position after the four ints.
		/// </summary>
		[Register ("rotate", "(IIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetRotate_IIIILandroid_view_animation_Interpolator_Handler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer Rotate (int p0, int p1, int p2, int p3, global::Android.Views.Animations.IInterpolator p4)
		{
			if (id_rotate_IIIILandroid_view_animation_Interpolator_ == IntPtr.Zero)
				id_rotate_IIIILandroid_view_animation_Interpolator_ = JNIEnv.GetMethodID (class_ref, "rotate", "(IIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_rotate_IIIILandroid_view_animation_Interpolator_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "rotate", "(IIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4)), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for translate with four ints, kept apart from the Interpolator overload
		/// below.
		/// </summary>
		static Delegate cb_translate_IIII;
#pragma warning disable 0169
		private static Delegate GetTranslate_IIIIHandler ()
		{
			if (cb_translate_IIII == null)
				cb_translate_IIII = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, IntPtr>) n_Translate_IIII);
			return cb_translate_IIII;
		}

		/// <summary>
		/// Callback from Java for translate(int, int, int, int): it wraps the receiver, forwards
		/// the ints unchanged to the virtual Translate and returns a local reference to the result.
		/// </summary>
		static IntPtr n_Translate_IIII (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.Translate (p0, p1, p2, p3);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for translate "(IIII)L...;", filled on the first call to the four-int
		/// Translate.
		/// </summary>
		static IntPtr id_translate_IIII;
		[Register ("translate", "(IIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetTranslate_IIIIHandler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer Translate (int p0, int p1, int p2, int p3)
		{
			if (id_translate_IIII == IntPtr.Zero)
				id_translate_IIII = JNIEnv.GetMethodID (class_ref, "translate", "(IIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			// Virtual call for the exact type; for subclasses, a non-virtual call to the Java base
			// implementation, so an override that calls base does not loop back through
			// n_Translate_IIII.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_translate_IIII, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "translate", "(IIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the translate overload with a trailing Interpolator.
		/// </summary>
		static Delegate cb_translate_IIIILandroid_view_animation_Interpolator_;
#pragma warning disable 0169
		private static Delegate GetTranslate_IIIILandroid_view_animation_Interpolator_Handler ()
		{
			if (cb_translate_IIIILandroid_view_animation_Interpolator_ == null)
				cb_translate_IIIILandroid_view_animation_Interpolator_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, IntPtr, IntPtr>) n_Translate_IIIILandroid_view_animation_Interpolator_);
			return cb_translate_IIIILandroid_view_animation_Interpolator_;
		}

		/// <summary>
		/// Wraps the receiver and the Interpolator argument without taking ownership, then forwards
		/// all five values to the five-argument Translate.
		/// </summary>
		static IntPtr n_Translate_IIIILandroid_view_animation_Interpolator_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3, IntPtr native_p4)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.Animations.IInterpolator p4 = global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator> (native_p4, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.Translate (p0, p1, p2, p3, p4);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Method ID for translate "(IIIILandroid/view/animation/Interpolator;)L...;", cached
		/// separately from the four-int overload.
		/// </summary>
		static IntPtr id_translate_IIIILandroid_view_animation_Interpolator_;
		[Register ("translate", "(IIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetTranslate_IIIILandroid_view_animation_Interpolator_Handler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer Translate (int p0, int p1, int p2, int p3, global::Android.Views.Animations.IInterpolator p4)
		{
			if (id_translate_IIIILandroid_view_animation_Interpolator_ == IntPtr.Zero)
				id_translate_IIIILandroid_view_animation_Interpolator_ = JNIEnv.GetMethodID (class_ref, "translate", "(IIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			// The five JValues are passed in declared order; the result reference is handed to the
			// returned wrapper through TransferLocalRef.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_translate_IIIILandroid_view_animation_Interpolator_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "translate", "(IIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4)), JniHandleOwnership.TransferLocalRef);
		}

		static Delegate cb_zoom_IIIIII;
#pragma warning disable 0169
		private static Delegate GetZoom_IIIIIIHandler ()
		{
			if (cb_zoom_IIIIII == null)
				cb_zoom_IIIIII = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, int, int, IntPtr>) n_Zoom_IIIIII);
			return cb_zoom_IIIIII;
		}

		/// <summary>
		/// Forwards the six ints unchanged to the virtual Zoom, so a C# override receives exactly
		/// what Java passed.
		/// </summary>
		static IntPtr n_Zoom_IIIIII (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3, int p4, int p5)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.Zoom (p0, p1, p2, p3, p4, p5);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for zoom "(IIIIII)L...;", resolved against class_ref on first use.
		/// </summary>
		static IntPtr id_zoom_IIIIII;
		[Register ("zoom", "(IIIIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetZoom_IIIIIIHandler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer Zoom (int p0, int p1, int p2, int p3, int p4, int p5)
		{
			if (id_zoom_IIIIII == IntPtr.Zero)
				id_zoom_IIIIII = JNIEnv.GetMethodID (class_ref, "zoom", "(IIIIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			// The six JValues must stay in the order p0 to p5, since JNI matches arguments by
			// position against the signature.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_zoom_IIIIII, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4), new JValue (p5)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "zoom", "(IIIIII)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4), new JValue (p5)), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for the seven-parameter zoom overload that ends with an Interpolator.
		/// </summary>
		static Delegate cb_zoom_IIIIIILandroid_view_animation_Interpolator_;
#pragma warning disable 0169
		private static Delegate GetZoom_IIIIIILandroid_view_animation_Interpolator_Handler ()
		{
			if (cb_zoom_IIIIIILandroid_view_animation_Interpolator_ == null)
				cb_zoom_IIIIIILandroid_view_animation_Interpolator_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, int, int, int, int, int, IntPtr, IntPtr>) n_Zoom_IIIIIILandroid_view_animation_Interpolator_);
			return cb_zoom_IIIIIILandroid_view_animation_Interpolator_;
		}

		/// <summary>
		/// The seventh argument is the only reference parameter apart from the receiver, so it
		/// alone is wrapped as an IInterpolator before the call to Zoom.
		/// </summary>
		static IntPtr n_Zoom_IIIIIILandroid_view_animation_Interpolator_ (IntPtr jnienv, IntPtr native__this, int p0, int p1, int p2, int p3, int p4, int p5, IntPtr native_p6)
		{
			CanvasTransformerBuilder __this = global::Java.Lang.Object.GetObject<CanvasTransformerBuilder> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.Animations.IInterpolator p6 = global::Java.Lang.Object.GetObject<global::Android.Views.Animations.IInterpolator> (native_p6, JniHandleOwnership.DoNotTransfer);
			global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer __ret = __this.Zoom (p0, p1, p2, p3, p4, p5, p6);
			return JNIEnv.ToLocalJniHandle (__ret);
		}
#pragma warning restore 0169

		/// <summary>
		/// Separate cache for the zoom signature that ends in
		/// Landroid/view/animation/Interpolator;, so it does not collide with id_zoom_IIIIII.
		/// </summary>
		static IntPtr id_zoom_IIIIIILandroid_view_animation_Interpolator_;
		[Register ("zoom", "(IIIIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;", "GetZoom_IIIIIILandroid_view_animation_Interpolator_Handler")]
		public virtual unsafe global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer Zoom (int p0, int p1, int p2, int p3, int p4, int p5, global::Android.Views.Animations.IInterpolator p6)
		{
			if (id_zoom_IIIIIILandroid_view_animation_Interpolator_ == IntPtr.Zero)
				id_zoom_IIIIIILandroid_view_animation_Interpolator_ = JNIEnv.GetMethodID (class_ref, "zoom", "(IIIIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;");
			// Same dispatch as every other method here: a cached ID and a virtual call for the
			// exact type, or a fresh lookup and a non-virtual call on ThresholdClass for
			// subclasses.
			if (GetType () == ThresholdType)
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallObjectMethod  (Handle, id_zoom_IIIIIILandroid_view_animation_Interpolator_, new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4), new JValue (p5), new JValue (p6)), JniHandleOwnership.TransferLocalRef);
			else
				return global::Java.Lang.Object.GetObject<global::SlideMenu.Lib.SlidingMenu.ICanvasTransformer> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "zoom", "(IIIIIILandroid/view/animation/Interpolator;)Lcom/slidingmenu/lib/SlidingMenu$CanvasTransformer;"), new JValue (p0), new JValue (p1), new JValue (p2), new JValue (p3), new JValue (p4), new JValue (p5), new JValue (p6)), JniHandleOwnership.TransferLocalRef);
		}

	}
}
