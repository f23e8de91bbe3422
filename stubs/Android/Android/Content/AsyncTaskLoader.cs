// Stand-in of the Android platform: android.content.AsyncTaskLoader, a loader whose work runs off the
// main thread (the LoaderManager runs LoadInBackground on a pool thread).
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/AsyncTaskLoader", DoNotGenerateAcw=true)]
	public abstract class AsyncTaskLoader : Loader {

		protected AsyncTaskLoader (Context context)
			: base (context)
		{
		}

		public abstract Java.Lang.Object LoadInBackground ();
	}
}
