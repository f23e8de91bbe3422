/*
 * Sends a search intent to the search results view, with the query as a navigation extra. Any
 * other intent falls back to the general host's choice of destination.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Activities
{
	/// <summary>
	/// The app's searchable activity: a search intent shows the results for its query.
	/// </summary>
	[Activity (Label = "@string/app_name", ConfigurationChanges = BaseFragmentActivity.ScreenConfigChanges)]
	[IntentFilter (new [] { Intent.ActionSearch })]
	[MetaData ("android.app.searchable", Resource = "@xml/theme_selbevio_search_info")]
	public class SearchResultsActivity : GeneralFragmentActivity
	{
		protected override Type GetIntentDestination (IDictionary<string, string> extras)
		{
			if (Intent == null || Intent.Action != Intent.ActionSearch)
				return base.GetIntentDestination (extras);

			// A search intent without a query string puts null under EXTRAS_QUERY.
			extras [NavigationManager.EXTRAS_QUERY] = Intent.GetStringExtra (SearchManager.Query);
			return typeof (ISearchResultsView);
		}
	}
}
