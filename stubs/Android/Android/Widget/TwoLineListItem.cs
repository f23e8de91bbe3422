// Stand-in of the Android platform: android.widget.TwoLineListItem, a list item with the text views text1
// and text2.
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/TwoLineListItem", DoNotGenerateAcw=true)]
	public class TwoLineListItem : RelativeLayout {

		// android.R.id.text1 and text2.
		const int Text1Id = 16908308, Text2Id = 16908309;

		public TwoLineListItem (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public virtual TextView Text1 {
			get { return FindViewById<TextView> (Text1Id); }
		}

		public virtual TextView Text2 {
			get { return FindViewById<TextView> (Text2Id); }
		}
	}
}
