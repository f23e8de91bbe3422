/*
 * Wraps the Java SlidingMenu view. Each setter, show, toggle and listener method calls its Java
 * counterpart through a method ID looked up once and cached in a static field. The property
 * setters then copy the value into a managed field, and the matching getter returns that field
 * without asking Java. ShowContent, ShowMenu, ShowSecondaryMenu and Toggle all route through
 * SetMenuShowing. It keeps the managed open/closed flag and calls the stored open or close
 * listener only when that flag changes. The Open and Close events sit on top of the listener
 * setters: each creates one implementor on first subscribe and unregisters it when the last
 * handler goes.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace SlideMenu.Lib {

	/// <summary>
	/// Managed peer of the Java SlidingMenu, a RelativeLayout whose first child is the menu
	/// (CustomViewBehind) and whose second is the content (CustomViewAbove). No Java runs here, so
	/// the state callers read back (enabled, scroll scale, touch mode, menu shown) is kept on this
	/// side as well, and the open and close listeners are told when the menu is shown or hidden.
	/// </summary>
	[global::Android.Runtime.Register ("com/slidingmenu/lib/SlidingMenu", DoNotGenerateAcw=true)]
	public partial class SlidingMenu : global::Android.Widget.RelativeLayout {

		/// <summary>
		/// Register ties these constants to the Java static fields of the same names; C# const
		/// values are copied into callers, so they must match Java's.
		/// </summary>
		[Register ("SLIDING_WINDOW")]
		public const int SlidingWindow = (int) 0;

		[Register ("TOUCHMODE_FULLSCREEN")]
		public const int TouchmodeFullscreen = (int) 1;

		/// <summary>
		/// Filled by FindClass on the first class_ref read and reused afterwards, so every
		/// method-ID lookup below resolves against one class reference.
		/// </summary>
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/slidingmenu/lib/SlidingMenu", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SlidingMenu); }
		}

		CustomViewAbove view_above;
		CustomViewBehind view_behind;
		bool sliding_enabled = true;
		float behind_scroll_scale;
		int touch_mode_above;
		bool menu_showing;
		IOnOpenListener open_listener;
		IOnCloseListener close_listener;

		/// <summary>
		/// Used when the runtime wraps an existing Java object. It only adopts the handle, creating
		/// no child views and leaving view_above and view_behind unset.
		/// </summary>
		protected SlidingMenu (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Landroid_content_Context_;
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public SlidingMenu (Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already present means the Java object exists, so neither creation path nor
			// the child views run.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass is created through its own Java type so that Java calls reach its
			// overrides. The plain type instead calls SlidingMenu's (Context) constructor by a
			// cached method ID.
			if (GetType () != typeof (SlidingMenu)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", new JValue (p0));
			} else {
				if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
					id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, new JValue (p0));
			}
			// The Java constructor adds the menu view, then the content view.
			view_behind = new CustomViewBehind (p0);
			view_above = new CustomViewAbove (p0);
			// This order gives view_behind index 0 and view_above index 1; a ViewGroup draws later
			// children over earlier ones.
			AddView (view_behind);
			AddView (view_above);
		}

		static IntPtr id_setContent_Landroid_view_View_;
		public View Content {
			// Reads the managed view_above rather than calling Java, so it returns whatever the
			// setter last stored.
			get { return view_above.Content; }
			[Register ("setContent", "(Landroid/view/View;)V", "")]
			set {
				if (id_setContent_Landroid_view_View_ == IntPtr.Zero)
					id_setContent_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "setContent", "(Landroid/view/View;)V");
				// Java is updated first; if the JNI call throws, the managed copy keeps its old
				// value.
				JNIEnv.CallVoidMethod (Handle, id_setContent_Landroid_view_View_, new JValue (value));
				view_above.Content = value;
			}
		}

		static IntPtr id_setMenu_Landroid_view_View_;
		public View Menu {
			get { return view_behind.Content; }
			[Register ("setMenu", "(Landroid/view/View;)V", "")]
			set {
				if (id_setMenu_Landroid_view_View_ == IntPtr.Zero)
					id_setMenu_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "setMenu", "(Landroid/view/View;)V");
				JNIEnv.CallVoidMethod (Handle, id_setMenu_Landroid_view_View_, new JValue (value));
				view_behind.Content = value;
			}
		}

		static IntPtr id_setSlidingEnabled_Z;
		public bool SlidingEnabled {
			[Register ("isSlidingEnabled", "()Z", "")]
			get { return sliding_enabled; }
			[Register ("setSlidingEnabled", "(Z)V", "")]
			set {
				if (id_setSlidingEnabled_Z == IntPtr.Zero)
					id_setSlidingEnabled_Z = JNIEnv.GetMethodID (class_ref, "setSlidingEnabled", "(Z)V");
				JNIEnv.CallVoidMethod (Handle, id_setSlidingEnabled_Z, new JValue (value));
				sliding_enabled = value;
			}
		}

		static IntPtr id_setBehindScrollScale_F;
		public float BehindScrollScale {
			[Register ("getBehindScrollScale", "()F", "")]
			get { return behind_scroll_scale; }
			[Register ("setBehindScrollScale", "(F)V", "")]
			set {
				if (id_setBehindScrollScale_F == IntPtr.Zero)
					id_setBehindScrollScale_F = JNIEnv.GetMethodID (class_ref, "setBehindScrollScale", "(F)V");
				JNIEnv.CallVoidMethod (Handle, id_setBehindScrollScale_F, new JValue (value));
				behind_scroll_scale = value;
			}
		}

		static IntPtr id_setTouchModeAbove_I;
		public int TouchModeAbove {
			[Register ("getTouchModeAbove", "()I", "")]
			get { return touch_mode_above; }
			[Register ("setTouchModeAbove", "(I)V", "")]
			set {
				if (id_setTouchModeAbove_I == IntPtr.Zero)
					id_setTouchModeAbove_I = JNIEnv.GetMethodID (class_ref, "setTouchModeAbove", "(I)V");
				JNIEnv.CallVoidMethod (Handle, id_setTouchModeAbove_I, new JValue (value));
				touch_mode_above = value;
			}
		}

		public bool IsMenuShowing {
			[Register ("isMenuShowing", "()Z", "")]
			get { return menu_showing; }
		}

		static IntPtr id_attachToActivity_Landroid_app_Activity_IZ;
		[Register ("attachToActivity", "(Landroid/app/Activity;IZ)V", "")]
		public void AttachToActivity (Activity p0, int p1, bool p2)
		{
			if (id_attachToActivity_Landroid_app_Activity_IZ == IntPtr.Zero)
				id_attachToActivity_Landroid_app_Activity_IZ = JNIEnv.GetMethodID (class_ref, "attachToActivity", "(Landroid/app/Activity;IZ)V");
			// This and the three resource/drawable setters below pass their arguments straight to
			// Java and record nothing on the managed side.
			JNIEnv.CallVoidMethod (Handle, id_attachToActivity_Landroid_app_Activity_IZ, new JValue (p0), new JValue (p1), new JValue (p2));
		}

		static IntPtr id_setBehindOffsetRes_I;
		[Register ("setBehindOffsetRes", "(I)V", "")]
		public void SetBehindOffsetRes (int p0)
		{
			if (id_setBehindOffsetRes_I == IntPtr.Zero)
				id_setBehindOffsetRes_I = JNIEnv.GetMethodID (class_ref, "setBehindOffsetRes", "(I)V");
			JNIEnv.CallVoidMethod (Handle, id_setBehindOffsetRes_I, new JValue (p0));
		}

		static IntPtr id_setShadowDrawable_I;
		[Register ("setShadowDrawable", "(I)V", "")]
		public void SetShadowDrawable (int p0)
		{
			if (id_setShadowDrawable_I == IntPtr.Zero)
				id_setShadowDrawable_I = JNIEnv.GetMethodID (class_ref, "setShadowDrawable", "(I)V");
			JNIEnv.CallVoidMethod (Handle, id_setShadowDrawable_I, new JValue (p0));
		}

		static IntPtr id_setShadowWidthRes_I;
		[Register ("setShadowWidthRes", "(I)V", "")]
		public void SetShadowWidthRes (int p0)
		{
			if (id_setShadowWidthRes_I == IntPtr.Zero)
				id_setShadowWidthRes_I = JNIEnv.GetMethodID (class_ref, "setShadowWidthRes", "(I)V");
			JNIEnv.CallVoidMethod (Handle, id_setShadowWidthRes_I, new JValue (p0));
		}

		static IntPtr id_showContent;
		[Register ("showContent", "()V", "")]
		public void ShowContent ()
		{
			if (id_showContent == IntPtr.Zero)
				id_showContent = JNIEnv.GetMethodID (class_ref, "showContent", "()V");
			JNIEnv.CallVoidMethod (Handle, id_showContent);
			// Runs after the Java call returns, so the close listener fires only if showContent
			// did not throw.
			SetMenuShowing (false);
		}

		static IntPtr id_showMenu;
		[Register ("showMenu", "()V", "")]
		public void ShowMenu ()
		{
			if (id_showMenu == IntPtr.Zero)
				id_showMenu = JNIEnv.GetMethodID (class_ref, "showMenu", "()V");
			JNIEnv.CallVoidMethod (Handle, id_showMenu);
			SetMenuShowing (true);
		}

		static IntPtr id_showSecondaryMenu;
		[Register ("showSecondaryMenu", "()V", "")]
		public void ShowSecondaryMenu ()
		{
			if (id_showSecondaryMenu == IntPtr.Zero)
				id_showSecondaryMenu = JNIEnv.GetMethodID (class_ref, "showSecondaryMenu", "()V");
			JNIEnv.CallVoidMethod (Handle, id_showSecondaryMenu);
			// The secondary menu counts as showing too: IsMenuShowing turns true and the open
			// listener fires.
			SetMenuShowing (true);
		}

		static IntPtr id_toggle;
		[Register ("toggle", "()V", "")]
		public void Toggle ()
		{
			if (id_toggle == IntPtr.Zero)
				id_toggle = JNIEnv.GetMethodID (class_ref, "toggle", "()V");
			JNIEnv.CallVoidMethod (Handle, id_toggle);
			// Flips the managed flag rather than asking Java. From false it becomes true and fires
			// the open listener; a second Toggle sets it false and fires the close listener.
			SetMenuShowing (!menu_showing);
		}

		// Where Java would call the listeners as the menu opens or closes.
		void SetMenuShowing (bool showing)
		{
			// Repeated requests are dropped, so calling ShowMenu twice fires the open listener
			// once.
			if (menu_showing == showing)
				return;
			// Set before the listener call, so a listener reading IsMenuShowing already sees the
			// new state.
			menu_showing = showing;
			if (showing && open_listener != null)
				open_listener.OnOpen ();
			else if (!showing && close_listener != null)
				close_listener.OnClose ();
		}

		static IntPtr id_setOnOpenListener_Lcom_slidingmenu_lib_SlidingMenu_OnOpenListener_;
		[Register ("setOnOpenListener", "(Lcom/slidingmenu/lib/SlidingMenu$OnOpenListener;)V", "")]
		public void SetOnOpenListener (IOnOpenListener p0)
		{
			if (id_setOnOpenListener_Lcom_slidingmenu_lib_SlidingMenu_OnOpenListener_ == IntPtr.Zero)
				id_setOnOpenListener_Lcom_slidingmenu_lib_SlidingMenu_OnOpenListener_ = JNIEnv.GetMethodID (class_ref, "setOnOpenListener", "(Lcom/slidingmenu/lib/SlidingMenu$OnOpenListener;)V");
			JNIEnv.CallVoidMethod (Handle, id_setOnOpenListener_Lcom_slidingmenu_lib_SlidingMenu_OnOpenListener_, new JValue (p0));
			// Stored only after the Java call returns; null clears it, after which SetMenuShowing
			// calls no open listener.
			open_listener = p0;
		}

		static IntPtr id_setOnCloseListener_Lcom_slidingmenu_lib_SlidingMenu_OnCloseListener_;
		[Register ("setOnCloseListener", "(Lcom/slidingmenu/lib/SlidingMenu$OnCloseListener;)V", "")]
		public void SetOnCloseListener (IOnCloseListener p0)
		{
			if (id_setOnCloseListener_Lcom_slidingmenu_lib_SlidingMenu_OnCloseListener_ == IntPtr.Zero)
				id_setOnCloseListener_Lcom_slidingmenu_lib_SlidingMenu_OnCloseListener_ = JNIEnv.GetMethodID (class_ref, "setOnCloseListener", "(Lcom/slidingmenu/lib/SlidingMenu$OnCloseListener;)V");
			JNIEnv.CallVoidMethod (Handle, id_setOnCloseListener_Lcom_slidingmenu_lib_SlidingMenu_OnCloseListener_, new JValue (p0));
			close_listener = p0;
		}

		IOnOpenListenerImplementor open_implementor;
		public event EventHandler Open {
			add {
				// One implementor serves all handlers. The first add creates it with this
				// SlidingMenu as sender and registers it; later adds only extend its Handler.
				if (open_implementor == null) {
					open_implementor = new IOnOpenListenerImplementor (this);
					SetOnOpenListener (open_implementor);
				}
				open_implementor.Handler += value;
			}
			remove {
				if (open_implementor == null)
					return;
				open_implementor.Handler -= value;
				// When the last handler goes, the listener is cleared on both sides and the
				// implementor dropped, so the next add registers a fresh one. For example, after
				// adding h1 and h2, removing h1 keeps the implementor and removing h2 clears it.
				if (IOnOpenListenerImplementor.__IsEmpty (open_implementor)) {
					SetOnOpenListener (null);
					open_implementor = null;
				}
			}
		}

		IOnCloseListenerImplementor close_implementor;
		public event EventHandler Close {
			// Same bookkeeping as Open, through SetOnCloseListener and close_implementor.
			add {
				if (close_implementor == null) {
					close_implementor = new IOnCloseListenerImplementor (this);
					SetOnCloseListener (close_implementor);
				}
				close_implementor.Handler += value;
			}
			remove {
				if (close_implementor == null)
					return;
				close_implementor.Handler -= value;
				if (IOnCloseListenerImplementor.__IsEmpty (close_implementor)) {
					SetOnCloseListener (null);
					close_implementor = null;
				}
			}
		}
	}
}
