/*
 * Binds the Java class com/miredex/player/TrackingUtil to an abstract managed wrapper plus an
 * internal invoker, sharing one cached class handle between them through class_ref.
 */
#pragma warning disable 1591

namespace MireDex.Player {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='TrackingUtil']"
	[global::Android.Runtime.Register ("com/miredex/player/TrackingUtil", DoNotGenerateAcw=true)]
	public abstract partial class TrackingUtil : global::Java.Lang.Object {
		/// <summary>
		/// Starts unset and is filled by FindClass on the first read of class_ref.
		/// </summary>
		internal static global::System.IntPtr java_class_handle;

		internal static global::System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass ("com/miredex/player/TrackingUtil", ref java_class_handle);
			}
		}

		protected override global::System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// ThresholdType and ThresholdClass together tell the Java.Lang.Object base which managed
		/// type and Java class this wrapper stands for.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (TrackingUtil); }
		}

		protected TrackingUtil (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='TrackingUtil']"
	[global::Android.Runtime.Register ("com/miredex/player/TrackingUtil", DoNotGenerateAcw=true)]
	internal class TrackingUtilInvoker : global::MireDex.Player.TrackingUtil {
		/// <summary>
		/// Lets the runtime wrap a Java TrackingUtil instance even though the managed class is
		/// abstract and cannot be created itself.
		/// </summary>
		public TrackingUtilInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (TrackingUtilInvoker); }
		}

	}
}
