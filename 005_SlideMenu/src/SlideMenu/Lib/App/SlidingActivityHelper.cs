/*
 * Binds a Java sliding-activity helper and mirrors its work on a managed SlidingMenu. Each method
 * looks up its Java method ID once, calls it on the Java object, and then acts on the managed
 * menu. OnCreate makes that menu from the activity given to the constructor. It must therefore run
 * before SetBehindContentView, ShowContent, ShowMenu, ShowSecondaryMenu, Toggle, and OnKeyUp for
 * the Back key, all of which use the menu without a null check. FindViewById returns null before
 * then.
 */
using System;
using Android.App;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace SlideMenu.Lib.App {

	/// <summary>
	/// Managed peer of the Java helper an activity hands its sliding-menu work to. No Java runs
	/// here, so the helper keeps the SlidingMenu it makes in OnCreate and passes each call on to it.
	/// </summary>
	[global::Android.Runtime.Register ("com/slidingmenu/lib/app/SlidingActivityHelper", DoNotGenerateAcw=true)]
	public class SlidingActivityHelper : global::Java.Lang.Object {
		/// <summary>
		/// Cached global reference to the Java class, filled by the first class_ref read.
		/// </summary>
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				// FindClass with a ref field looks the class up only while the field is still
				// zero.
				return JNIEnv.FindClass ("com/slidingmenu/lib/app/SlidingActivityHelper", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType tell the binding runtime which Java class and managed
		/// type this peer stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SlidingActivityHelper); }
		}

		// android.view.KeyEvent.KEYCODE_BACK
		const int KeycodeBack = 4;

		/// <summary>
		/// Kept only for OnCreate, which builds the managed menu from it.
		/// </summary>
		Activity activity;
		SlidingMenu sliding_menu;

		/// <summary>
		/// Used by the runtime to wrap an existing Java object; activity stays null on this path.
		/// </summary>
		protected SlidingActivityHelper (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Landroid_app_Activity_;
		[Register (".ctor", "(Landroid/app/Activity;)V", "")]
		public SlidingActivityHelper (Activity p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Set before the handle check so the activity is stored on every path.
			activity = p0;
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass gets an instance of its own registered Java type; only this exact
			// class uses the cached <init> method ID.
			if (GetType () != typeof (SlidingActivityHelper)) {
				// TransferLocalRef hands the new local reference to this peer, and
				// FinishCreateInstance then runs the Java constructor.
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/app/Activity;)V", new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/app/Activity;)V", new JValue (p0));
				return;
			}

			if (id_ctor_Landroid_app_Activity_ == IntPtr.Zero)
				id_ctor_Landroid_app_Activity_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/app/Activity;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_app_Activity_, new JValue (p0)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_app_Activity_, new JValue (p0));
		}

		public SlidingMenu SlidingMenu {
			[Register ("getSlidingMenu", "()Lcom/slidingmenu/lib/SlidingMenu;", "")]
			get { return sliding_menu; }
		}

		static IntPtr id_onCreate_Landroid_os_Bundle_;
		[Register ("onCreate", "(Landroid/os/Bundle;)V", "")]
		public void OnCreate (Bundle p0)
		{
			if (id_onCreate_Landroid_os_Bundle_ == IntPtr.Zero)
				id_onCreate_Landroid_os_Bundle_ = JNIEnv.GetMethodID (class_ref, "onCreate", "(Landroid/os/Bundle;)V");
			JNIEnv.CallVoidMethod (Handle, id_onCreate_Landroid_os_Bundle_, new JValue (p0));
			// Java onCreate runs first; the managed menu is made afterward from the stored
			// activity and replaces any earlier one.
			sliding_menu = new SlidingMenu (activity);
		}

		static IntPtr id_findViewById_I;
		[Register ("findViewById", "(I)Landroid/view/View;", "")]
		public View FindViewById (int p0)
		{
			if (id_findViewById_I == IntPtr.Zero)
				id_findViewById_I = JNIEnv.GetMethodID (class_ref, "findViewById", "(I)Landroid/view/View;");
			JNIEnv.CallObjectMethod (Handle, id_findViewById_I, new JValue (p0));
			// Searches the managed menu's views rather than using the Java result; returns null
			// before OnCreate.
			return sliding_menu != null ? sliding_menu.FindViewById (p0) : null;
		}

		static IntPtr id_onKeyUp_ILandroid_view_KeyEvent_;
		/// <summary>
		/// Back closes a menu that is showing; the key is then taken.
		/// </summary>
		[Register ("onKeyUp", "(ILandroid/view/KeyEvent;)Z", "")]
		public bool OnKeyUp (int p0, KeyEvent p1)
		{
			if (id_onKeyUp_ILandroid_view_KeyEvent_ == IntPtr.Zero)
				id_onKeyUp_ILandroid_view_KeyEvent_ = JNIEnv.GetMethodID (class_ref, "onKeyUp", "(ILandroid/view/KeyEvent;)Z");
			JNIEnv.CallBooleanMethod (Handle, id_onKeyUp_ILandroid_view_KeyEvent_, new JValue (p0), new JValue (p1));
			// Only Back with a menu showing is taken: it shows the content and returns true. Any
			// other key, or Back with no menu showing, returns false whatever the Java call
			// returned.
			if (p0 != KeycodeBack || !sliding_menu.IsMenuShowing)
				return false;
			sliding_menu.ShowContent ();
			return true;
		}

		static IntPtr id_registerAboveContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_;
		[Register ("registerAboveContentView", "(Landroid/view/View;Landroid/view/ViewGroup$LayoutParams;)V", "")]
		public void RegisterAboveContentView (View p0, ViewGroup.LayoutParams p1)
		{
			if (id_registerAboveContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ == IntPtr.Zero)
				id_registerAboveContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ = JNIEnv.GetMethodID (class_ref, "registerAboveContentView", "(Landroid/view/View;Landroid/view/ViewGroup$LayoutParams;)V");
			// Only Java is called; the managed menu is not touched.
			JNIEnv.CallVoidMethod (Handle, id_registerAboveContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_, new JValue (p0), new JValue (p1));
		}

		static IntPtr id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_;
		[Register ("setBehindContentView", "(Landroid/view/View;Landroid/view/ViewGroup$LayoutParams;)V", "")]
		public void SetBehindContentView (View p0, ViewGroup.LayoutParams p1)
		{
			if (id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ == IntPtr.Zero)
				id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_ = JNIEnv.GetMethodID (class_ref, "setBehindContentView", "(Landroid/view/View;Landroid/view/ViewGroup$LayoutParams;)V");
			JNIEnv.CallVoidMethod (Handle, id_setBehindContentView_Landroid_view_View_Landroid_view_ViewGroup_LayoutParams_, new JValue (p0), new JValue (p1));
			// The view becomes the managed menu's Menu; the layout parameters go only to Java.
			sliding_menu.Menu = p0;
		}

		static IntPtr id_setSlidingActionBarEnabled_Z;
		[Register ("setSlidingActionBarEnabled", "(Z)V", "")]
		public void SetSlidingActionBarEnabled (bool p0)
		{
			if (id_setSlidingActionBarEnabled_Z == IntPtr.Zero)
				id_setSlidingActionBarEnabled_Z = JNIEnv.GetMethodID (class_ref, "setSlidingActionBarEnabled", "(Z)V");
			// Only Java is called here as well; the managed menu is unchanged.
			JNIEnv.CallVoidMethod (Handle, id_setSlidingActionBarEnabled_Z, new JValue (p0));
		}

		static IntPtr id_showContent;
		[Register ("showContent", "()V", "")]
		public void ShowContent ()
		{
			if (id_showContent == IntPtr.Zero)
				id_showContent = JNIEnv.GetMethodID (class_ref, "showContent", "()V");
			JNIEnv.CallVoidMethod (Handle, id_showContent);
			// The next three methods follow the same pattern: Java first, then the same action on
			// the managed menu.
			sliding_menu.ShowContent ();
		}

		static IntPtr id_showMenu;
		[Register ("showMenu", "()V", "")]
		public void ShowMenu ()
		{
			if (id_showMenu == IntPtr.Zero)
				id_showMenu = JNIEnv.GetMethodID (class_ref, "showMenu", "()V");
			JNIEnv.CallVoidMethod (Handle, id_showMenu);
			sliding_menu.ShowMenu ();
		}

		static IntPtr id_showSecondaryMenu;
		[Register ("showSecondaryMenu", "()V", "")]
		public void ShowSecondaryMenu ()
		{
			if (id_showSecondaryMenu == IntPtr.Zero)
				id_showSecondaryMenu = JNIEnv.GetMethodID (class_ref, "showSecondaryMenu", "()V");
			JNIEnv.CallVoidMethod (Handle, id_showSecondaryMenu);
			sliding_menu.ShowSecondaryMenu ();
		}

		static IntPtr id_toggle;
		[Register ("toggle", "()V", "")]
		public void Toggle ()
		{
			if (id_toggle == IntPtr.Zero)
				id_toggle = JNIEnv.GetMethodID (class_ref, "toggle", "()V");
			JNIEnv.CallVoidMethod (Handle, id_toggle);
			sliding_menu.Toggle ();
		}
	}
}
