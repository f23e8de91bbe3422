// Stand-in of the Android platform: android.database.DataSetObserver, told when a data set changes.
using System;
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/DataSetObserver", DoNotGenerateAcw=true)]
	public abstract class DataSetObserver : Java.Lang.Object {

		protected DataSetObserver ()
		{
		}

		protected DataSetObserver (IntPtr javaReference, JniHandleOwnership transfer)
			: base (javaReference, transfer)
		{
		}

		public virtual void OnChanged ()
		{
		}

		public virtual void OnInvalidated ()
		{
		}
	}
}
