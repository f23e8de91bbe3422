// Stand-in of the Android platform: android.database.MatrixCursor, a cursor over rows added to it.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/MatrixCursor", DoNotGenerateAcw=true)]
	public class MatrixCursor : AbstractCursor {

		readonly string[] columns;
		readonly List<object[]> rows = new List<object[]> ();

		public MatrixCursor (string[] columnNames)
		{
			columns = columnNames;
		}

		public override int Count {
			get { return rows.Count; }
		}

		public override string[] GetColumnNames ()
		{
			return columns;
		}

		protected override object Get (int column)
		{
			// Android throws the subclass CursorIndexOutOfBoundsException for these checks and in
			// RowBuilder.Add, so a catch of that subclass misses this stub's exceptions.
			if (column < 0 || column >= columns.Length)
				throw new Java.Lang.IndexOutOfBoundsException ("Requested column: " + column + ", # of columns: " + columns.Length);
			if (Position < 0 || Position >= rows.Count)
				throw new Java.Lang.IndexOutOfBoundsException ("Index " + Position + " requested, with a size of " + rows.Count);
			return rows [Position] [column];
		}

		public virtual RowBuilder NewRow ()
		{
			var row = new object [columns.Length];
			rows.Add (row);
			return new RowBuilder (row);
		}

		[Register ("android/database/MatrixCursor$RowBuilder", DoNotGenerateAcw=true)]
		public class RowBuilder : Java.Lang.Object {

			readonly object[] row;
			int next;

			internal RowBuilder (object[] row)
			{
				this.row = row;
			}

			public virtual RowBuilder Add (object columnValue)
			{
				if (next == row.Length)
					throw new Java.Lang.IndexOutOfBoundsException ("No more columns left.");
				row [next++] = columnValue;
				return this;
			}
		}
	}
}
