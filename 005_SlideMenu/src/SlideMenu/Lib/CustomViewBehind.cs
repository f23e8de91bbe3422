/*
 * Binds the Java view group that holds the menu side of a sliding menu. Its Content setter passes
 * the view to Java setContent and keeps it as the managed child. The public constructor creates
 * the Java object for this class, or for a managed subclass's own registered type.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace SlideMenu.Lib {

	/// <summary>
	/// Managed peer of the Java view of the sliding menu that holds the menu. No Java runs
	/// here, so the view set as its content is also kept as its managed child.
	/// </summary>
	[global::Android.Runtime.Register ("com/slidingmenu/lib/CustomViewBehind", DoNotGenerateAcw=true)]
	public class CustomViewBehind : global::Android.Views.ViewGroup {
		/// <summary>
		/// Global reference to the Java class, looked up once through class_ref.
		/// </summary>
		internal static IntPtr java_class_handle;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/slidingmenu/lib/CustomViewBehind", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CustomViewBehind); }
		}

		protected CustomViewBehind (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Landroid_content_Context_;
		[Register (".ctor", "(Landroid/content/Context;)V", "")]
		public CustomViewBehind (Context p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			if (GetType () != typeof (CustomViewBehind)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;)V", new JValue (p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;)V", new JValue (p0));
				return;
			}

			if (id_ctor_Landroid_content_Context_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_, new JValue (p0)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_, new JValue (p0));
		}

		/// <summary>
		/// Backs the getter, which reads only this field and makes no Java call.
		/// </summary>
		View content;
		static IntPtr id_setContent_Landroid_view_View_;
		public View Content {
			get { return content; }
			[Register ("setContent", "(Landroid/view/View;)V", "")]
			set {
				if (id_setContent_Landroid_view_View_ == IntPtr.Zero)
					id_setContent_Landroid_view_View_ = JNIEnv.GetMethodID (class_ref, "setContent", "(Landroid/view/View;)V");
				// Java gets the new view even when it is null or unchanged.
				JNIEnv.CallVoidMethod (Handle, id_setContent_Landroid_view_View_, new JValue (value));
				// Replacing swaps children so only the latest view is attached: setting A then B
				// leaves only B, and setting null leaves none.
				if (content != null)
					RemoveView (content);
				content = value;
				if (value != null)
					AddView (value);
			}
		}
	}
}
