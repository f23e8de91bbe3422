/*
 * Binds the SDK's concrete player class to .NET. Its public constructor creates the Java object
 * from a Context and a Bundle and attaches it to the new managed peer, after which the calls
 * inherited from MediaPlayer run against that object.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace MireDex.Player {

	/// <summary>
	/// Managed peer of the SDK's concrete live-stream player, made from a context and a settings
	/// bundle.
	/// </summary>
	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='SyvoraPlayer']"
	[global::Android.Runtime.Register ("com/miredex/player/SyvoraPlayer", DoNotGenerateAcw=true)]
	public partial class SyvoraPlayer : global::MireDex.Player.MediaPlayer {
		/// <summary>
		/// The new modifier hides MediaPlayer's handle, so this class caches the SyvoraPlayer class
		/// separately, and class_ref below reads this field rather than the base one.
		/// </summary>
		internal static new IntPtr java_class_handle;

		internal static new IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/miredex/player/SyvoraPlayer", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SyvoraPlayer); }
		}

		protected SyvoraPlayer (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor_Landroid_content_Context_Landroid_os_Bundle_;
		[Register (".ctor", "(Landroid/content/Context;Landroid/os/Bundle;)V", "")]
		public SyvoraPlayer (Context p0, Bundle p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A peer whose Handle is already set is bound to an existing Java object, so no second
			// object is made.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass needs its own Java class, so the object is created by the
			// subclass's type with the same signature instead of the cached SyvoraPlayer
			// constructor ID.
			if (GetType () != typeof (SyvoraPlayer)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Landroid/content/Context;Landroid/os/Bundle;)V", new JValue (p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Landroid/content/Context;Landroid/os/Bundle;)V", new JValue (p0), new JValue (p1));
				return;
			}

			if (id_ctor_Landroid_content_Context_Landroid_os_Bundle_ == IntPtr.Zero)
				id_ctor_Landroid_content_Context_Landroid_os_Bundle_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Landroid/content/Context;Landroid/os/Bundle;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Landroid_content_Context_Landroid_os_Bundle_, new JValue (p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			// StartCreateInstance allocates the Java object and FinishCreateInstance runs its
			// constructor with both arguments; SetHandle in between attaches the object to this
			// peer before that constructor runs.
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Landroid_content_Context_Landroid_os_Bundle_, new JValue (p0), new JValue (p1));
		}
	}
}
