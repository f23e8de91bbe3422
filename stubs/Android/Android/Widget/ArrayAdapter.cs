// Stand-in of the Android platform: android.widget.ArrayAdapter, a list of items each shown as its text in
// a layout whose root is a TextView, and Xamarin's ArrayAdapter<T>.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace Android.Widget {

	[Register ("android/widget/ArrayAdapter", DoNotGenerateAcw=true)]
	public class ArrayAdapter : BaseAdapter {

		internal readonly List<object> items = new List<object> ();
		readonly Context context;
		readonly int resource;
		int drop_down_resource;

		public ArrayAdapter (Context context, int textViewResourceId)
		{
			this.context = context;
			resource = drop_down_resource = textViewResourceId;
		}

		public virtual Context Context {
			get { return context; }
		}

		public override int Count {
			get { return items.Count; }
		}

		public override Java.Lang.Object GetItem (int position)
		{
			return items [position] as Java.Lang.Object;
		}

		public override long GetItemId (int position)
		{
			return position;
		}

		public virtual void SetDropDownViewResource (int resource)
		{
			drop_down_resource = resource;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			return ViewFor (position, convertView, parent, resource);
		}

		public override View GetDropDownView (int position, View convertView, ViewGroup parent)
		{
			return ViewFor (position, convertView, parent, drop_down_resource);
		}

		View ViewFor (int position, View convertView, ViewGroup parent, int layout)
		{
			// A layout whose root is not a TextView throws InvalidCastException here; Android
			// throws IllegalStateException.
			View view = convertView ?? LayoutInflater.From (context).Inflate (layout, parent, false);
			((TextView) view).Text = Convert.ToString (items [position]);
			return view;
		}
	}

	public class ArrayAdapter<T> : ArrayAdapter {

		public ArrayAdapter (Context context, int textViewResourceId)
			: base (context, textViewResourceId)
		{
		}

		public ArrayAdapter (Context context, int textViewResourceId, T[] objects)
			: base (context, textViewResourceId)
		{
			foreach (T item in objects)
				items.Add (item);
		}

		public new T GetItem (int position)
		{
			return (T) items [position];
		}

		public void Add (T @object)
		{
			items.Add (@object);
			NotifyDataSetChanged ();
		}

		public void Insert (T @object, int index)
		{
			items.Insert (index, @object);
			NotifyDataSetChanged ();
		}
	}
}
