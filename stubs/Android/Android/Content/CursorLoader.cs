// Stand-in of the Android platform: android.content.CursorLoader, a loader that queries the content
// resolver of its context.
using Android.Runtime;

namespace Android.Content {

	[Register ("android/content/CursorLoader", DoNotGenerateAcw=true)]
	public class CursorLoader : AsyncTaskLoader {

		readonly Android.Net.Uri uri;
		readonly string[] projection;
		readonly string selection;
		readonly string[] selection_args;
		readonly string sort_order;

		public CursorLoader (Context context, Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
			: base (context)
		{
			this.uri = uri;
			this.projection = projection;
			this.selection = selection;
			selection_args = selectionArgs;
			sort_order = sortOrder;
		}

		public override Java.Lang.Object LoadInBackground ()
		{
			// This only runs the query; Android's CursorLoader also watches the cursor for content
			// changes and loads again, which never happens here.
			return (Java.Lang.Object) Context.ContentResolver.Query (uri, projection, selection, selection_args, sort_order);
		}
	}
}
