// Stand-in of the Android platform: android.widget.CompoundButton, a button with a checked state; a click
// toggles it and a change is told to the CheckedChange handlers.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Widget {

	[Register ("android/widget/CompoundButton", DoNotGenerateAcw=true)]
	public abstract class CompoundButton : Button {

		bool is_checked;

		protected CompoundButton (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
			var a = attrs as Android.Views.LayoutInflater.AttributeSet;
			if (a != null)
				is_checked = a.GetText ("checked") == "true";
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		public virtual bool Checked {
			get { return is_checked; }
			set {
				if (is_checked == value)
					return;
				is_checked = value;
				var h = CheckedChange;
				if (h != null)
					h (this, new CheckedChangeEventArgs (value));
			}
		}

		public override bool PerformClick ()
		{
			Checked = !Checked;
			return base.PerformClick ();
		}

		public class CheckedChangeEventArgs : EventArgs {

			public CheckedChangeEventArgs (bool isChecked)
			{
				IsChecked = isChecked;
			}

			public bool IsChecked { get; private set; }
		}
	}
}
