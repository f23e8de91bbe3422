#pragma warning disable 1591

namespace MireDex.Player {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.miredex.player']/class[@name='StationBundle']"
	[global::Android.Runtime.Register ("com/miredex/player/StationBundle", DoNotGenerateAcw=true)]
	internal class StationBundleInvoker : global::MireDex.Player.StationBundle {
		/// <summary>
		/// Called by the binding runtime when Java hands back an object typed as this abstract
		/// class; the handle and ownership pass unchanged to the base.
		/// </summary>
		public StationBundleInvoker (global::System.IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StationBundleInvoker); }
		}

	}
}
