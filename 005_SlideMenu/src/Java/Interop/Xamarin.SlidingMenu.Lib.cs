/*
 * Resolves Java class names from two sliding-menu packages to .NET types, and wraps a Java object
 * that implements the SlidingActivityBase interface so managed code can call it through JNI.
 * RegisterPackages gives TypeManager each package prefix together with a lookup delegate. Each
 * delegate builds its name table on first use and resolves names through Lookup. The invoker
 * checks the handle before the base constructor runs, keeps a global reference to the object's
 * class, and looks up each Java method ID the first time that member is called. The static cb_
 * delegates and n_ methods handle the other direction: a call arriving from Java is routed to a
 * managed ISlidingActivityBase implementation.
 */
using System;
using System.Linq;
using Android.Runtime;
using Java.Interop;
namespace Java.Interop
{
	// This type was not imported from Java.
	internal class __TypeRegistrations {

		/// <summary>
		/// Both tables stay null until their first lookup. Each entry is "javaName:ClrName"; a
		/// nested Java class written with '$' maps to a nested .NET type written with '/'.
		/// </summary>
		static string[] package_com_slidingmenu_lib_mappings;
		static string[] package_com_slidingmenu_lib_app_mappings;

		/// <summary>
		/// The two arrays are parallel, so the converter at index i resolves names under the
		/// package at index i. Reordering one array without the other would send lookups to the
		/// wrong table.
		/// </summary>
		public static void RegisterPackages ()
		{

			TypeManager.RegisterPackages (new string [] {
				"com/slidingmenu/lib",
				"com/slidingmenu/lib/app"
			}, new Converter<string,Type> [] {
				lookup_com_slidingmenu_lib_package,
				lookup_com_slidingmenu_lib_app_package
			});
		}

		/// <summary>
		/// Returns null if the table has no entry for javaType, or if Type.GetType cannot find the
		/// mapped name. For example, "com/slidingmenu/lib/SlidingMenu" maps to
		/// "SlideMenu.Lib.SlidingMenu", which is then loaded by name.
		/// </summary>
		static Type Lookup (string [] mappings, string javaType)
		{
			string t = TypeManager.LookupTypeMapping (mappings, javaType);
			// The mapped names carry no assembly, so Type.GetType searches only the calling
			// assembly and the core library.
			return t == null ? null : Type.GetType (t);
		}

		static Type lookup_com_slidingmenu_lib_package (string klass)
		{
			// The table is built on the first call and reused on later calls; there is no locking.
			if (package_com_slidingmenu_lib_mappings == null) {
				package_com_slidingmenu_lib_mappings = new string[] {
				"com/slidingmenu/lib/CanvasTransformerBuilder:SlideMenu.Lib.CanvasTransformerBuilder",
				"com/slidingmenu/lib/CustomViewAbove:SlideMenu.Lib.CustomViewAbove",
				"com/slidingmenu/lib/CustomViewAbove$SimpleOnPageChangeListener:SlideMenu.Lib.CustomViewAbove/SimpleOnPageChangeListener",
				"com/slidingmenu/lib/CustomViewBehind:SlideMenu.Lib.CustomViewBehind",
				"com/slidingmenu/lib/SlidingMenu:SlideMenu.Lib.SlidingMenu",
				"com/slidingmenu/lib/SlidingMenu$SavedState:SlideMenu.Lib.SlidingMenu/SavedState",
			};
			}
			return Lookup (package_com_slidingmenu_lib_mappings, klass);
		}

		/// <summary>
		/// Same pattern as the base package, but for names under the app subpackage.
		/// </summary>
		static Type lookup_com_slidingmenu_lib_app_package (string klass)
		{
			if (package_com_slidingmenu_lib_app_mappings == null) {
				package_com_slidingmenu_lib_app_mappings = new string[] {
				"com/slidingmenu/lib/app/SlidingActivity:SlideMenu.Lib.App.SlidingActivity",
				"com/slidingmenu/lib/app/SlidingActivityHelper:SlideMenu.Lib.App.SlidingActivityHelper",
				"com/slidingmenu/lib/app/SlidingFragmentActivity:SlideMenu.Lib.App.SlidingFragmentActivity",
				"com/slidingmenu/lib/app/SlidingListActivity:SlideMenu.Lib.App.SlidingListActivity",
				"com/slidingmenu/lib/app/SlidingPreferenceActivity:SlideMenu.Lib.App.SlidingPreferenceActivity",
			};
			}
			return Lookup (package_com_slidingmenu_lib_app_mappings, klass);
		}
	}
}

namespace SlideMenu.Lib.App {
	// Metadata.xml XPath method reference: path="/api/package[@name='com.slidingmenu.lib.app']/interface[@name='SlidingActivityBase']"
	[global::Android.Runtime.RegisterAttribute ("com/slidingmenu/lib/app/SlidingActivityBase", DoNotGenerateAcw=true)]
	internal class ISlidingActivityBaseInvoker : Java.Lang.Object, SlideMenu.Lib.App.ISlidingActivityBase {

		/// <summary>
		/// Looked up once, when the type initializes; Validate checks every incoming handle against
		/// this interface class.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/slidingmenu/lib/app/SlidingActivityBase");
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed wrapper for the handle; transfer decides whether the wrapper takes
		/// ownership of the JNI reference.
		/// </summary>
		public static SlideMenu.Lib.App.ISlidingActivityBase GetObject (IntPtr handle, Android.Runtime.JniHandleOwnership transfer)
		{
			return Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (handle, transfer);
		}

		/// <summary>
		/// Runs as the argument to the base constructor, so a handle whose object does not
		/// implement the interface throws InvalidCastException before any wrapper state exists.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!Android.Runtime.JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
						Android.Runtime.JNIEnv.GetClassNameFromInstance (handle), "com.slidingmenu.lib.app.SlidingActivityBase"));
			return handle;
		}

		/// <summary>
		/// Deletes the per-instance class reference and zeroes it, so a second Dispose does not
		/// delete it again. The base object is disposed afterwards.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (this.class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (this.class_ref);
			this.class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		/// <summary>
		/// Captures the runtime class of the actual object, which may be a concrete class rather
		/// than the interface. All method IDs below are resolved against that class.
		/// </summary>
		public ISlidingActivityBaseInvoker (IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			IntPtr local_ref = JNIEnv.GetObjectClass (((global::Java.Lang.Object) this).Handle);
			// The local reference is valid only in the current JNI frame, so it is promoted to a
			// global reference that lives until Dispose. The local reference is then deleted so it
			// does not fill the local reference table.
			this.class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// Reports the class reference captured in the constructor, not the static interface class.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ISlidingActivityBaseInvoker); }
		}

		/// <summary>
		/// Created on first request and kept for the life of the process, so every request returns
		/// the same delegate instance.
		/// </summary>
		static Delegate cb_getSlidingMenu;
		static Delegate GetGetSlidingMenuHandler ()
		{
			if (cb_getSlidingMenu == null)
				cb_getSlidingMenu = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSlidingMenu);
			return cb_getSlidingMenu;
		}

		/// <summary>
		/// Entry point for a call from Java. The receiver is wrapped with DoNotTransfer because
		/// Java still owns native__this, and the result goes back as a new local reference for the
		/// Java caller.
		/// </summary>
		static IntPtr n_GetSlidingMenu (IntPtr jnienv, IntPtr native__this)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.SlidingMenu);
		}
		/// <summary>
		/// Zero means the ID has not been looked up yet. The lookup needs class_ref, which the
		/// constructor sets.
		/// </summary>
		IntPtr id_getSlidingMenu;
		public SlideMenu.Lib.SlidingMenu SlidingMenu {
			get {
				if (id_getSlidingMenu == IntPtr.Zero)
					id_getSlidingMenu = JNIEnv.GetMethodID (class_ref, "getSlidingMenu", "()Lcom/slidingmenu/lib/SlidingMenu;");
				// TransferLocalRef hands the local reference returned by CallObjectMethod to the
				// returned wrapper, which then owns it.
				return global::Java.Lang.Object.GetObject<SlideMenu.Lib.SlidingMenu> (JNIEnv.CallObjectMethod (((global::Java.Lang.Object) this).Handle, id_getSlidingMenu), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_setBehindContentView_Landroid_view_View_;
		static Delegate GetSetBehindContentView_Landroid_view_View_Handler ()
		{
			if (cb_setBehindContentView_Landroid_view_View_ == null)
				cb_setBehindContentView_Landroid_view_View_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBehindContentView_Landroid_view_View_);
			return cb_setBehindContentView_Landroid_view_View_;
		}

		/// <summary>
		/// The view argument is also wrapped with DoNotTransfer, because its reference belongs to
		/// the Java caller for the duration of the call.
		/// </summary>
		static void n_SetBehindContentView_Landroid_view_View_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetBehindContentView (p0);
		}
		/// <summary>
		/// This ID is kept separate from the other setBehindContentView overloads because each JNI
		/// signature resolves to a different method ID.
		/// </summary>
		IntPtr id_setBehindContentView_Landroid_view_View_;
		public void SetBehindContentView (Android.Views.View p0)
		{
			if (id_setBehindContentView_Landroid_view_View_ == IntPtr.Zero)
				id_setBehindContentView_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "setBehindContentView", "(Landroid/view/View;)V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setBehindContentView_Landroid_view_View_, new JValue (p0));
		}

		static Delegate cb_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_;
		static Delegate GetSetBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_Handler ()
		{
			if (cb_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ == null)
				cb_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_);
			return cb_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_;
		}

		/// <summary>
		/// Wraps both the view and its layout parameters without taking ownership, then calls the
		/// two-argument managed overload.
		/// </summary>
		static void n_SetBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.View p0 = global::Java.Lang.Object.GetObject<Android.Views.View> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Views.ViewGroup.LayoutParams p1 = global::Java.Lang.Object.GetObject<Android.Views.ViewGroup.LayoutParams> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SetBehindContentView (p0, p1);
		}
		IntPtr id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_;
		public void SetBehindContentView (Android.Views.View p0, Android.Views.ViewGroup.LayoutParams p1)
		{
			// The signature names the nested Java class as ViewGroup$LayoutParams.
			if (id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ == IntPtr.Zero)
				id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ = JNIEnv.GetMethodID (class_ref, "setBehindContentView", "(Landroid/view/View;Landroid/view/ViewGroup$LayoutParams;)V");
			// The argument order must match the JNI signature: view first, then layout params.
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_, new JValue (p0), new JValue (p1));
		}

		static Delegate cb_setBehindContentView_I;
		static Delegate GetSetBehindContentView_IHandler ()
		{
			if (cb_setBehindContentView_I == null)
				cb_setBehindContentView_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, int>) n_SetBehindContentView_I);
			return cb_setBehindContentView_I;
		}

		/// <summary>
		/// A Java int arrives as a plain int, so only the receiver needs wrapping.
		/// </summary>
		static void n_SetBehindContentView_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetBehindContentView (p0);
		}
		IntPtr id_setBehindContentView_I;
		public void SetBehindContentView (int p0)
		{
			// The "(I)V" signature selects the overload that takes an int.
			if (id_setBehindContentView_I == IntPtr.Zero)
				id_setBehindContentView_I = JNIEnv.GetMethodID (class_ref, "setBehindContentView", "(I)V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setBehindContentView_I, new JValue (p0));
		}

		static Delegate cb_setSlidingActionBarEnabled_Z;
		static Delegate GetSetSlidingActionBarEnabled_ZHandler ()
		{
			if (cb_setSlidingActionBarEnabled_Z == null)
				cb_setSlidingActionBarEnabled_Z = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, bool>) n_SetSlidingActionBarEnabled_Z);
			return cb_setSlidingActionBarEnabled_Z;
		}

		/// <summary>
		/// A Java boolean arrives as a plain bool and is passed straight to the managed
		/// implementation.
		/// </summary>
		static void n_SetSlidingActionBarEnabled_Z (IntPtr jnienv, IntPtr native__this, bool p0)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.SetSlidingActionBarEnabled (p0);
		}
		IntPtr id_setSlidingActionBarEnabled_Z;
		public void SetSlidingActionBarEnabled (bool p0)
		{
			// The method ID is looked up on the first call and then reused by this instance.
			if (id_setSlidingActionBarEnabled_Z == IntPtr.Zero)
				id_setSlidingActionBarEnabled_Z = JNIEnv.GetMethodID (class_ref, "setSlidingActionBarEnabled", "(Z)V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_setSlidingActionBarEnabled_Z, new JValue (p0));
		}

		static Delegate cb_showContent;
		static Delegate GetShowContentHandler ()
		{
			if (cb_showContent == null)
				cb_showContent = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ShowContent);
			return cb_showContent;
		}

		/// <summary>
		/// Takes no arguments, so only the receiver is wrapped before the managed ShowContent is
		/// called.
		/// </summary>
		static void n_ShowContent (IntPtr jnienv, IntPtr native__this)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ShowContent ();
		}
		IntPtr id_showContent;
		public void ShowContent ()
		{
			// This call and the showMenu, showSecondaryMenu and toggle calls below all use the
			// "()V" signature; they differ only in the Java method name.
			if (id_showContent == IntPtr.Zero)
				id_showContent = JNIEnv.GetMethodID (class_ref, "showContent", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_showContent);
		}

		static Delegate cb_showMenu;
		static Delegate GetShowMenuHandler ()
		{
			if (cb_showMenu == null)
				cb_showMenu = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ShowMenu);
			return cb_showMenu;
		}

		/// <summary>
		/// Same routing as n_ShowContent, but forwards to the managed ShowMenu.
		/// </summary>
		static void n_ShowMenu (IntPtr jnienv, IntPtr native__this)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ShowMenu ();
		}
		IntPtr id_showMenu;
		public void ShowMenu ()
		{
			if (id_showMenu == IntPtr.Zero)
				id_showMenu = JNIEnv.GetMethodID (class_ref, "showMenu", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_showMenu);
		}

		static Delegate cb_showSecondaryMenu;
		static Delegate GetShowSecondaryMenuHandler ()
		{
			if (cb_showSecondaryMenu == null)
				cb_showSecondaryMenu = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_ShowSecondaryMenu);
			return cb_showSecondaryMenu;
		}

		/// <summary>
		/// Same routing as n_ShowContent, but forwards to the managed ShowSecondaryMenu.
		/// </summary>
		static void n_ShowSecondaryMenu (IntPtr jnienv, IntPtr native__this)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.ShowSecondaryMenu ();
		}
		IntPtr id_showSecondaryMenu;
		public void ShowSecondaryMenu ()
		{
			if (id_showSecondaryMenu == IntPtr.Zero)
				id_showSecondaryMenu = JNIEnv.GetMethodID (class_ref, "showSecondaryMenu", "()V");
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_showSecondaryMenu);
		}

		static Delegate cb_toggle;
		static Delegate GetToggleHandler ()
		{
			if (cb_toggle == null)
				cb_toggle = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Toggle);
			return cb_toggle;
		}

		/// <summary>
		/// Same routing as n_ShowContent, but forwards to the managed Toggle.
		/// </summary>
		static void n_Toggle (IntPtr jnienv, IntPtr native__this)
		{
			SlideMenu.Lib.App.ISlidingActivityBase __this = global::Java.Lang.Object.GetObject<SlideMenu.Lib.App.ISlidingActivityBase> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Toggle ();
		}
		IntPtr id_toggle;
		public void Toggle ()
		{
			if (id_toggle == IntPtr.Zero)
				id_toggle = JNIEnv.GetMethodID (class_ref, "toggle", "()V");
			// Calls toggle on the Java object through the cached method ID; the wrapper's handle
			// must still be valid.
			JNIEnv.CallVoidMethod (((global::Java.Lang.Object) this).Handle, id_toggle);
		}
	}
}
