// Stand-in of the Android platform: android.widget.BaseAdapter, which tells its observers when its items
// change, and Xamarin's BaseAdapter<T>.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/BaseAdapter", DoNotGenerateAcw=true)]
	public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter {

		readonly List<DataSetObserver> observers = new List<DataSetObserver> ();

		public BaseAdapter ()
		{
		}

		protected BaseAdapter (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public abstract int Count { get; }
		public abstract Java.Lang.Object GetItem (int position);
		public abstract long GetItemId (int position);
		public abstract View GetView (int position, View convertView, ViewGroup parent);

		public virtual bool HasStableIds {
			get { return false; }
		}

		public virtual bool IsEmpty {
			get { return Count == 0; }
		}

		public virtual int ViewTypeCount {
			get { return 1; }
		}

		public virtual int GetItemViewType (int position)
		{
			return 0;
		}

		public virtual bool AreAllItemsEnabled ()
		{
			return true;
		}

		public virtual bool IsEnabled (int position)
		{
			return true;
		}

		public virtual View GetDropDownView (int position, View convertView, ViewGroup parent)
		{
			return GetView (position, convertView, parent);
		}

		public virtual void RegisterDataSetObserver (DataSetObserver observer)
		{
			// Null and repeated observers are accepted here; Android's observable throws for both.
			observers.Add (observer);
		}

		public virtual void UnregisterDataSetObserver (DataSetObserver observer)
		{
			// An observer that was never registered is ignored here; Android throws
			// IllegalStateException.
			observers.Remove (observer);
		}

		public virtual void NotifyDataSetChanged ()
		{
			// Observers are told in registration order here; Android tells the newest first.
			foreach (var observer in observers.ToArray ())
				observer.OnChanged ();
		}

		public virtual void NotifyDataSetInvalidated ()
		{
			foreach (var observer in observers.ToArray ())
				observer.OnInvalidated ();
		}
	}

	// Xamarin's adapter with typed items.
	public abstract class BaseAdapter<T> : BaseAdapter {

		public BaseAdapter ()
		{
		}

		protected BaseAdapter (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public abstract T this [int position] { get; }

		public override Java.Lang.Object GetItem (int position)
		{
			return this [position] as Java.Lang.Object;
		}
	}
}
