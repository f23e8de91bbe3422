// Stand-in of the Android support library v4: android.support.v4.view.ActionProvider, the base of an
// action view's provider.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.Support.V4.View {

	[Register ("android/support/v4/view/ActionProvider", DoNotGenerateAcw=true)]
	public abstract class ActionProvider : Java.Lang.Object {

		readonly Context context;

		protected ActionProvider (Context context)
		{
			this.context = context;
		}

		protected ActionProvider (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public Context Context {
			get { return context; }
		}
	}
}
