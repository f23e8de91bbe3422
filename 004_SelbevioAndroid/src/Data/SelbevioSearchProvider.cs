/*
 * Supplies Android search suggestions as a cursor. Query takes the search text from the last path
 * segment of the request URI. It fetches matching objects either from the web service, blocking
 * until that call's callback fires, or from offline synced data, and turns each distinct name into
 * one row of MatrixColumns. GetQueryTypes decides which object kinds the online search asks for,
 * based on the current user. The two image providers at the end register their own authorities
 * over the same SelbevioImagesProvider base, the second running in a separate ":remote" process.
 */
using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Syroza.Android;
using Android.Database;
using Android.Text;
using Syroza.Selbevio.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI;
using System.Collections.Generic;
using Hyena;
using System.Threading;

namespace Selbevio.Android.Data
{
	[ContentProvider (new[] {"com.selbevio.android.ui.SearchSuggestions"}, Exported = true)]
	public class SelbevioSearchProvider : ContentProvider
	{
		private static readonly string AUTHORITY = "com.selbevio.android.ui.SearchSuggestions";
		public static readonly string BASE_DATA_NAME = "source";
		public static readonly global::Android.Net.Uri CONTENT_URI = global::Android.Net.Uri.Parse("content://" + AUTHORITY + "/" + BASE_DATA_NAME);

		// Column order matches the Add calls in Query: row id, main text, secondary text, icon URI
		// string, the main text again as intent extra data, and the object key as intent data id.
		public static readonly string[] MatrixColumns = new string[] { "_id", "suggest_text_1", "suggest_text_2", "suggest_icon_1", "suggest_intent_extra_data", "suggest_intent_data_id" };

		private const string TAG = "SelbevioSearchProvider";

		public override bool OnCreate()
		{
			Log.Info (TAG, "Creating Search Provider");
			return true;
		}

		// Never returns null. An unauthenticated session, an empty query or the literal text
		// "null" give an empty cursor. Any exception while fetching is logged, and whatever rows
		// were already added are returned.
		public override ICursor Query(global::Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
		{
			MatrixCursor cursor = new MatrixCursor(MatrixColumns);
			var query = uri.LastPathSegment;

			try {
				if (!Session.IsAuthenticated || string.IsNullOrEmpty (query) || query == "null") {
					return cursor;
				}
			} catch (NullReferenceException) {
				return cursor;
			}

			// Incremented only when a row is actually added, so ids stay consecutive (0, 1, 2…)
			// even when duplicate names are skipped.
			int id = 0;

			try {
				ListModel<ObjectModel> selbevioObjectList = null;
				if (Session.IsSelbevioServiceAccessible) {
					// Blocks this provider thread until the callback sets the event. The
					// callback's response argument is not used; after the wait, the list returned
					// by the call is what gets checked with IsLoaded.
					var wait = new ManualResetEvent (false);
					selbevioObjectList = SelbevioServices.WebService.SearchSuggestions (response => {
						wait.Set ();
					}, query, GetQueryTypes ());
					wait.WaitOne ();
				} else {
					selbevioObjectList = Session.ObjectModels.Offline.Queries.GetSyncedObjectsForQuery (query);
				}

				if (selbevioObjectList != null && selbevioObjectList.IsLoaded) {
					var androidSession = (AndroidSession)Session.Implementation;
					// Case-insensitive, so if "Blue" and then "BLUE" both come back, only the
					// first produces a row.
					var cache = new HashSet<string> (StringComparer.OrdinalIgnoreCase);
					for (int i = 0; i < selbevioObjectList.Count; i++) {
						var mainText = selbevioObjectList [i].Name;

						string secondaryText = String.Empty;
						// Secondary text depends on the object's runtime type: a Station gives its
						// station type string, a LiveRadioStream gives GetSecondary, and anything
						// else gives GetDisplayTextForClrType.
						var station = selbevioObjectList [i] as Station;
						var liveStream = selbevioObjectList [i] as LiveRadioStream;
						if (station != null) {
							var selbevioStation = (Station)selbevioObjectList [i];
							secondaryText = selbevioStation.GetStationTypeString ();
						} else if (liveStream != null) {
							secondaryText = liveStream.GetSecondary ();	
						} else {
							secondaryText = selbevioObjectList [i].GetDisplayTextForClrType ();
						}

						var dataId = selbevioObjectList [i].ObjectKey.ToString ();

						if (cache.Add (mainText)) {
							cursor.NewRow ()
								.Add (id++)
								.Add (mainText)
								.Add (secondaryText)
								.Add ((selbevioObjectList [i].IconUri).ToString ())
								.Add (mainText)
								.Add (dataId);
						}
					}
				}
			} catch (Exception e) {
				Log.Warning (TAG, e, "Failed to grab suggestions");
			}
			
			return cursor;
		}

		// Seven fixed kinds are always requested; LiveRadioStream is added as an eighth only when
		// a current user exists and has SelbevioLiveAvailable set.
		private string[] GetQueryTypes()
		{
			var types = new List<string> () {"Album", "Artist", "Playlist", "Track", "User", "MusicGenre", "PlaylistStation"}; 

			if (Session.CurrentUser != null && Session.CurrentUser.SelbevioLiveAvailable) {
				types.Add ("LiveRadioStream");
			}

			return types.ToArray ();
		}

		// Reports the search-suggestion directory MIME type for any URI.
		public override string GetType(global::Android.Net.Uri uri)
		{
			return "vnd.android.cursor.dir/vnd.android.search.suggest";
		}

		// The provider is read-only: Insert, Update and Delete all throw
		// UnsupportedOperationException.
		public override global::Android.Net.Uri Insert (global::Android.Net.Uri uri, ContentValues values)
		{
			throw new Java.Lang.UnsupportedOperationException ();
		}

		public override int Update(global::Android.Net.Uri uri, ContentValues values, string selection,	string[] selectionArgs)
		{
			throw new Java.Lang.UnsupportedOperationException ();
		}

		public override int Delete(global::Android.Net.Uri uri, string selection, string[] selectionArgs)
		{
			throw new Java.Lang.UnsupportedOperationException ();
		}
	}

	[ContentProvider (new[] {"com.selbevio.android.ui.Images"}, Exported = true)]
	public class FrontendSelbevioImagesProvider : SelbevioImagesProvider 
	{}

	/// <summary>
	/// Same image provider base as the one above, but under its own authority and in the ":remote"
	/// process.
	/// </summary>
	[ContentProvider (new[] {"com.selbevio.android.ui.Images.BG"}, Process = ":remote", Exported = true)]
	public class BackendSelbevioImagesProvider : SelbevioImagesProvider 
	{}
}
