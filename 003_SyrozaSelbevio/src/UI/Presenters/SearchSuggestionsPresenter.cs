/*
 * Fetches search suggestions from the web service as the view's text changes and pushes them to
 * the view. Repeated or whitespace-only text is handled without a request, and a response is shown
 * only if the presenter is alive and the view's text still equals the query that produced it, so
 * late responses for older text are dropped. Cancel, suggestion-click and page-load events from
 * the view are forwarded as search metrics through the static helpers, which other code can also
 * call directly.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SearchSuggestionsPresenter : Presenter<ISearchSuggestionsView>
	{
		public const string TAG = "SearchSuggestionsPresenter";

        /// <summary>
        /// When false, an empty successful result leaves the previous suggestions on screen.
        /// </summary>
        private readonly bool always_deliver_results;
        private string []additional_extras;
		/// <summary>
		/// Holds the last trimmed text handled, so an unchanged trimmed text (for example, only
		/// trailing spaces added) sends no new request.
		/// </summary>
		private string last_suggestion_query;
        
		/// <summary>
		/// Initializes a new instance of the <see cref="Syroza.Selbevio.UI.Presenters.SearchSuggestionsPresenter"/> class.
		/// </summary>
		/// <param name="view">View.</param>
		/// <param name="resultTypes">Result types.</param>
		/// <param name="alwaysDeliverResults">If <c>true</c>, then always deliver results, even if we don't have any for the current query.</param>
		public SearchSuggestionsPresenter (ISearchSuggestionsView view, string[] resultTypes, bool alwaysDeliverResults = false, string[] additionalExtras = null) : base (view, null)
		{
			this.ResultTypes = resultTypes;
			this.always_deliver_results = alwaysDeliverResults;
            this.additional_extras = additionalExtras;
			
			view.TextChanged += view_TextChanged;
            view.SearchCanceled += view_SearchCanceled;
            view.SuggestionClicked += view_SuggestionClicked;
            view.SearchPageLoad += view_SearchPageLoad;
            
		}

		/// <summary>
		/// The default types are built when the presenter is constructed, so LiveRadioStream
		/// depends on the user signed in at that moment.
		/// </summary>
		public SearchSuggestionsPresenter (ISearchSuggestionsView view) : this (view, GetSearchSuggestions())
		{
		}


		static string[] GetSearchSuggestions(){

            var types = new List<string>
                {
                    "Artist",
                    "Album",
                    "Track",
                    "MusicGenre",
                    "PlaylistStation"
                };
            if (Session.CurrentUser != null && Session.CurrentUser.SelbevioLiveAvailable)
                types.Add ("LiveRadioStream");
            return types.ToArray ();
		}
        
		public string[] ResultTypes { get; private set; }

		void view_TextChanged (object sender, SearchEventArgs e)
		{
			var query = View.Text.Trim ();

			if (query == last_suggestion_query) {
				return;
			}

			// Blank text clears the suggestions at once and is still recorded, so the next
			// non-blank text is compared against it.
			if (StringUtil.IsNullOrWhiteSpace (query)) {
				last_suggestion_query = query;
				View.SetSuggestions (new ListModel<ObjectModel>());
				return;
			}

			last_suggestion_query = query;
			// With additional extras {"x","y"} and a non-station view, this gives "x,y," with a
			// trailing comma; a station view gives "x,y,tasteProfileKey".
			var extras = View is IStationsView ? "tasteProfileKey" : string.Empty;
		    if (additional_extras != null)
		        extras = string.Join(",", additional_extras) + "," + extras;

			SelbevioServices.WebService.SearchSuggestions (new SelbevioResultCallback<ListModel<ObjectModel>> (response => {

				if (Disposed || View == null) {
					return;
				}

                // Read again when the response arrives, because the user may have kept typing
                // since the request was sent.
                var queryString = View.Text.Trim();

				if (response != null && response.Success && response.Result != null) {
					
					if (response.Result.Count > 0 || always_deliver_results) {
					    if (queryString == query) {
							View.SetSuggestions (response.Result);
						}
					}

				}

			}), query, ResultTypes, extras:extras);
		}

        void view_SearchCanceled (object sender, SearchEventArgs e)
        {
            SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType.SearchAbort, 
                e.SearchLocation, e.SearchQuery);
        }

        void view_SuggestionClicked (object sender, SearchSuggestionsEventArgs e){
            SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType.SearchSuggestionClick, 
                e.SearchLocation, e.SearchQuery, e.SuggestionSourceClicked, e.SuggestionPosition);
        }
       
        void view_SearchPageLoad (object sender, SearchEventArgs e){
            SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType.SearchPageLoad, 
                e.SearchLocation, e.SearchQuery);
        }

		public override void Dispose ()
		{
			View.TextChanged -= view_TextChanged;
			View.SearchCanceled -= view_SearchCanceled;
			View.SuggestionClicked -= view_SuggestionClicked;
			View.SearchPageLoad -= view_SearchPageLoad;

			base.Dispose ();
		}

        /// <summary>
        /// No-op when Session.Metrics is null. A null query is sent as an empty string, and the
        /// object fields are added only when a suggestion is given, with position defaulting to 0.
        /// </summary>
        public static void SendSegmentIOSearchSuggestionMetrics(SegmentIOEventType eventType,
            string searchLocation, string query, ObjectModel suggestion = null, int position = 0,
            string originatingUI = null)
        {
            Hyena.Log.Info(TAG, "SendSegmentIOSearchMetrics method was called");
            if (Session.Metrics != null)
            {
                var dict = new Dictionary<string, object>();
                dict.Add("searchKeyword", query ?? string.Empty);
                dict.Add("searchLocation", searchLocation);
                if (suggestion != null)
                {
                    Hyena.Log.Info(TAG, "SendSegmentIOSearchMetrics, suggestion is not null");
                    dict.Add("objectKey", suggestion.ObjectKey.ToString());
                    dict.Add("objectName", suggestion.Name);
                    dict.Add("objectTypeName", suggestion.GetType().Name);
                    dict.Add("resultPosition", position);
                    dict.Add("originatingUI", originatingUI ?? string.Empty);
                }
                Session.Metrics.SendSegmentEvent(eventType, dict);
            }
        }
        /// <summary>
        /// Sends an event only when originatingUI is non-null, with that value as the only entry; a
        /// null value sends nothing.
        /// </summary>
        public static void SendSegmentIOSearchClickedMetrics(SegmentIOEventType eventType,
            string originatingUI)
        {
            Hyena.Log.Info(TAG, "SendSegmentIOSearchMetrics method was called");
            if (Session.Metrics != null)
            {
                var dict = new Dictionary<string, object>();
                if (originatingUI != null)
                {
                    Hyena.Log.Info(TAG, "SendSegmentIOSearchMetrics, originatingUI is not null");
                    dict.Add("originatingUI", originatingUI ?? string.Empty);
                    Session.Metrics.SendSegmentEvent(eventType, dict);
                }
            }

        }
	}
}
