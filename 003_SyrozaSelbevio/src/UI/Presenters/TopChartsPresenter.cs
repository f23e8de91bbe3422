/*
 * Lists top charts for one of four scopes: artists, albums, tracks or playlists. The scope chosen
 * is stored in the session, but only while the service is reachable. The constructor sets the
 * title, applies the current scope, then loads. Each load maps the view's current scope to the
 * chart type string sent to the web service, together with the paging index and the page size.
 */
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TopChartsPresenter : ListModelScopePresenter<ObjectModel, ITopChartsView>
    {
        protected readonly int count;
        
        public TopChartsPresenter(ITopChartsView view, int count = 10) : base(view, false)
        {
            view.HeaderView.Title = "Top Charts".Translate();
            this.count = count;
            
            InitScope (CurrentScope);
            Load();
        }

        /// <summary>
        /// Offline this reports None, whatever scope is saved in the session.
        /// </summary>
        protected override ScopeAction CurrentScope {
            get {
                return Session.IsSelbevioServiceAccessible ? Session.TopChartsScopeState : ScopeAction.None;
            }
        }

        protected override void view_ScopeChanged (ScopeAction scope)
        {
            // None is not saved, so an offline scope reset does not erase the user's saved choice.
            if (scope != ScopeAction.None)
                Session.TopChartsScopeState = scope;

            base.view_ScopeChanged (scope);
        }

        protected override ListModel<ObjectModel> Load(SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
        {
            return SelbevioServices.WebService.GetTopCharts(callback, GetScopeString(), index, count);
        }
        
        protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
        {
            NavigationManager.Navigate (item);
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, ObjectModel item, object userData) {
            View.ShowSourceMenu(item as Source, index, userData);
        }

        protected override bool SupportsScrollLoad { get { return true; } }
        
        protected override IList<ScopeAction> Scopes { 
            // A new list is built on each read, in the order the scopes are offered.
            get { return new List<ScopeAction> () { ScopeAction.Artists, ScopeAction.Albums, ScopeAction.Tracks, ScopeAction.Playlists }; } }
        
        /// <summary>
        /// Reads the scope from the header view, not from the session. Albums, None and any other
        /// value all map to "Album".
        /// </summary>
        private string GetScopeString()
        {
            switch(View.HeaderView.CurrentScope) {
                case ScopeAction.Artists:
                    return "Artist";
                case ScopeAction.Tracks:
                    return "Track";
                case ScopeAction.Playlists:
                    return "Playlist";
                default:
                    return "Album";
            }
        }
    }
}
