// Stand-in of the Android support library v7 (appcompat): android.support.v7.widget.ShareActionProvider,
// the share menu action; it keeps the intent it shares.
using System;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.View;

namespace Android.Support.V7.Widget {

	[Register ("android/support/v7/widget/ShareActionProvider", DoNotGenerateAcw=true)]
	public class ShareActionProvider : ActionProvider {

		Intent share_intent;

		public ShareActionProvider (Context context)
			: base (context)
		{
		}

		protected ShareActionProvider (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void SetShareIntent (Intent shareIntent)
		{
			share_intent = shareIntent;
		}
	}
}
