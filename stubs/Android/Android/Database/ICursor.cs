// Stand-in of the Android platform: android.database.Cursor, rows of columns read one row at a time.
using System;
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/Cursor", "", "Android.Database.ICursorInvoker")]
	public interface ICursor : IJavaObject, IDisposable {

		int Count { get; }
		void Close ();
		int GetColumnIndex (string columnName);
		int GetColumnIndexOrThrow (string columnName);
		int GetInt (int columnIndex);
		long GetLong (int columnIndex);
		string GetString (int columnIndex);
		bool MoveToFirst ();
		bool MoveToPosition (int position);
	}
}
