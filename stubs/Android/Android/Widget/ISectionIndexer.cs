// Stand-in of the Android platform: android.widget.SectionIndexer, the sections of a fast-scrolled list.
using Android.Runtime;

namespace Android.Widget {

	[Register ("android/widget/SectionIndexer", "", "")]
	public interface ISectionIndexer : IJavaObject {
		int GetPositionForSection (int section);
		int GetSectionForPosition (int position);
		Java.Lang.Object[] GetSections ();
	}
}
