// Stand-in of the Android platform: android.app.LoaderManager, an activity's loaders by id. A load
// runs on a pool thread and its result reaches the callbacks on the main looper, unless the loader
// was replaced or its activity destroyed meanwhile.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/LoaderManager", DoNotGenerateAcw=true)]
	public class LoaderManager : Java.Lang.Object {

		class Record {
			public Loader Loader;
			public ILoaderCallbacks Callbacks;
			public bool HasData;
			public Java.Lang.Object Data;
		}

		readonly Dictionary<int, Record> loaders = new Dictionary<int, Record> ();

		internal LoaderManager ()
		{
		}

		// An existing loader is kept (its last result is delivered again); otherwise one is made and started.
		public virtual Loader InitLoader (int id, Bundle args, ILoaderCallbacks callback)
		{
			Record record;
			lock (loaders) {
				if (!loaders.TryGetValue (id, out record))
					return Start (id, args, callback);
				record.Callbacks = callback;
			}
			if (record.HasData)
				new Handler (Looper.MainLooper).Post (() => Deliver (id, record));
			return record.Loader;
		}

		public virtual Loader RestartLoader (int id, Bundle args, ILoaderCallbacks callback)
		{
			lock (loaders)
				return Start (id, args, callback);
		}

		Loader Start (int id, Bundle args, ILoaderCallbacks callback)
		{
			var record = new Record { Loader = callback.OnCreateLoader (id, args), Callbacks = callback };
			record.Loader.Id = id;
			loaders [id] = record;
			var async = record.Loader as AsyncTaskLoader;
			if (async != null) {
				Task.Run (() => {
					record.Data = async.LoadInBackground ();
					record.HasData = true;
					new Handler (Looper.MainLooper).Post (() => Deliver (id, record));
				});
			}
			return record.Loader;
		}

		// The activity is destroyed: as on Android, its loaders' results are dropped.
		internal void Destroy ()
		{
			lock (loaders)
				loaders.Clear ();
		}

		void Deliver (int id, Record record)
		{
			lock (loaders) {
				Record current;
				if (!loaders.TryGetValue (id, out current) || current != record)
					return;
			}
			record.Callbacks.OnLoadFinished (record.Loader, record.Data);
		}

		[Register ("android/app/LoaderManager$LoaderCallbacks", "", "Android.App.LoaderManager/ILoaderCallbacksInvoker")]
		public interface ILoaderCallbacks : IJavaObject {

			Loader OnCreateLoader (int id, Bundle args);
			void OnLoadFinished (Loader loader, Java.Lang.Object data);
			void OnLoaderReset (Loader loader);
		}
	}
}
