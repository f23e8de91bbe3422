/*
 * Concrete subclass that lets the runtime wrap Java CuePoint objects, since CuePoint is abstract.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace MireDex.Player {

	[global::Android.Runtime.Register ("com/miredex/player/CuePoint", DoNotGenerateAcw=true)]
	internal class CuePointInvoker : CuePoint {

		public CuePointInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		protected override global::System.Type ThresholdType {
			get { return typeof (CuePointInvoker); }
		}

	}
}
