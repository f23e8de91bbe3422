// Stand-in of the Android platform: android.widget.BaseExpandableListAdapter, which tells its observers when
// its items change.
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/BaseExpandableListAdapter", DoNotGenerateAcw=true)]
	public abstract class BaseExpandableListAdapter : Java.Lang.Object, IExpandableListAdapter {

		readonly List<DataSetObserver> observers = new List<DataSetObserver> ();

		public abstract int GroupCount { get; }
		public abstract bool HasStableIds { get; }
		public abstract Java.Lang.Object GetChild (int groupPosition, int childPosition);
		public abstract long GetChildId (int groupPosition, int childPosition);
		public abstract View GetChildView (int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent);
		public abstract int GetChildrenCount (int groupPosition);
		public abstract Java.Lang.Object GetGroup (int groupPosition);
		public abstract long GetGroupId (int groupPosition);
		public abstract View GetGroupView (int groupPosition, bool isExpanded, View convertView, ViewGroup parent);
		public abstract bool IsChildSelectable (int groupPosition, int childPosition);

		public virtual void RegisterDataSetObserver (DataSetObserver observer)
		{
			// A repeated or null observer is kept here; Android's observable throws for both.
			observers.Add (observer);
		}

		public virtual void UnregisterDataSetObserver (DataSetObserver observer)
		{
			observers.Remove (observer);
		}

		public virtual void NotifyDataSetChanged ()
		{
			// Registration order here; Android tells the newest observer first.
			foreach (var observer in observers.ToArray ())
				observer.OnChanged ();
		}
	}
}
