// Stand-in of the Android platform: android.database.CursorWrapper, a cursor that passes every call
// to the cursor it wraps.
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/CursorWrapper", DoNotGenerateAcw=true)]
	public class CursorWrapper : Java.Lang.Object, ICursor {

		readonly ICursor cursor;

		public CursorWrapper (ICursor cursor)
		{
			this.cursor = cursor;
		}

		public virtual ICursor WrappedCursor {
			get { return cursor; }
		}

		public virtual int Count {
			get { return cursor.Count; }
		}

		public virtual void Close ()
		{
			cursor.Close ();
		}

		public virtual int GetColumnIndex (string columnName)
		{
			return cursor.GetColumnIndex (columnName);
		}

		public virtual int GetColumnIndexOrThrow (string columnName)
		{
			return cursor.GetColumnIndexOrThrow (columnName);
		}

		public virtual int GetInt (int columnIndex)
		{
			return cursor.GetInt (columnIndex);
		}

		public virtual long GetLong (int columnIndex)
		{
			return cursor.GetLong (columnIndex);
		}

		public virtual string GetString (int columnIndex)
		{
			return cursor.GetString (columnIndex);
		}

		public virtual bool MoveToFirst ()
		{
			return cursor.MoveToFirst ();
		}

		public virtual bool MoveToPosition (int position)
		{
			return cursor.MoveToPosition (position);
		}
	}
}
