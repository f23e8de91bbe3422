/*
 * Shows the trending (heavy rotation) list under two independent selections. One is a content
 * scope (albums, tracks, artists, playlists or stations) kept in Session.PopularScopeState. The
 * other is a follow scope (everyone or people you follow) kept in Session.PopularFollowScopeState
 * and shown as the view's top-level scope. Load combines both into one GetHeavyRotation request
 * with type-specific extras. Changing either selection writes it to the session and reloads; a
 * change in the current user's following count also reloads.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Hyena;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Hyena.Net;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI.Views;
using Hyena.Json;
using System.Collections.Generic;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Data;
using Syroza.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class PopularPresenter : ListModelScopePresenter<ObjectModel,IPopularView>
    {
        /// <summary>
        /// RequestCount is set before the first Load, which uses it as page size; the user's
        /// PropertyChanged hook added here is removed in Dispose.
        /// </summary>
        public PopularPresenter (IPopularView view, int requestCount, bool useCache = false) : base (view, useCache)
        {
            RequestCount = requestCount;
            
            InitFollowScope ();

            User user = Session.CurrentUser;
            if (user != null)
            {
                user.PropertyChanged += OnUserPropertyChanged;
            }
            
            view.HeaderView.Title = Vernacular.Catalog.GetString("Trending");
            InitScope(CurrentScope);
            
            Load ();
        }
        
        /// <summary>
        /// Setting it persists the value, moves the view's selector to match and reloads the list.
        /// </summary>
        FollowScope CurrentFollowScope {
            get  {
                return Session.PopularFollowScopeState;
            }
            set {
                Session.PopularFollowScopeState = value;
                UpdateFollowScope ();
                Load ();
            }
        }

        /// <summary>
        /// The current user's key only when filtering to followed people; ObjectKey.Empty
        /// otherwise.
        /// </summary>
        ObjectKey UserKey {
            get {
                return CurrentFollowScope == FollowScope.PeopleYouFollow ? Session.CurrentUser : ObjectKey.Empty;
            }
        }

        int RequestCount { get; set; }
        
        /// <summary>
        /// Extra fields per content scope: Stations request their artists field with the extras
        /// "-*", type, key and name; Artists request album count and Twitter name; Albums request
        /// the artist's Twitter name; any other scope, None included, sends an empty array.
        /// </summary>
        JsonArray RequestExtras{
            get{
                
                if(CurrentScope == ScopeAction.Stations)
                {
                    var json = new JsonObject(new Dictionary<string, object>{{"field","artists"},
                        {"extras",new List<string>{"-*","type","key","name"}}});
                    var list = new JsonArray();
                    list.Add(json);
                    return list;
                } else if(CurrentScope == ScopeAction.Artists){
                    var list = new JsonArray();
                    list.Add("Artist.albumCount");
                    list.Add("Artist.twitterName");  
                    return list;
                } else if(CurrentScope == ScopeAction.Albums){
                    var list = new JsonArray();
                    list.Add("Album.artistTwitterName");
                    return list;
                } else {
                    return new JsonArray();
                }
            }
        }
        
        public override void Dispose ()
        {
            User user = Session.CurrentUser;
            if (user != null)
            {
                user.PropertyChanged -= OnUserPropertyChanged;
            }
            
            View.TopLevelScopeChanged -= view_TopLevelScopeChanged;
            
            base.Dispose ();
        }
        
        protected override bool SupportsDragLoad {
            get {
                return true;
            }
        }
        
        protected override bool SupportsScrollLoad{
            get{
                return true;
            }
        }
        
        override protected void view_ItemActivated(object sender, int index, int section, ObjectModel item)
        {
            NavigationManager.Navigate (item);
        }
        
        override protected  void view_ItemActionActivated(object sender, int index, int section, ObjectModel item, object userData)
        {
            View.ShowSourceMenu (item as Source, index,userData);
        }
        
        /// <summary>
        /// followingOnly and UserKey both come from the follow scope, so for Everyone the request
        /// carries ObjectKey.Empty and false.
        /// </summary>
        protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index  = 0, bool useCache = false)
        {
            bool followingOnly = CurrentFollowScope == FollowScope.PeopleYouFollow;
            
            return SelbevioServices.WebService.GetHeavyRotation (callback, UserKey, HeavyRotationType,
                followingOnly, null, index, RequestCount, RequestExtras, useCache);
        }

        /// <summary>
        /// None whenever the service is unreachable; HeavyRotationType then falls back to Albums
        /// and RequestExtras to an empty array.
        /// </summary>
        protected override ScopeAction CurrentScope {
            get {
                return Session.IsSelbevioServiceAccessible ? Session.PopularScopeState : ScopeAction.None;
            }
        }
        
        protected override IList<ScopeAction> Scopes {
            get {
                return new List<ScopeAction> {ScopeAction.Albums,ScopeAction.Tracks,ScopeAction.Artists,ScopeAction.Playlists,ScopeAction.Stations};
            }
        }
        /// <summary>
        /// A None scope is not saved; the follow selector is re-synced before the base handler
        /// runs.
        /// </summary>
        protected override void view_ScopeChanged (ScopeAction scope)
        {
            if (scope != ScopeAction.None)
            {
                Session.PopularScopeState = scope;
            }
            UpdateFollowScope ();
            base.view_ScopeChanged (scope);
        }
        /// <summary>
        /// Built once on first use; the view's top-level index maps into this order, so index 1 is
        /// PeopleYouFollow.
        /// </summary>
        IList <FollowScope> FollowScopes {
            get {
                if (follow_scopes == null)
                {
                    follow_scopes = new List<FollowScope>
                    {
                        FollowScope.Everyone,
                        FollowScope.PeopleYouFollow
                    };
                }
                return follow_scopes;
            }
        }
        IList <FollowScope> follow_scopes;
        
        /// <summary>
        /// Fills the view's top-level selector with one localized title per follow scope, in
        /// FollowScopes order, then subscribes and selects the stored scope.
        /// </summary>
        void InitFollowScope ()
        {
            var scope_titles = new List <string> ();
            foreach (var scope in FollowScopes)
            {
                scope_titles.Add (SelbevioCatalog.GetFollowScopeTitle (scope));
            }
            
            View.SetTopLevelScopeTitles (scope_titles);
            View.TopLevelScopeChanged += view_TopLevelScopeChanged;
            UpdateFollowScope ();
        }
        
        void UpdateFollowScope ()
        {
            // IndexOf gives -1 for a value not in FollowScopes, and the view selection is then
            // left as it is.
            int index = FollowScopes.IndexOf (CurrentFollowScope);
            if (index != -1)
            {
                View.SetTopLevelScopeIndex (index);
            }
        }

        GetHeavyRotation_Type HeavyRotationType {
            get {
                switch(CurrentScope)
                {
                    case ScopeAction.Albums: return GetHeavyRotation_Type.Albums;
                    case ScopeAction.Tracks: return GetHeavyRotation_Type.Tracks;
                    case ScopeAction.Artists: return GetHeavyRotation_Type.Artists;
                    case ScopeAction.Playlists: return GetHeavyRotation_Type.Playlists;
                    case ScopeAction.Stations: return GetHeavyRotation_Type.Stations;
                    default: return GetHeavyRotation_Type.Albums;
                }
            }
        }
        
        /// <summary>
        /// Only a FollowingCount change reloads; other property changes are ignored.
        /// </summary>
        void OnUserPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Disposed)
            {
                return;
            }
            
            if (e.PropertyName == "FollowingCount")
            {
                Reload ();
            }
        }
        
        /// <summary>
        /// With a following count of 0, choosing index 1 shows the message and resets the selector
        /// to the stored scope without reloading; with FollowingCount 3 and index 1,
        /// CurrentFollowScope becomes PeopleYouFollow and the list reloads. Indexes past the list
        /// are ignored.
        /// </summary>
        void view_TopLevelScopeChanged (object sender, TopLevelScopeArgs args)
        {
            if(Session.CurrentUser.FollowingCount == 0 && args.ScopeIndex == 1)
            {
                ShowFollowPeopleMessage();
                UpdateFollowScope();
                return;
            }
            
            if (args.ScopeIndex < FollowScopes.Count)
            {
                var follow_scope = FollowScopes [args.ScopeIndex];
                CurrentFollowScope = follow_scope;
            }
        }
        
        /// <summary>
        /// The two localized sentences are joined by a newline into one error toast.
        /// </summary>
        void ShowFollowPeopleMessage()
        {
            string message = Vernacular.Catalog.GetString("You aren't following anyone yet.")+"\n";
            message += Vernacular.Catalog.GetString("Follow other listeners to discover the music they're playing.");
            
            
            DialogManager.ShowToast(ToastType.Error,message,true);
        }
    }
    
    
}
