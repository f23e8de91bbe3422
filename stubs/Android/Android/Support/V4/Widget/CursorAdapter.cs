// Stand-in of the Android support library v4: android.support.v4.widget.CursorAdapter, an adapter
// over the rows of a cursor, which needs an "_id" column.
using System;
using Android.Content;
using Android.Database;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace Android.Support.V4.Widget {

	using View = global::Android.Views.View;

	[Register ("android/support/v4/widget/CursorAdapter", DoNotGenerateAcw=true)]
	public abstract class CursorAdapter : BaseAdapter {

		readonly Context context;
		ICursor cursor;
		int row_id_column = -1;

		protected CursorAdapter (Context context, ICursor c)
		{
			this.context = context;
			SwapCursor (c);
		}

		protected CursorAdapter (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual ICursor Cursor {
			get { return cursor; }
		}

		public override int Count {
			get { return cursor != null ? cursor.Count : 0; }
		}

		public override Java.Lang.Object GetItem (int position)
		{
			if (cursor == null)
				return null;
			cursor.MoveToPosition (position);
			return cursor as Java.Lang.Object;
		}

		public override long GetItemId (int position)
		{
			return cursor != null && cursor.MoveToPosition (position) ? cursor.GetLong (row_id_column) : 0;
		}

		public override View GetView (int position, View convertView, ViewGroup parent)
		{
			if (cursor == null)
				throw new Java.Lang.IllegalStateException ("this should only be called when the cursor is valid");
			if (!cursor.MoveToPosition (position))
				throw new Java.Lang.IllegalStateException ("couldn't move cursor to position " + position);
			View v = convertView ?? NewView (context, cursor, parent);
			BindView (v, context, cursor);
			return v;
		}

		public override View GetDropDownView (int position, View convertView, ViewGroup parent)
		{
			if (cursor == null || !cursor.MoveToPosition (position))
				return null;
			View v = convertView ?? NewDropDownView (context, cursor, parent);
			BindView (v, context, cursor);
			return v;
		}

		public abstract View NewView (Context context, ICursor cursor, ViewGroup parent);

		public virtual View NewDropDownView (Context context, ICursor cursor, ViewGroup parent)
		{
			return NewView (context, cursor, parent);
		}

		public abstract void BindView (View view, Context context, ICursor cursor);

		// Gives back the old cursor, unclosed.
		public virtual ICursor SwapCursor (ICursor newCursor)
		{
			if (newCursor == cursor)
				return null;
			var old = cursor;
			cursor = newCursor;
			// Unlike the library, which moves its content and data set observers from the old
			// cursor to the new one here, this stub registers none, so changes inside a cursor are
			// not reported until the next swap.
			if (newCursor != null) {
				row_id_column = newCursor.GetColumnIndexOrThrow ("_id");
				NotifyDataSetChanged ();
			} else {
				row_id_column = -1;
				NotifyDataSetInvalidated ();
			}
			return old;
		}
	}
}
