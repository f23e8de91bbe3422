/*
 * Lists new-release albums for a chosen week scope, with a button that plays a related
 * new-releases station. Load replaces the base list loading: one web call fetches both the station
 * and a page of albums. HandleLoad sets the station and the whole list for a first page, or
 * appends albums for a scroll load. The header's current scope picks the time filter through
 * GetScopeString, and a scope the user picks is remembered in the session. The station button
 * handler is hooked only once a station arrives, and Dispose unhooks it.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NewReleasesPresenter : ListModelScopePresenter<Album, INewReleasesView>
    {
        /// <summary>
        /// Page size for every request; 10 unless the caller passes another value.
        /// </summary>
        protected readonly int count;

        /// <summary>
        /// Set from a first-page response. It keeps the last non-null station when a later first
        /// page has none; in that case the button is disabled.
        /// </summary>
        private Station new_releases_station;

        /// <summary>
        /// Extra field requested with every album page.
        /// </summary>
        private readonly string NEW_RELEASES_EXTRAS = "Album.artistTwitterName";

        public NewReleasesPresenter(INewReleasesView view, int count = 10)
            : base(view, false)
        {
            this.count = count;

            view.HeaderView.Title = Vernacular.Catalog.GetString("New Releases");
            view.SetStationCalloutButtonText(Vernacular.Catalog.GetString("New Music Weekly"), Vernacular.Catalog.GetString("A station featuring this week's new music."));
            // The scope is initialised before Load, because Load reads the header's current scope
            // to choose the time filter.
            InitScope(CurrentScope);
            Load();
        }

        protected override ScopeAction CurrentScope
        {
            get
            {
                // Gives None while the service is unreachable, so the stored scope is not applied
                // offline.
                return Session.IsSelbevioServiceAccessible ? Session.NewReleasesScopeState : ScopeAction.None;
            }
        }

        public override void Dispose()
        {
            View.NewReleasesStationButtonActivated -= view_NewReleasesStationButtonActivated;
            base.Dispose();
        }

        protected override void view_ScopeChanged(ScopeAction scope)
        {
            // None is a NOP
            if (scope != ScopeAction.None)
            {
                // Only real choices are saved, so a None sent while offline does not overwrite the
                // remembered scope.
                Session.NewReleasesScopeState = scope;
            }

            base.view_ScopeChanged(scope);
        }

        protected override Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Album> Load (Syroza.Selbevio.Net.SelbevioResultCallback<Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Album>> callback, int index = 0, bool useCache = false)
        {
            // Don't use this method, since this list requests a station only on the initial request
            return null;
        }

        /// <summary>
        /// Always treated as a first page: no index is passed, and the result resets the station
        /// and the whole list.
        /// </summary>
        protected override void Load ()
        {
            GetNewReleases_Time scope_string = GetScopeString ();
            SelbevioServices.WebService.GetNewReleasesStationAndAlbums (result => {
                    HandleLoad (result, true);
            }, scope_string, count: count, extras: NEW_RELEASES_EXTRAS);
        }

        protected override void view_LoadActivated(object sender, ListLoadType type, int index)
        {
            // Only scroll loads are handled here; every other load type goes to the base class.
            if (type == ListLoadType.ScrollLoad)
            {
                if (this.SupportsScrollLoad)
                {
                    View.SetScrollLoadIndicatorEnabled(true);
                    View.ShowScrollLoadingIndicator = true;
                    GetNewReleases_Time scope_string = GetScopeString();

                    // Passes index + 1 from the view's load event, for example 10 when the view
                    // reports index 9, along with the same page size and extras.
                    SelbevioServices.WebService.GetNewReleasesStationAndAlbums(result =>
                    {
                        HandleLoad(result, false);
                    },
                    scope_string,
                    index + 1,
                    count,
                    NEW_RELEASES_EXTRAS);
                }
            }
            else
            {
                base.view_LoadActivated(sender, type, index);
            }
        }

        protected override void view_ItemActivated(object sender, int index, int section, Album item)
        {
            NavigationManager.Navigate(typeof(ISourceListView), item);
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, Album item, object userData)
        {
            View.ShowSourceMenu(item, index, userData);
        }

        protected override bool SupportsScrollLoad
        {
            get
            {
                return true;
            }
        }

        protected override IList<ScopeAction> Scopes
        {
            get
            {
                return new List<ScopeAction>
                {
                    ScopeAction.Overview,
                    ScopeAction.ThisWeek,
                    ScopeAction.LastWeek,
                    ScopeAction.TwoWeeksAgo
                };
            }
        }

        /// <summary>
        /// Maps the header scope to the request filter. ThisWeek and every other scope, None
        /// included, fall through to Thisweek.
        /// </summary>
        private GetNewReleases_Time GetScopeString()
        {
            switch (View.HeaderView.CurrentScope)
            {
                case ScopeAction.Overview:
                    return GetNewReleases_Time.Overview;

                case ScopeAction.LastWeek:
                    return GetNewReleases_Time.Lastweek;

                case ScopeAction.TwoWeeksAgo:
                    return GetNewReleases_Time.Twoweeks;

                default:
                    return GetNewReleases_Time.Thisweek;
            }
        }

        private void view_NewReleasesStationButtonActivated(object sender, EventArgs e)
        {
            // Plays only while the service is reachable and a station has been received.
            if (Session.IsSelbevioServiceAccessible && new_releases_station != null)
            {
                NavigationManager.Play(new_releases_station.ObjectKey, -1, true);
            }
        }

        /// <summary>
        /// Failed or empty results leave the list unchanged. The view still moves to Loaded and the
        /// scroll indicator is hidden, so after a failure the existing list shows as loaded.
        /// </summary>
        private void HandleLoad(SelbevioResult<NewReleasesStationAndAlbums> result, bool isInitialLoad = false)
        {
            // The web callback can arrive after the page has closed.
            if (Disposed)
            {
                return;
            }

            bool success = result != null && result.Success && result.Result != null;
            if (success)
            {
                NewReleasesStationAndAlbums newReleasesStationAndAlbums = result.Result;

                if (isInitialLoad)
                {
                    // Update station button
                    UpdateStationInfo(newReleasesStationAndAlbums.Station);

                    // Update album list
                    if (newReleasesStationAndAlbums.Albums != null)
                    {
                        SetList(newReleasesStationAndAlbums.Albums);
                    }
                }
                else
                {
                    if (newReleasesStationAndAlbums.Albums != null)
                    {
                        AddRangeToList(newReleasesStationAndAlbums.Albums);
                    }
                }
            }

            View.State = ListViewState.Loaded;
            View.ShowScrollLoadingIndicator = false;
        }

        /// <summary>
        /// A null station disables the button but keeps any earlier station in the field.
        /// </summary>
        private void UpdateStationInfo(Station station)
        {
            if (station != null)
            {
                new_releases_station = station;
                View.EnableNewReleasesStation(true);

                // Unsubscribe to avoid the possibility of having multiple callbacks
                View.NewReleasesStationButtonActivated -= view_NewReleasesStationButtonActivated;
                View.NewReleasesStationButtonActivated += view_NewReleasesStationButtonActivated;
            }
            else
            {
                View.EnableNewReleasesStation(false);
            }
        }
    }
}
