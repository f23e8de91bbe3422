/*
 * Binds search-suggestion cursor rows to ListItemView rows and turns row and play-button clicks
 * into events that carry the suggestion's cursor position. NewView creates a row and subscribes to
 * its clicks once. BindView reads the suggestion columns, stores the row's _id in a
 * ListItemPositionInfo tag and requests the matching Source by key, filling in the image, text and
 * playability in the callback. The click handlers read the position back from that tag, so a row's
 * tag must hold a ListItemPositionInfo by the time it is clicked.
 */
using System;

using Android.App;
using Android.Content;
using Android.Database;
using Android.Views;
using Android.Support.V4.Widget;

using Syroza.Data;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

using Util;

namespace Selbevio.Android.UI.Adapters
{
	public class SuggestionCursorAdapter : CursorAdapter
	{
		public const string TAG = "SuggestionCursorAdapter";

		public event EventHandler<EventArgs<int>> SuggestionClicked;
		public event EventHandler<EventArgs<int>> PlayClicked;

		public SuggestionCursorAdapter(Context context, ICursor c) : base(context, c) {}
			
		#region Overrides / Supverrides

		public override void BindView(View view, Context context, ICursor cursor)
		{
			var list_item = (ListItemView)view;

			var name = cursor.GetString(cursor.GetColumnIndex(SearchManager.SuggestColumnText1));
			var type = cursor.GetString(cursor.GetColumnIndex(SearchManager.SuggestColumnText2));
			var icon = cursor.GetString(cursor.GetColumnIndex(SearchManager.SuggestColumnIcon1));
			var id = cursor.GetString(cursor.GetColumnIndex(SearchManager.SuggestColumnIntentDataId));
			//We need suggestion's position in cursor.  This will allow the fragment to set the offset for the new queryresult
			var position = cursor.GetInt(cursor.GetColumnIndex("_id"));
			// A recycled row keeps its tag object and only has its position updated; a new row
			// gets a fresh ListItemPositionInfo built from the _id.
			var pos_info_obj = view.Tag as ListItemPositionInfo;
			if (pos_info_obj != null) {
				pos_info_obj.PositionInList = position;
			}
			else {
				pos_info_obj = new ListItemPositionInfo (position, -1, 0);
			}
			view.Tag = pos_info_obj;

			// The source key comes from the intent-data id column of the suggestion row.
			var key = new ObjectKey(id);
			// The callback captures the column values read above. It handles a null source by
			// still setting the image and text but marking the row not playable.
			Action<Source> set_view_action = (Source source) =>
			{
					if (!string.IsNullOrEmpty(icon))
						list_item.SetImageUri(new Uri(icon));    

				list_item.SetSource ( source, null, false );

				if(!string.IsNullOrEmpty(name))
					list_item.SetText(name, type, null);

				if ( source != null)	
					list_item.SetPlayable ( source.IsPlayableFromSearch () );
				else
					list_item.SetPlayable ( false );
	
				list_item.ShowExplicitLabel ( false );
				// Cleared on every bind because rows are reused.
				list_item.ImageView.SetBackgroundDrawable(null);
			};
				Session.ObjectModels.GetSource<Source>(key, set_view_action, true);
			
		}

	        /// <summary>
	        /// Handlers are attached here, once per created view rather than in BindView, so
	        /// recycled rows do not collect duplicate subscriptions.
	        /// </summary>
	        public override View NewView(Context context, ICursor cursor, ViewGroup parent)
        {
	     	var list_item = new ListItemView(context);
	    	list_item.PlayButtonClick += OnPlayClicked;
		list_item.Click += OnSuggestionClicked;
		    
		return list_item;
        }
	        
		/// <summary>
		/// Drop-down rows get no click handlers, so they raise neither event.
		/// </summary>
		public override View NewDropDownView (Context context, ICursor cursor, ViewGroup parent)
		{
			return new ListItemView (context);
		}

		#endregion

		void OnPlayClicked(object sender, EventArgs e)
		{
			// The event is copied to a local before the null check. The position comes from the
			// tag written in BindView; for example, a row bound with _id 3 raises PlayClicked with
			// 3.
			var handler = PlayClicked;
			if (handler != null)
			{
				var item = (ListItemView)sender;
				if (item != null) {
					var pos_info_obj = (ListItemPositionInfo)item.Tag;
					int pos = pos_info_obj.PositionInList;
					handler(this, new EventArgs<int>(pos));
				}
			}
		}
		void OnSuggestionClicked(object sender, EventArgs args)
		{
			// Same pattern as OnPlayClicked, but for a click on the whole row.
			var handler = SuggestionClicked;
			if (handler != null)
			{
				var item = (ListItemView)sender;
				if (item != null) {
					var pos_info_obj = (ListItemPositionInfo)item.Tag;
					int pos = pos_info_obj.PositionInList;
					handler(this, new EventArgs<int>(pos));
				}
			}
		}


	}
}
