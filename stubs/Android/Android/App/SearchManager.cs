// Stand-in of the Android platform: android.app.SearchManager, the "search" service. An activity is
// searchable when it carries the "android.app.searchable" meta-data; one that is not searches through
// the activity named by its own or the application's "android.app.default_searchable" meta-data.
using System;
using Android.Content;
using Android.Runtime;

namespace Android.App {

	[Register ("android/app/SearchManager", DoNotGenerateAcw=true)]
	public class SearchManager : Java.Lang.Object {

		public const string Query = "query";
		public const string SuggestColumnIcon1 = "suggest_icon_1";
		public const string SuggestColumnIntentDataId = "suggest_intent_data_id";
		public const string SuggestColumnText1 = "suggest_text_1";
		public const string SuggestColumnText2 = "suggest_text_2";

		readonly Context context;

		internal SearchManager (Context context)
		{
			this.context = context;
		}

		public virtual SearchableInfo GetSearchableInfo (ComponentName componentName)
		{
			Type activity = componentName == null ? null : ActivityThread.FindClass (componentName.ClassName);
			if (activity == null)
				return null;
			if (MetaData (activity, "android.app.searchable") != null)
				return new SearchableInfo (componentName);
			string name = MetaData (activity, "android.app.default_searchable") ?? MetaData (context.ApplicationContext.GetType (), "android.app.default_searchable");
			Type searchable = name == null ? null : ActivityThread.FindClass (name);
			if (searchable == null || MetaData (searchable, "android.app.searchable") == null)
				return null;
			return new SearchableInfo (new ComponentName (context.PackageName, searchable.FullName));
		}

		static string MetaData (Type type, string name)
		{
			foreach (MetaDataAttribute data in Attribute.GetCustomAttributes (type, typeof (MetaDataAttribute), false))
				if (data.Name == name)
					return data.Value ?? data.Resource;
			return null;
		}
	}
}
