/*
 * Exposes the Java class com/miredex/player/StationBundle to managed code as an abstract wrapper,
 * with an internal invoker subclass that can stand for instances arriving from Java. The class
 * handle is looked up lazily through class_ref and kept in java_class_handle, and both Threshold
 * overrides tell the Java.Lang.Object base which Java class and managed type this wrapper stands
 * for.
 */
#pragma warning disable 1591

namespace MireDex.Player {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='StationBundle']"
	[global::Android.Runtime.Register ("com/miredex/player/StationBundle", DoNotGenerateAcw=true)]
	public abstract partial class StationBundle : global::Java.Lang.Object {
		internal static global::System.IntPtr java_class_handle;

		internal static global::System.IntPtr class_ref {
			get {
				// FindClass fills java_class_handle by ref on the first lookup, so later reads
				// reuse that handle instead of searching again.
				return global::Android.Runtime.JNIEnv.FindClass ("com/miredex/player/StationBundle", ref java_class_handle);
			}
		}

		protected override global::System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StationBundle); }
		}

		protected StationBundle (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='StationBundle']"
	[global::Android.Runtime.Register ("com/miredex/player/StationBundle", DoNotGenerateAcw=true)]
	internal class StationBundleInvoker : global::MireDex.Player.StationBundle {
		public StationBundleInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StationBundleInvoker); }
		}

	}
}
