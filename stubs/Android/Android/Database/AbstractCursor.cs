// Stand-in of the Android platform: android.database.AbstractCursor, a cursor over rows a subclass
// holds: it keeps the position and finds columns by name.
using System;
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/AbstractCursor", DoNotGenerateAcw=true)]
	public abstract class AbstractCursor : Java.Lang.Object, ICursor {

		int position = -1;

		public abstract int Count { get; }
		public abstract string[] GetColumnNames ();
		protected abstract object Get (int column);

		protected int Position {
			get { return position; }
		}

		// Rows held in memory need no closing.
		public virtual void Close ()
		{
		}

		/// <summary>
		/// Matches the name exactly and case-sensitively, where Android ignores case and drops any
		/// prefix up to the last dot.
		/// </summary>
		public virtual int GetColumnIndex (string columnName)
		{
			return Array.IndexOf (GetColumnNames (), columnName);
		}

		public virtual int GetColumnIndexOrThrow (string columnName)
		{
			int index = GetColumnIndex (columnName);
			if (index < 0)
				throw new Java.Lang.IllegalArgumentException ("column '" + columnName + "' does not exist");
			return index;
		}

		public virtual bool MoveToPosition (int position)
		{
			if (position >= Count) {
				this.position = Count;
				return false;
			}
			if (position < 0) {
				this.position = -1;
				return false;
			}
			this.position = position;
			return true;
		}

		public virtual bool MoveToFirst ()
		{
			return MoveToPosition (0);
		}

		public virtual string GetString (int column)
		{
			object value = Get (column);
			return value == null ? null : Convert.ToString (value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public virtual int GetInt (int column)
		{
			object value = Get (column);
			// Convert.ToInt32 rounds a fraction (3.7 gives 4), where Android's MatrixCursor
			// truncates it (3).
			return value == null ? 0 : Convert.ToInt32 (value, System.Globalization.CultureInfo.InvariantCulture);
		}

		public virtual long GetLong (int column)
		{
			object value = Get (column);
			return value == null ? 0 : Convert.ToInt64 (value, System.Globalization.CultureInfo.InvariantCulture);
		}
	}
}
