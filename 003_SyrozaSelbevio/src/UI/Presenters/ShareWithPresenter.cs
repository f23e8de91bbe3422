/*
 * Lists the current user's followers so one can be picked as a share target, loading them in pages
 * of BATCH_SIZE through the base ListModelPresenter. With no search term, Load fetches followers
 * sorted by name and keeps the first page; with a term, it calls the follower search service. Each
 * filter edit updates the empty-state text and the search term, then PerformFilter either filters
 * the cached first page in memory, when the user has at most BATCH_SIZE followers, or reloads
 * through the search API. Picking a row sets View.ShareUser, and row actions are ignored.
 */
using System;

using Vernacular;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters {
    public class ShareWithPresenter : ListModelPresenter<User, ISharingWithView> {
        private string search_term;
        private ListModel<User> first_page_users;
        private const int BATCH_SIZE = 20;

        public ShareWithPresenter(ISharingWithView view) : base(view, false) {
            first_page_users = new ListModel<User> ();
            view.UserFilterEdited += view_UserFilterEdited;
            View.SetEmptyText(EMPTY_STATE_TEXT, null);
            Load();
        }
        private bool IsSearchMode {
            get { return !String.IsNullOrEmpty(search_term); }
        }
        public override void Dispose ()
        {
            View.UserFilterEdited -= view_UserFilterEdited;
            base.Dispose ();
        }

        /// <summary>
        /// index is the start offset handed in by the base class for scroll loading; each call
        /// fetches up to BATCH_SIZE users from there.
        /// </summary>
        protected override ListModel<User> Load(SelbevioResultCallback<ListModel<User>> callback, int index = 0, bool useCache = false)
        {
            if (IsSearchMode) {
                return SelbevioServices.WebService.SearchFollowers(search_term, callback, types: "s", start: index, count: BATCH_SIZE);
            } else {
                var result = SelbevioServices.WebService.GetUserFollowers (callback, (ObjectKey)Session.CurrentUser,
                    start: index,
                    count: BATCH_SIZE,
                    sort: UserFollowers_Sort.Name);

                // cache the first page results for in-memory filtering
                if (index == 0) {
                    first_page_users = result;
                }
                return result;
            }
        }

        protected override void view_ItemActivated(object sender, int index, int section, User user)
        {
            View.ShareUser = user;
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, User item, object userData)
        {
        }
        protected override bool SupportsScrollLoad {
            get { return true; }
        }
        void view_UserFilterEdited (object sender, SearchEventArgs args)
        {
            // A null query is ignored. A whitespace-only query such as "  " is not empty, so it
            // shows "No results" text but trims to an empty term, which IsSearchMode treats as no
            // search.
            if (args != null && args.SearchQuery != null) {
                bool empty_search_query = String.IsNullOrEmpty(args.SearchQuery);
                string empty_state_text = empty_search_query ? EMPTY_STATE_TEXT : EMPTY_FILTER_TEXT;
                View.SetEmptyText(empty_state_text, null);
                search_term = empty_search_query ? String.Empty : args.SearchQuery.Trim();
                PerformFilter();
            }
        }
        void PerformFilter() {
            // do local filter only for #less than 20 followers
            // otherwise use api search
            bool do_local = Session.CurrentUser != null && !(Session.CurrentUser.FollowerCount > BATCH_SIZE);
            if (do_local) {
                PerformInMemoryFilter();
            } else {
                Load();
            }
        }
        void PerformInMemoryFilter() {
            if (first_page_users == null) {
                return;
            }
            // Case-insensitive substring match on DisplayName, so users without one never match;
            // the new list is marked done loading because it is built here rather than fetched.
            if (search_term.Length > 0) {
                var filtered_list = new ListModel<User> ();
                foreach (var user in first_page_users) {
                    if (user.DisplayName != null && user.DisplayName.IndexOf(search_term, StringComparison.OrdinalIgnoreCase) != -1) {
                        filtered_list.Add (user);
                    }
                }
                filtered_list.DoneLoading (success: true);
                SetList (filtered_list);
            } else {
                // An empty term restores the cached first page without a new request.
                SetList (first_page_users);
            }
        }
        private static string EMPTY_STATE_TEXT = Catalog.GetString("You can share with [product_name] users when they follow you.");
        private static string EMPTY_FILTER_TEXT = Catalog.GetString("No results");
    }
}
