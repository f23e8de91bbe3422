// Stand-in of the Android platform: android.database.DataSetObservable, which tells its data set
// observers of a change, the last registered first.
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/DataSetObservable", DoNotGenerateAcw=true)]
	public class DataSetObservable : Observable {

		public virtual void NotifyChanged ()
		{
			lock (observers)
				for (int i = observers.Count - 1; i >= 0; i--)
					((DataSetObserver) observers [i]).OnChanged ();
		}
	}
}
