/*
 * Wraps the Java class com/miredex/player/StreamBundle as an abstract managed type, resolving its
 * class handle once into java_class_handle through class_ref and reporting it as ThresholdClass.
 */
#pragma warning disable 1591

namespace MireDex.Player {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='StreamBundle']"
	[global::Android.Runtime.Register ("com/miredex/player/StreamBundle", DoNotGenerateAcw=true)]
	public abstract partial class StreamBundle : global::Java.Lang.Object {
		internal static global::System.IntPtr java_class_handle;

		internal static global::System.IntPtr class_ref {
			get {
				return global::Android.Runtime.JNIEnv.FindClass ("com/miredex/player/StreamBundle", ref java_class_handle);
			}
		}

		protected override global::System.IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StreamBundle); }
		}

		/// <summary>
		/// Wraps an existing Java reference instead of creating a Java object; transfer decides
		/// whether this wrapper takes over that reference or copies it.
		/// </summary>
		protected StreamBundle (global::System.IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
	}

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='StreamBundle']"
	[global::Android.Runtime.Register ("com/miredex/player/StreamBundle", DoNotGenerateAcw=true)]
	internal class StreamBundleInvoker : global::MireDex.Player.StreamBundle {
		/// <summary>
		/// Gives a Java instance whose managed type is only the abstract StreamBundle a concrete
		/// wrapper, and reports its own type as ThresholdType.
		/// </summary>
		public StreamBundleInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StreamBundleInvoker); }
		}

	}
}
