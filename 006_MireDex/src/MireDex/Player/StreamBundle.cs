#pragma warning disable 1591

namespace MireDex.Player {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='StreamBundle']"
	[global::Android.Runtime.Register ("com/miredex/player/StreamBundle", DoNotGenerateAcw=true)]
	internal class StreamBundleInvoker : global::MireDex.Player.StreamBundle {
		/// <summary>
		/// Lets a Java reference typed as the abstract stream class be wrapped in .NET; ownership
		/// of the handle follows the transfer argument.
		/// </summary>
		public StreamBundleInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StreamBundleInvoker); }
		}

	}
}
