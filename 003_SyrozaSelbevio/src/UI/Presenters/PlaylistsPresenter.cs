/*
 * Lists one user's playlists in a paged list switchable between Owned, Collab and Favorites. With
 * no key the user is the current user; otherwise the user is loaded by key and UserLoaded runs
 * from the load callback. The current user's saved scope is restored and written back on scope
 * changes, while other users start on Owned. Each Load fetches count playlists from the given
 * index for the scope's kind.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Hyena.Json;
using Syroza.Selbevio.Data.Models;
using System.Collections.Generic;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Data;
using Syroza.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class PlaylistsPresenter : ListModelScopePresenter<Playlist,IPlaylistsView>
    {
        /// <summary>
        /// Page size for each GetUserPlaylists request; defaults to 10.
        /// </summary>
        protected readonly int count;
        User user;
        
        // If a user's playlist is being shown, this is the same as the ScopeState
        // but for other users, this value will always be ScopeAction.Owned
        ScopeAction current_scope;

        /// <summary>
        /// current_scope is settled before InitScope and Load, since Load picks the playlist kind
        /// from it.
        /// </summary>
        public PlaylistsPresenter(string user_key, IPlaylistsView view, int count = 10) : base (view, false) {
            
            view.HeaderView.Title = Vernacular.Catalog.GetString("Playlists");
            this.count = count;
            
            if(String.IsNullOrEmpty (user_key)) {
                user = Session.CurrentUser;
            } else {
                user = ModelFactory.Load<User>(new TypedObjectKey{Type = "s", Key = user_key }, u => UserLoaded(u));
            }
            
            if(user == Session.CurrentUser){
                current_scope = Session.PlaylistsScopeState;
                // Subscribed and SyncedOnly are not among this screen's three scopes, so a saved
                // value of either falls back to Owned.
                if(current_scope == ScopeAction.Subscribed || current_scope == ScopeAction.SyncedOnly){
                    current_scope = ScopeAction.Owned;
                }
            }else{
                current_scope = ScopeAction.Owned;
            }
            
            // For the current user nothing loads asynchronously, so UserLoaded is called directly
            // here.
            if(String.IsNullOrEmpty (user_key)) {
                UserLoaded(user);
            }
            
            InitScope(CurrentScope);
            Load();
        }
        
        protected override ScopeAction CurrentScope {
            get {
                return current_scope;
            }
        }
        
        /// <summary>
        /// Hooks Changed so any change to the user's playlists reloads the list, then sets header
        /// and menu titles from the user's name, whether the user is the current one, and the
        /// language gender.
        /// </summary>
        void UserLoaded(User user) {
            if (Disposed || user == null) {
                return;
            }
            
            user.Playlists.Changed += playlists_Changed;
            if(View != null)
            {
                View.HeaderView.Title = SelbevioCatalog.GetPlaylistsTitle(user.Name, user == Session.CurrentUser, user.LanguageGender);
                View.SetOwnedMenuTitle(SelbevioCatalog.GetOwnedPlaylistsTitle(user.FirstName, user == Session.CurrentUser, user.LanguageGender));
            }
            
            // This call runs only when View is set, like the guarded block above.
            if(View != null)
                View.SetOwnedMenuTitle(SelbevioCatalog.GetOwnedPlaylistsTitle(user.FirstName, user == Session.CurrentUser, user.LanguageGender));
            
            // The scope button is reset and registered only when the list is on Owned.
            if(View != null && current_scope == ScopeAction.Owned){
                View.HeaderView.ResetScopeButton();
                View.HeaderView.RegisterScopeButton(Scopes, ScopeAction.Owned); 
            }
        }

        void playlists_Changed(object sender, EventArgs e) {
            if (!Disposed) {
                Load();
            }
        }
        
        /// <summary>
        /// Collab and Favorites map to their own kinds, and any other scope requests owned
        /// playlists; isPublished and collaborationMode are requested as extra fields.
        /// </summary>
        protected override ListModel<Playlist> Load(SelbevioResultCallback<ListModel<Playlist>> callback, int index = 0, bool useCache = false)
        {

            GetUserPlaylists_Kind kind = GetUserPlaylists_Kind.Owned;
            if(current_scope == ScopeAction.Collab){
                            kind = GetUserPlaylists_Kind.Collab;
                        }else if(current_scope == ScopeAction.Favorites){
                            kind = GetUserPlaylists_Kind.Favorites;
                        }
            
           return SelbevioServices.WebService.GetUserPlaylists(callback, user, kind, null,index,count, "isPublished,collaborationMode", false);
        }

        /// <summary>
        /// current_scope is updated first, then the base handler runs; only the current user's
        /// non-None choice is saved in the session.
        /// </summary>
        protected override void view_ScopeChanged(ScopeAction scope)
        {
            current_scope = scope;
            if(user == Session.CurrentUser && scope != ScopeAction.None)
            {
                Session.PlaylistsScopeState = scope;
            }
            
            base.view_ScopeChanged(scope);
        }

        override protected void view_ItemActivated(object sender, int index, int section, Playlist playlist)
        {
            NavigationManager.Navigate (playlist);
        }

        override protected void view_ItemActionActivated(object sender, int index, int section, Playlist playlist, object userData) {
            View.ShowSourceMenu(playlist, index, userData);
        }
        
        /// <summary>
        /// A new list of the three scopes is built on each read.
        /// </summary>
        protected override IList<ScopeAction> Scopes {
            get {
                return new List<ScopeAction> {ScopeAction.Owned,ScopeAction.Collab,ScopeAction.Favorites};
            }
        }
        
        protected override bool SupportsOfflineScopes {
            get{ return false; }
        }
        
        private string GetScopeString()
        {
            return SelbevioCatalog.GetScopeActionTitle(View.HeaderView.CurrentScope);
        }

        protected override bool SupportsScrollLoad {
            get {
                return true;
            }
        }
    }
}
