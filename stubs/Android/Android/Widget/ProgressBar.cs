// Stand-in of the Android platform: android.widget.ProgressBar, a progress between 0 and Max.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/ProgressBar", DoNotGenerateAcw=true)]
	public class ProgressBar : View {

		int max = 100, progress, secondary;

		public ProgressBar (Context context)
			: this (context, null, 0)
		{
		}

		public ProgressBar (Context context, IAttributeSet attrs)
			: this (context, attrs, 0)
		{
		}

		public ProgressBar (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			// Only android:max is read from a layout; Android also reads progress,
			// secondaryProgress and indeterminate there.
			string value = attrs == null ? null : attrs.GetAttributeValue (LayoutInflater.AttributeSet.AndroidNamespace, "max");
			if (value != null)
				max = int.Parse (value);
		}

		protected ProgressBar (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual int Max {
			get { return max; }
			set {
				max = Math.Max (0, value);
				if (progress > max)
					Progress = max;
				secondary = Math.Min (secondary, max);
			}
		}

		public virtual int Progress {
			get { return progress; }
			set {
				value = Math.Max (0, Math.Min (value, max));
				if (value == progress)
					return;
				progress = value;
				OnProgressRefresh (value);
			}
		}

		public virtual int SecondaryProgress {
			get { return secondary; }
			set { secondary = Math.Max (0, Math.Min (value, max)); }
		}

		internal virtual void OnProgressRefresh (int progress)
		{
		}
	}
}
