// Stand-in of the Android platform: android.content.Loader, something a LoaderManager loads.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/Loader", DoNotGenerateAcw=true)]
	public class Loader : Java.Lang.Object {

		public Loader (Context context)
		{
			Context = context;
		}

		public virtual Context Context { get; private set; }

		public virtual int Id { get; internal set; }
	}
}
