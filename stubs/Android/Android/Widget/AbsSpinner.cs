// Stand-in of the Android platform: android.widget.AbsSpinner.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/AbsSpinner", DoNotGenerateAcw=true)]
	public abstract class AbsSpinner : AdapterView<ISpinnerAdapter> {

		ISpinnerAdapter adapter;

		protected AbsSpinner (Context context)
			: base (context)
		{
		}

		protected AbsSpinner (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public override ISpinnerAdapter Adapter {
			get { return adapter; }
			// Only stored here; Android's setter also observes the adapter and selects item 0 when
			// it has items.
			set { adapter = value; }
		}
	}
}
