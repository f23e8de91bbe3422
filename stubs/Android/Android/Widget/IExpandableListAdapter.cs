// Stand-in of the Android platform: android.widget.ExpandableListAdapter, groups of child items.
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	/// <summary>
	/// Unlike Android's interface, declares no observer or expand and collapse members.
	/// </summary>
	[Register ("android/widget/ExpandableListAdapter", "", "")]
	public interface IExpandableListAdapter : IJavaObject {
		int GroupCount { get; }
		bool HasStableIds { get; }
		Java.Lang.Object GetChild (int groupPosition, int childPosition);
		long GetChildId (int groupPosition, int childPosition);
		View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		int GetChildrenCount (int groupPosition);
		Java.Lang.Object GetGroup (int groupPosition);
		long GetGroupId (int groupPosition);
		View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		bool IsChildSelectable (int groupPosition, int childPosition);
	}
}
