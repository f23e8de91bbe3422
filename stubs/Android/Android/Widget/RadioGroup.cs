// Stand-in of the Android platform: android.widget.RadioGroup, a column of buttons of which one is checked.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/RadioGroup", DoNotGenerateAcw=true)]
	public class RadioGroup : LinearLayout {

		public RadioGroup (Context context)
			: this (context, null)
		{
		}

		public RadioGroup (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			Orientation = Orientation.Vertical;
		}

		public virtual void ClearCheck ()
		{
			for (int i = 0; i < ChildCount; i++) {
				var button = GetChildAt (i) as CompoundButton;
				if (button != null)
					button.Checked = false;
			}
		}
	}
}
