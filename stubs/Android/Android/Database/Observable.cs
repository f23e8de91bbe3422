// Stand-in of the Android platform: android.database.Observable, a list of registered observers.
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Database {

	[Register ("android/database/Observable", DoNotGenerateAcw=true)]
	public abstract class Observable : Java.Lang.Object {

		protected readonly List<Java.Lang.Object> observers = new List<Java.Lang.Object> ();

		/// <summary>
		/// Null is added here; Android throws IllegalArgumentException for null in both methods.
		/// </summary>
		public virtual void RegisterObserver (Java.Lang.Object observer)
		{
			lock (observers) {
				if (observers.Contains (observer))
					throw new Java.Lang.IllegalStateException ("Observer " + observer + " is already registered.");
				observers.Add (observer);
			}
		}

		public virtual void UnregisterObserver (Java.Lang.Object observer)
		{
			lock (observers) {
				if (!observers.Remove (observer))
					throw new Java.Lang.IllegalStateException ("Observer " + observer + " was not registered.");
			}
		}
	}
}
