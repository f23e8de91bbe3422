/*
 * Presents a paged list of stations, filtered by scope. The constructor sets the title, resets the
 * remembered scope to the user's own stations, initializes the scope and loads the first page.
 * Each page load reads Session.StationsScopeState and sends the own-stations request, the people
 * request or a genre request, asking for count items from the given index. When a type and key are
 * passed, that station is fetched and its source menu opened on the main thread. Dispose clears
 * the cached responses of all three list requests.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class StationsPresenter : ListModelScopePresenter<ObjectModel, IStationsView>
    {
        private const string TAG = "StationsPresenter";

        /// <summary>
        /// Page size for every list request; it defaults to 10.
        /// </summary>
        private readonly int count;
        
        public StationsPresenter (IStationsView view, int count = 10, String type = null, String key = null)
            : base (view, true)
        {
            this.count = count;

            Type = type;
            Key = key;

            view.HeaderView.Title = Vernacular.Catalog.GetString("Stations");
            // Reset on each construction, so a new list opens on the user's own stations whenever
            // the service is accessible.
            Session.StationsScopeState = ScopeAction.StationsYourStations;

            InitScope(CurrentScope);
            Load();

            if (!String.IsNullOrEmpty(Type) && !String.IsNullOrEmpty(Key)) {
                // Queued on the main thread instead of run inline, after the first page load has
                // started.
                Hyena.ThreadAssist.ProxyToMainAlways(ShowSourceMenu);
            }
        }

        /// <summary>
        /// None while the service is not accessible, whatever scope is remembered.
        /// </summary>
        protected override ScopeAction CurrentScope {
            get {
                return Session.IsSelbevioServiceAccessible
                ? Session.StationsScopeState
                : ScopeAction.None;
            }
        }

        /// <summary>
        /// The default station extras joined into one comma-separated string for the list requests.
        /// ShowSourceMenu splits it back into a list.
        /// </summary>
        private static string StationRequestExtras {
            get {
                return String.Join (",", SelbevioService.StationRequestExtras);
            }
        }

        private string Type { get; set; }
        private string Key { get; set; }

        /// <summary>
        /// Removes cached responses stored under the three list request names, so a later presenter
        /// is not served these pages.
        /// </summary>
        public override void Dispose ()
        {
            SelbevioServices.WebService.RemoveCacheItems ("getStations");
            SelbevioServices.WebService.RemoveCacheItems ("getFriendAndTastemakerStations");
            SelbevioServices.WebService.RemoveCacheItems ("getGenreStations");

            base.Dispose ();
        }

        /// <summary>
        /// None is never stored, so the remembered scope survives a change to None.
        /// </summary>
        protected override void view_ScopeChanged (ScopeAction scope)
        {
            if (scope != ScopeAction.None) {
                Session.StationsScopeState = scope;
            }
            
            base.view_ScopeChanged (scope);
        }

        /// <summary>
        /// Any scope other than the two named ones is treated as a genre and mapped to its server
        /// string. index and count select the page.
        /// </summary>
        protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, Boolean useCache = false)
        {
            if (Session.StationsScopeState == ScopeAction.StationsYourStations) {
                return SelbevioServices.WebService.GetStations (callback, index, count, StationRequestExtras, useCache);
            } else if (Session.StationsScopeState == ScopeAction.StationsPeople) {
                return SelbevioServices.WebService.GetFriendAndTastemakerStations (callback, index, count, StationRequestExtras, useCache);
            } else {
                return SelbevioServices.WebService.GetGenreStations (callback, GetServerGenreString (Session.StationsScopeState), index, count, StationRequestExtras, useCache);
            }
        }

        protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
        {
            NavigationManager.Navigate (item);
        }

        protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
        {
            View.ShowSourceMenu (item as Source, index, userData);
        }

        protected override Boolean SupportsScrollLoad {
            get {
                return true;
            }
        }

        protected override IList<ScopeAction> Scopes {
            get {
                return new List<ScopeAction> {
                    ScopeAction.StationsYourStations,
                    ScopeAction.StationsPeople,
                    ScopeAction.StationsAlternative,
                    ScopeAction.StationsBlues,
                    ScopeAction.StationsChristianGospel,
                    ScopeAction.StationsClassical,
                    ScopeAction.StationsCountry,
                    ScopeAction.StationsDance,
                    ScopeAction.StationsElectronic,
                    ScopeAction.StationsHipHop,
                    ScopeAction.StationsIndie,
                    ScopeAction.StationsJazz,
                    ScopeAction.StationsLatin,
                    ScopeAction.StationsPop,
                    ScopeAction.StationsRandB,
                    ScopeAction.StationsReggae,
                    ScopeAction.StationsRock,
                    ScopeAction.StationsSongwritersFolk,
                    ScopeAction.StationsWorld,
                    ScopeAction.StationsMore
                };
            }
        }

        /// <summary>
        /// Maps a scope to the genre string the genre request sends. A scope with no case logs a
        /// warning and yields an empty string.
        /// </summary>
        private String GetServerGenreString(ScopeAction scope)
        {
            switch (scope) {
            case ScopeAction.StationsYourStations:
                return "Your Stations";
            case ScopeAction.StationsAlternative:
                return "Alternative";
            case ScopeAction.StationsBlues:
                return "Blues";
            case ScopeAction.StationsChristianGospel:
                return "Christian_Gospel";
            case ScopeAction.StationsClassical:
                return "Classical";
            case ScopeAction.StationsCountry:
                return "Country";
            case ScopeAction.StationsDance:
                return "Dance";
            case ScopeAction.StationsElectronic:
                return "Electronic";
            case ScopeAction.StationsHipHop:
                return "Hip_Hop";
            case ScopeAction.StationsIndie:
                return "Indie";
            case ScopeAction.StationsJazz:
                return "Jazz";
            case ScopeAction.StationsLatin:
                return "Latin";
            case ScopeAction.StationsMore:
                return "More";
            case ScopeAction.StationsPop:
                return "Pop";
            case ScopeAction.StationsRandB:
                return "R_and_B";
            case ScopeAction.StationsReggae:
                return "Reggae";
            case ScopeAction.StationsRock:
                return "Rock";
            case ScopeAction.StationsSongwritersFolk:
                return "Songwriters_Folk";
            case ScopeAction.StationsWorld:
                return "World";
            case ScopeAction.StationsHoliday:
                return "Holiday";
            default:
                Hyena.Log.Warning(TAG, "GetServerGenreString - unknown genre");
                return String.Empty;
            }
        }

        /// <summary>
        /// Builds the key from the constructor's type and key and fetches the station with the
        /// list's extras. The menu opens at index 0 only if the presenter is still alive and the
        /// fetch returned a station.
        /// </summary>
        private void ShowSourceMenu ()
        {
            TypedObjectKey tObject = new TypedObjectKey { 
                Key = Key,
                Type = Type
            };

            Session.ObjectModels.GetWithExtras<Station> (tObject, StationRequestExtras.Split (','), (station) => {
                if (Disposed || station == null) {
                    return;
                }

                View.ShowSourceMenu(station, 0, null);
            });
        }
    }
}
