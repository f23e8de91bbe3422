/*
 * Shows the stations related to one seed station in a list view. Load first fetches the seed,
 * either a "pr" station or an "lrs" live radio stream, with extras that include its
 * related-station keys, and trims those keys to a per-type maximum. It then requests the related
 * sources remotely and listens for that list's Loaded event. When the event fires, each source
 * becomes a ListItem in the same order, so view callbacks can use an item's index to look up its
 * source in RelatedStationsList. Any other type code loads nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    /// <summary>
    /// Provides presentation logic for the IRelatedStationsView.
    /// Loads the station source and retrieves its related stations for display. 
    /// </summary>
    public class RelatedStationsPresenter : ListPresenter<ListItem, IRelatedStationsView>
    {
        const int MAX_COUNT_LIVE_RADIO_STREAM = 4;
        const int MAX_COUNT_STATIONS = 8;

        #region Properties

        /// <summary>
        /// Its positions match the view's items one to one; it is replaced on each update.
        /// </summary>
        ListModel<Source> RelatedStationsList {
            get;
            set;
        }

        TypedObjectKey TypedKey {
            get;
            set;
        }

        ObjectKey[] related_station_keys;
        /// <summary>
        /// The setter truncates to count, so count must be set before keys are assigned; Load sets
        /// it before issuing the seed request.
        /// </summary>
        ObjectKey[] RelatedStationKeys {
            get { return related_station_keys; }
            set {
                related_station_keys = value;
                // For example, an "lrs" seed with ten related keys keeps only the first four,
                // since count is MAX_COUNT_LIVE_RADIO_STREAM there.
                if(related_station_keys != null && related_station_keys.Length > count)
                    System.Array.Resize(ref related_station_keys, count);

            }
        }

        /// <summary>
        /// Per-type maximum of related stations, chosen in Load.
        /// </summary>
        int count;

        /// <summary>
        /// Builds a new list on each read, so adding the related-station key extra never changes
        /// the shared StationOmitExras collection.
        /// </summary>
        static IEnumerable<string> SeedStationRequestExtras {
            get {
                // Request these extras for the station that is
                // the starting point for the related stations query.
                var extras = new List<string>(SelbevioService.StationOmitExras);
                extras.Add ("relatedStationKeys");
                return extras;
            }
        }

        static string RelatedStationRequestExtras {
            get {
                // Request these extras for the related stations.
                return String.Join(",", SelbevioService.StationRequestExtras);
            }
        }

        #endregion // Properties

        /// <summary>
        /// Initializes a new instance of the RelatedStationsPresenter class.
        /// </summary>
        /// <param name="view">The view to present related stations for.</param>
        /// <param name="type">Type of the station.</param>
        /// <param name="key">Key of the station for which to load related stations.</param>
        public RelatedStationsPresenter(IRelatedStationsView view, string type, string key)
            : base(view)
        {
            TypedKey = new TypedObjectKey { Type = type, Key = key } ;
            Load();
        }

        protected override void Load()
        {
            if (TypedKey.Type == "pr")
            {
                count = MAX_COUNT_STATIONS;
                Session.ObjectModels.GetWithExtras<Station>(
                    TypedKey,
                    SeedStationRequestExtras,
                    (station) =>
                {
                    // A "pr" station's keys are assigned even when they are null;
                    // UpdateRelatedStationsList then skips the remote request.
                    if (!Disposed && station != null)
                    {
                        RelatedStationKeys = station.RelatedStationKeys;
                        UpdateRelatedStationsList();
                    }
                });
            }
            else if (TypedKey.Type == "lrs")
            {
                count = MAX_COUNT_LIVE_RADIO_STREAM;
                Session.ObjectModels.GetWithExtras<LiveRadioStream>(
                    TypedKey,
                    SeedStationRequestExtras,
                    (liveRadioStream) =>
                {
                    // For live radio streams, a null key array leaves any previous list and view
                    // state untouched.
                    if (!Disposed && liveRadioStream != null && liveRadioStream.RelatedStationKeys != null)
                    {
                        RelatedStationKeys = liveRadioStream.RelatedStationKeys;
                        UpdateRelatedStationsList();
                    }
                });
            }
        }

        private void UpdateRelatedStationsList()
        {
            // Detaches from the previous list first, so a late Loaded event from it cannot
            // overwrite the view with stale stations.
            if (RelatedStationsList != null)
            {
                RelatedStationsList.Loaded -= OnRelatedStationsLoaded;
            }
            // Retrieve the related stations
            if (RelatedStationKeys != null && RelatedStationKeys.Length > 0)
            {
                RelatedStationsList = Session.ObjectModels.GetRemote<Source>(RelatedStationKeys, RelatedStationRequestExtras);
                RelatedStationsList.Loaded += OnRelatedStationsLoaded;
            }
        }

        private void OnRelatedStationsLoaded(object sender, ModelLoadedEventArgs args)
        {            
            // A failed load keeps the handler attached and leaves the view as it was.
            if (Disposed || RelatedStationsList == null || !args.Success)
            {
                return;
            }

            // Detached after the first successful load, so later reloads of the same list do not
            // rebuild the view again.
            RelatedStationsList.Loaded -= OnRelatedStationsLoaded;

            var listItems = RelatedStationsList.Select((station) => CreateListItem(station)).ToList();

            View.SetListItems(listItems);
            View.State = GetState(listItems);
        }

        #region Load UI Handlers

        protected override void view_ItemActivated(object sender,  int index, int section, ListItem item)
        {
            // The index is used directly against RelatedStationsList, which depends on the items
            // having been built from it in order; an out-of-range index is ignored.
            if (RelatedStationsList != null && RelatedStationsList.Count > index)
            {
                var station = RelatedStationsList[index];
                NavigationManager.Navigate(station);
            }
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, ListItem item, object userData)
        {
            if (RelatedStationsList != null && RelatedStationsList.Count > index)
            {
                var station = RelatedStationsList[index];
                View.ShowStationMenu(station, index, userData);
            }
        }

        private ListItem CreateListItem(Source station)
        {
            if (station == null)
            {
                // A null source still takes a slot as a null item, which keeps indexes aligned
                // with RelatedStationsList.
                return null;
            }

            return new ListItem
            {
                IconUri = station.IconUri,
                PrimaryText = station.Name,
                SecondaryText = station.GetSecondaryText(),
                TertiaryText = station.GetTertiaryText(true),
                BadgeType = (station is LiveRadioStream) ? BadgeType.Live : BadgeType.None
            };
        }

        /// <summary>
        /// A null list gives Error, no items gives Empty, and any items give Loaded.
        /// </summary>
        private ListViewState GetState(IList<ListItem> listItems)
        {
            if (listItems == null)
            {
                return ListViewState.Error;
            }
            if (listItems.Count == 0)
            {
                return ListViewState.Empty;
            }
            if (listItems.Count > 0)
            {
                return ListViewState.Loaded;
            }
            return ListViewState.Loading;
        }

        #endregion // Load UI Handlers
    }
}
