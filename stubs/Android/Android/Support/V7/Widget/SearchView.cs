// Stand-in of the Android support library v7 (appcompat): android.support.v7.widget.SearchView. It
// keeps the query, hint, suggestions adapter (its rows a drop-down list) and searchable info; a new query text raises
// QueryTextChange and a submitted one (the query field's search key) QueryTextSubmit.
using System;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Support.V4.Widget;
using Android.Util;
using Android.Widget;

namespace Android.Support.V7.Widget {

	[Register ("android/support/v7/widget/SearchView", DoNotGenerateAcw=true)]
	public class SearchView : LinearLayout {

		string query = "";
		bool iconified = true;
		SearchableInfo searchable;

		public SearchView (Context context)
			: base (context)
		{
			AddChildren (context);
		}

		public SearchView (Context context, IAttributeSet attrs)
			: base (context, attrs)
		{
			AddChildren (context);
		}

		// The library's own children (its abc_search_view layout) under the app's ids for them: the query
		// field, whose text is the query, and the close button.
		void AddChildren (Context context)
		{
			var field = new EditText (context) { Id = context.Resources.GetIdentifier ("search_src_text", "id", context.PackageName) };
			field.TextChanged += (sender, e) => SetQuery (field.Text, false);
			field.ImeOptions = Android.Views.InputMethods.ImeAction.Search;
			field.EditorAction += (sender, e) => SetQuery (field.Text, true);
			AddView (field);
			AddView (new ImageView (context) { Id = context.Resources.GetIdentifier ("search_close_btn", "id", context.PackageName) });
		}

		public event EventHandler<QueryTextChangeEventArgs> QueryTextChange;
		public event EventHandler<QueryTextSubmitEventArgs> QueryTextSubmit;

		public string Query {
			get { return query; }
		}

		public string QueryHint { get; set; }

		public int MaxWidth { get; set; }

		public virtual bool Iconified {
			get { return iconified; }
			set { iconified = value; }
		}

		public virtual CursorAdapter SuggestionsAdapter { get; set; }

		ListView drop_down;

		// The suggestions' drop-down under the query field: a list over the suggestions adapter, shown
		// (the device's screen) while that adapter has rows for a query.
		internal ListView DropDown {
			get {
				if (drop_down == null)
					drop_down = new ListView (Context);
				var rows = drop_down.Adapter as DropDownRows;
				if (rows == null || rows.Suggestions != SuggestionsAdapter)
					drop_down.Adapter = new DropDownRows (SuggestionsAdapter);
				return drop_down;
			}
		}

		// The drop-down's rows: each position keeps its view, which the adapter binds again, as a
		// list recycles them (a row the adapter fills later is still the one shown).
		class DropDownRows : BaseAdapter {

			internal readonly CursorAdapter Suggestions;
			readonly System.Collections.Generic.Dictionary<int, Android.Views.View> views = new System.Collections.Generic.Dictionary<int, Android.Views.View> ();

			public DropDownRows (CursorAdapter suggestions)
			{
				Suggestions = suggestions;
			}

			public override int Count {
				get { return Suggestions.Count; }
			}

			public override Java.Lang.Object GetItem (int position)
			{
				return Suggestions.GetItem (position);
			}

			public override long GetItemId (int position)
			{
				return Suggestions.GetItemId (position);
			}

			public override Android.Views.View GetView (int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
			{
				Android.Views.View view;
				views.TryGetValue (position, out view);
				return views [position] = Suggestions.GetView (position, view, parent);
			}
		}

		internal bool IsShowingSuggestions {
			get { return SuggestionsAdapter != null && query.Length > 0 && SuggestionsAdapter.Count > 0; }
		}

		public virtual void SetIconifiedByDefault (bool iconified)
		{
			this.iconified = iconified;
		}

		public virtual void SetSearchableInfo (SearchableInfo searchable)
		{
			this.searchable = searchable;
		}

		public void SetQuery (string query, bool submit)
		{
			query = query ?? "";
			if (query != this.query) {
				this.query = query;
				var handler = QueryTextChange;
				if (handler != null)
					handler (this, new QueryTextChangeEventArgs (true, query));
			}
			if (submit && query.Trim ().Length > 0) {
				var handler = QueryTextSubmit;
				if (handler != null)
					handler (this, new QueryTextSubmitEventArgs (true, query));
			}
		}

		public class QueryTextChangeEventArgs : EventArgs {

			public QueryTextChangeEventArgs (bool handled, string newText)
			{
				Handled = handled;
				NewText = newText;
			}

			public bool Handled { get; set; }

			public string NewText { get; private set; }
		}

		public class QueryTextSubmitEventArgs : EventArgs {

			public QueryTextSubmitEventArgs (bool handled, string query)
			{
				Handled = handled;
				Query = query;
			}

			public bool Handled { get; set; }

			public string Query { get; private set; }
		}
	}
}
