// Stand-in of the Android platform: android.widget.ExpandableListView, which keeps which groups are open.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/ExpandableListView", DoNotGenerateAcw=true)]
	public class ExpandableListView : ListView {

		readonly HashSet<int> expanded = new HashSet<int> ();
		IExpandableListAdapter expandable_adapter;

		public ExpandableListView (Context context)
			: base (context)
		{
		}

		public ExpandableListView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
		}

		public ExpandableListView (Context context, IAttributeSet attrs, int defStyleAttr)
			: base (context, attrs, defStyleAttr)
		{
		}

		public event EventHandler<ChildClickEventArgs> ChildClick;
		public event EventHandler<GroupClickEventArgs> GroupClick;

		public virtual IExpandableListAdapter ExpandableListAdapter {
			get { return expandable_adapter; }
		}

		public virtual void SetAdapter (IExpandableListAdapter adapter)
		{
			// Only stored here; Android also wraps it in a list adapter and passes that to the
			// ListView, so this stub leaves Adapter unchanged.
			expandable_adapter = adapter;
			expanded.Clear ();
		}

		public virtual bool ExpandGroup (int groupPos)
		{
			return expanded.Add (groupPos);
		}

		public virtual bool IsGroupExpanded (int groupPosition)
		{
			return expanded.Contains (groupPosition);
		}

		// A tap on a group's row (the device's touch): its handlers take it, else the group opens or closes.
		internal bool PerformGroupClick (View v, int groupPosition)
		{
			var h = GroupClick;
			if (h != null) {
				var args = new GroupClickEventArgs (true, this, v, groupPosition, expandable_adapter.GetGroupId (groupPosition));
				h (this, args);
				if (args.Handled)
					return true;
			}
			// The group flips with no further event; Android's click also tells its expand or
			// collapse listeners.
			if (!expanded.Remove (groupPosition))
				expanded.Add (groupPosition);
			return true;
		}

		// A tap on a child's row.
		internal bool PerformChildClick (View v, int groupPosition, int childPosition)
		{
			var h = ChildClick;
			if (h == null)
				return false;
			var args = new ChildClickEventArgs (true, this, v, groupPosition, childPosition, expandable_adapter.GetChildId (groupPosition, childPosition));
			h (this, args);
			return args.Handled;
		}

		public class ChildClickEventArgs : EventArgs {

			public ChildClickEventArgs (bool handled, ExpandableListView parent, View clickedView, int groupPosition, int childPosition, long id)
			{
				Handled = handled;
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				ChildPosition = childPosition;
				Id = id;
			}

			public bool Handled { get; set; }
			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public int ChildPosition { get; private set; }
			public long Id { get; private set; }
		}

		public class GroupClickEventArgs : EventArgs {

			public GroupClickEventArgs (bool handled, ExpandableListView parent, View clickedView, int groupPosition, long id)
			{
				Handled = handled;
				Parent = parent;
				ClickedView = clickedView;
				GroupPosition = groupPosition;
				Id = id;
			}

			public bool Handled { get; set; }
			public ExpandableListView Parent { get; private set; }
			public View ClickedView { get; private set; }
			public int GroupPosition { get; private set; }
			public long Id { get; private set; }
		}
	}
}
