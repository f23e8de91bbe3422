/*
 * Presents the activity stream for one user and switches between a "You" and a "Your network"
 * scope. The constructor resolves the user, sets the header, wires the scope selector and loads.
 * Load replaces the list, and the view's drag and scroll events either refresh it or append the
 * page after last_id. The selected scope lives in Session.ActivityScopeState, so changing it here
 * persists beyond this presenter and triggers a reload.
 */
namespace Syroza.Selbevio.UI.Presenters
{
    using System;
    using System.Collections.Generic;

    using Vernacular;
    using Syroza.Selbevio.Net;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Data.Updates;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.Localization;
    using Syroza.Selbevio.UI.Views;

    public class ActivityStreamPresenter : ListPresenter<Update, IActivityStreamView>
    {
        private readonly User user;
        private long last_id;
        private IList<ScopeAction> activity_scopes;

        public ActivityStreamPresenter (string user_key, IActivityStreamView view) : base (view)
        {
            // An empty or null key means the signed-in user's own stream.
            if (String.IsNullOrEmpty (user_key))
            {
                user = Session.CurrentUser;
            }
            else
            {
                user = ModelFactory.Load<User>(new TypedObjectKey { Key = user_key, Type = "s" });
            }

            // The header includes a first name only when viewing someone else; for the current
            // user the name is empty.
            string userName = !IsCurrentUser && user != null ? user.FirstName : String.Empty;
            string activityTitle = SelbevioCatalog.GetRecentActivityString (userName, user != null ? user.LanguageGender : LanguageGender.Neutral);
            view.HeaderView.Title = activityTitle;
            view.SourceActionActivated += view_SourceActionActivated;
            // Must run before Load. It subscribes to TopLevelScopeChanged, which Dispose removes,
            // and it syncs the selector index to the stored scope.
            InitNetworkScope ();

            Load ();
        }

        string ScopeString {
            // Other users always get the "user" stream. "friends" is requested only for the
            // current user in the YourNetwork scope.
            get { return CurrentActivityScope == ScopeAction.You || !IsCurrentUser? "user" : "friends"; }
        }
        bool IsCurrentUser { get { return user == Session.CurrentUser; } }
        ScopeAction CurrentActivityScope {
            get { return Session.ActivityScopeState; }
            // Writing the scope stores it in Session, moves the view selector to match, then
            // reloads with the new ScopeString.
            set {
                Session.ActivityScopeState = value;
                UpdateNetworkScope ();
                Load ();
            }
        }

        public override void Dispose()
        {
            View.TopLevelScopeChanged -= OnTopLevelScopeChanged;
            View.SourceActionActivated -= view_SourceActionActivated;
            base.Dispose ();
        }

        protected override void Load()
        {
            // The callback below may arrive after disposal, so it checks Disposed before touching
            // the view.
            View.State = ListViewState.Loading;

            //Load the activity stream.
            SelbevioServices.WebService.GetActivityStream(response => {
                if (!Disposed)
                {
                    // On failure the view shows the error state.
                    bool success = response != null && response.Success && response.Result != null;
                    if(success)
                    {
                        SetUpdateSet(response.Result);
                    }
                    else
                    {
                        View.State = ListViewState.Error;
                    }
                } },this.user, ScopeString);


            // The empty-state text is chosen right away, independent of the request's outcome, so
            // it matches the scope in effect when Load was called.
            string empty_title, empty_text;
            if (CurrentActivityScope == ScopeAction.YourNetwork) {
                SelbevioCatalog.GetActivityNetworkEmptyText (out empty_title, out empty_text);
            } else {
                bool is_current_user = user == Session.CurrentUser;
                SelbevioCatalog.GetActivityEmptyText (user != null ? user.Name : null, is_current_user, user != null ? user.LanguageGender : LanguageGender.Neutral, out empty_title, out empty_text);
            }
            View.SetEmptyText (empty_title, empty_text);
        }

        protected override void view_LoadActivated (object sender, ListLoadType type, int index)
        {
            switch (type) {
            case ListLoadType.DragLoad:
            {
                View.ShowDragLoadingIndicator = true;
                // A pull refresh replaces the whole set and resets last_id through SetUpdateSet.
                // On failure the old contents stay and only the indicator is hidden.
                SelbevioServices.WebService.GetActivityStream(callback => {
                    if(!Disposed)
                    {
                        if(callback.Success && callback.Result != null)
                        {
                            SetUpdateSet(callback.Result);
                        }
                        View.ShowDragLoadingIndicator = false;
                    } }, this.user, ScopeString);
                break;
            }
            case ListLoadType.ScrollLoad:
            {
                View.ShowScrollLoadingIndicator = true;
                SelbevioServices.WebService.GetActivityStream(callback => {
                    if(!Disposed)
                    {
                        if(callback.Success && callback.Result != null)
                        {
                            // last_id advances to the end of the appended page so the next scroll
                            // load continues after it.
                            last_id = callback.Result.LastId;
                            View.AddRangeToUpdateSet(callback.Result);
                        }
                        View.ShowScrollLoadingIndicator = false;
                    } }, this.user, ScopeString, this.last_id.ToString());
                break;
            }
            default:
            {
                base.view_LoadActivated (sender, type, index);
                break;
            }
            }
        }

        protected override void view_ItemActivated (object sender, int index, int section, Update item)
        {
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, Update item, object userData)
        {
        }

        void view_SourceActionActivated (Source source, object userData)
        {
            View.ShowSourceMenu (source, 0, userData);
        }

        protected override bool SupportsScrollLoad {
            get { return true; }
        }

        protected override bool SupportsDragLoad {
            get { return true; }
        }

        /// <summary>
        /// Null or erroneous sets map to Error, and an empty Updates array maps to Empty. A
        /// non-null set with no errors but null Updates is reported as still Loading.
        /// </summary>
        ListViewState GetState(UpdateSet update_set)
        {
            if (update_set == null || update_set.HasErrors) {
                return ListViewState.Error;
            }

            if (update_set.Updates != null && update_set.Updates.Length == 0) {
                return ListViewState.Empty;
            }

            if (update_set.Updates != null) {
                return ListViewState.Loaded;
            }

            return ListViewState.Loading;
        }

        void SetUpdateSet(UpdateSet updateSet)
        {
            if (Disposed) {
                return;
            }

            // A null set leaves last_id and the displayed list unchanged, but the state still
            // becomes Error through GetState.
            if (updateSet != null) {
                this.last_id = updateSet.LastId;
                View.SetUpdateSet (updateSet);
            }
            View.State = GetState (updateSet);
        }
        IList<ScopeAction> ActivityScopes {
            get {
                if (activity_scopes == null) {
                    // The order here defines the selector: index 0 is You and index 1 is
                    // YourNetwork. InitNetworkScope's titles and OnTopLevelScopeChanged's
                    // ScopeIndex both rely on it.
                    activity_scopes = new List<ScopeAction> { ScopeAction.You, ScopeAction.YourNetwork };
                }
                return activity_scopes;
            }
        }
        void InitNetworkScope ()
        {
            List<string> items = new List<string> ();
            foreach (ScopeAction act in ActivityScopes) {
                items.Add (SelbevioCatalog.GetActivityScopeTitle (act));
            }

            View.SetShowTopLevelScope (IsCurrentUser);
            View.SetTopLevelScopeTitles (items);
            View.TopLevelScopeChanged += OnTopLevelScopeChanged;
            UpdateNetworkScope ();
        }

        void UpdateNetworkScope ()
        {
            int scope_index = ActivityScopes.IndexOf (CurrentActivityScope);
            // If the stored scope is not in the list, the selector keeps whatever index it had.
            if (scope_index != -1) {
                View.SetTopLevelScopeIndex (scope_index);
            }
        }

        void OnTopLevelScopeChanged (object sender, TopLevelScopeArgs args)
        {
            // Choosing the network scope while following nobody shows a toast instead. Re-syncing
            // the selector moves it back to the stored scope, and nothing reloads.
            if (Session.CurrentUser != null && Session.CurrentUser.FollowingCount == 0 && args.ScopeIndex == 1) {
                ShowFollowPeopleMessage ();
                UpdateNetworkScope ();
                return;
            }

            // Indexes beyond the list are ignored and leave the scope unchanged.
            if (ActivityScopes.Count > args.ScopeIndex) {
                ScopeAction scope = ActivityScopes [args.ScopeIndex];
                CurrentActivityScope = scope;
            }
        }

        void ShowFollowPeopleMessage ()
        {
            string message = Catalog.GetString ("You aren't following anyone yet.");
            message += "\n" + Catalog.GetString ("Follow other listeners to see their activity.");

            DialogManager.ShowToast (ToastType.Error, message, true);
        }
    }
}
