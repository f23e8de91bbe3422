/*
 * Presents one station page. The constructor builds the fixed section list, starts an asynchronous
 * fetch of the station with extra fields, sets the error text and subscribes to connection and
 * view events. When the fetch returns, the station is stored through a property that moves the
 * PropertyChanged subscription. The view is then filled with color, presets, artist names, header,
 * more-by row and favorite status, and given a Loading, Loaded or Error state. Preset taps either
 * show an upgrade notification or tune the station, through the player when it is the one playing
 * and through a web call otherwise. Favorite taps update the view at once and roll back on
 * failure.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class StationPresenter : Presenter<IStationView>
    {
        /// <summary>
        /// Passed as the originating-UI value with every action metric sent from this page.
        /// </summary>
        private const string METRICS_ORIGINATING_UI = "MobileCatalogPage";

        /// <summary>
        /// Log tag for the message written when no enabled preset can be found.
        /// </summary>
        private readonly string TAG = "StationPresenter";

        private Station presented_station;
        /// <summary>
        /// Names shown in the in-this-station section, ending with an ellipsis entry.
        /// UpdateInThisStation uses its count to decide which entries to dim.
        /// </summary>
        private List<string> artist_names;
        
        private List<StationSection> section_list;

        /// <summary>
        /// Favorite state as last shown in the view. While a request is pending it can be ahead of
        /// the server.
        /// </summary>
        private bool is_favorited;
        /// <summary>
        /// True from a favorite tap until its callback runs. While it is set, UpdateFavoriteStatus
        /// leaves is_favorited alone.
        /// </summary>
        private bool pending_favorite_request;

        public StationPresenter(IStationView view, string type, string key)
            : base(view)
        {
            TypedKey = new TypedObjectKey {
                Type = type,
                Key = key
            };

            // The sections reach the view before the fetch starts, so they are in place however
            // soon the fetch callback runs.
            InitializeSectionList();
            Load();
            SetErrorText();

            Session.ConnectionStatusChanged += session_ConnectionStatusChanged;

            // Every handler attached here is removed again in Dispose.
            View.RetryActivated += view_RetryActivated;
            View.PresetSelected += view_PresetSelected;
            View.PlayActivated += view_PlayActivated;
            View.ShareActivated += view_ShareActivated;
            View.FavoriteActivated += view_FavoriteActivated;
            View.MinimumPresetLabelActivated += view_MinimumPresetLabelActivated;
            View.MaximumPresetLabelActivated += view_MaximumPresetLabelActivated;
            View.HeaderActionActivated += view_HeaderActionActivated;
            View.MoreRowActivated += view_MoreRowActivated;
        }

        /// <summary>
        /// Assigning a different station moves the PropertyChanged handler from the old station to
        /// the new one, so only the presented station can trigger favorite refreshes. Assigning the
        /// same instance does nothing.
        /// </summary>
        private Station Station {
            get { return presented_station; }
            set {
                if (presented_station != value) {
                    if (presented_station != null) {
                        presented_station.PropertyChanged -= OnStationPropertyChanged;
                    }

                    presented_station = value;

                    if (presented_station != null) {
                        presented_station.PropertyChanged += OnStationPropertyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// The more-by row's target, set from the owner or from the artist in SetStation. A later
        /// load that sets neither keeps the old value.
        /// </summary>
        private TypedObjectKey? MoreByObjectKey { get; set; }

        /// <summary>
        /// True only for an artist station whose artist_names list has more than one entry. The
        /// trailing ellipsis counts as an entry, so an artist station with no other artists still
        /// qualifies.
        /// </summary>
        private bool CanDimArtistNames {
            get {
                return (Station as ArtistStation) != null && artist_names != null && artist_names.Count > 1;
            }
        }

        /// <summary>
        /// Only keys of these three types request the artist fields and can show an artist more-by
        /// row.
        /// </summary>
        private bool ShowMoreByRow {
            get {
                return TypedKey.Type == (ObjectType)"rr" ||
                       TypedKey.Type == (ObjectType)"sr" ||
                       TypedKey.Type == (ObjectType)"ar";
            }
        }

        /// <summary>
        /// Copies the service's default station extras and appends the fields this page reads:
        /// presets, dominant color, owner, attribution and description. The artist fields are added
        /// only when ShowMoreByRow holds. A new list is built on every read.
        /// </summary>
        private IEnumerable<string> RequestExtras {
            get {
                List<string> extras = new List<string>(SelbevioService.StationRequestExtras);

                extras.Add ("allowVoting");
                extras.Add ("availablePresets");
                extras.Add ("presetIndex");
                extras.Add ("imageSource");
                extras.Add ("dominantColor");
                extras.Add ("showAttribution");
                extras.Add ("owner");
                extras.Add ("playlistDescription");

                if (ShowMoreByRow) {
                    extras.Add("artistName");
                    extras.Add("artistKey");
                    extras.Add("artistAvatarIcon");
                }

                return extras;
            }
        }

        private TypedObjectKey TypedKey { get; set; }

        /// <summary>
        /// Reference comparison with the player's station. SetStationPreset uses it to send tuning
        /// either to the player or to the web service.
        /// </summary>
        private bool IsCurrentStation
        {
            get { return Station == SelbevioPlayerFrontend.Station; }
        }

        /// <summary>
        /// Unhooks through Station directly rather than through the setter, so presented_station
        /// keeps its value after disposal.
        /// </summary>
        public override void Dispose ()
        {
            if (Station != null) {
                Station.PropertyChanged -= OnStationPropertyChanged;
            }

            Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;

            View.RetryActivated -= view_RetryActivated;
            View.PresetSelected -= view_PresetSelected;
            View.PlayActivated -= view_PlayActivated;
            View.ShareActivated -= view_ShareActivated;
            View.FavoriteActivated -= view_FavoriteActivated;
            View.MinimumPresetLabelActivated -= view_MinimumPresetLabelActivated;
            View.MaximumPresetLabelActivated -= view_MaximumPresetLabelActivated;
            View.HeaderActionActivated -= view_HeaderActionActivated;
            View.MoreRowActivated -= view_MoreRowActivated;
            base.Dispose ();
        }

        protected void Load ()
        {
            SetStation (TypedKey);
        }

        /// <summary>
        /// Asks the object model store for the station with RequestExtras and passes the result,
        /// null included, to the station overload.
        /// </summary>
        private void SetStation (TypedObjectKey typedKey)
        {
            // A failed fetch (null station) sets the view state to Error.
            Session.ObjectModels.GetWithExtras<Station> (typedKey, RequestExtras, (station) => {
                
                // The view may have gone away while the request was pending
                if (Disposed) {
                    return;
                }
                
                // A null station still goes through SetStation so the view receives the Error
                // state. Only a non-null station records a page view.
                SetStation (station);
                if (station != null) {
                    SendStationViewedEvent ();
                }
            });
        }

        /// <summary>
        /// Pushes each part of the station to the view in one pass. For a null station everything
        /// is skipped except the list state, which GetState turns into Error.
        /// </summary>
        private void SetStation (Station station)
        {
            if (station != null) {
                Station = station;

                View.SetDominantColor(station.DominantColor);
                View.SetStationAttributionSourceType(station.StationAttributionSourceForSize (StationAttributionSourceSize.Square));
            
                SetPresets (station);
                SetArtistNames (station);
                UpdateInThisStation (station.PresetIndex);
                
                View.SetShowAttribution (station.ShowAttribution);
                
                // Owner attribution wins over the artist row. A station with ShowAttribution and
                // an owner shows the "Station by" subtitle, the owner icon and a View Profile
                // link, even when artist data is also present.
                bool sharedByUser = station.ShowAttribution && station.StationOwner != null;
                // The artist row needs ShowMoreByRow, because only then were artistName and
                // artistKey requested.
                bool sharedByArtist = ShowMoreByRow && station.ArtistName != null;
                
                if (sharedByUser) {
                    string ownerName = station.StationOwner.DisplayName;
                    MoreByObjectKey = station.StationOwner.TypedObjectKey;
                    View.SetHeaderText(station.Name, Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Station by {0}", "{0} is a Station Name"), ownerName));
                    SetAboutThisStationText (station);
                    View.SetMoreByMeta (Vernacular.Catalog.GetString ("View Profile", null), ownerName, station.StationOwner.IconUri);
                } else if (sharedByArtist) {
                    // Built with the type code that view_MoreRowActivated sends to the artist
                    // view.
                    MoreByObjectKey = new TypedObjectKey {
                        Key = station.ArtistKey,
                        Type = (ObjectType)"r"
                    };

                    if (station is SongStation) {
                        View.SetHeaderText(station.Name, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} Song Station", "{0} is an artist name"), station.ArtistName));
                    } else {
                        View.SetHeaderText(station.Name, Vernacular.Catalog.GetString("Station"));
                    }

                    View.SetMoreByMeta(Vernacular.Catalog.GetString("More by"), station.ArtistName, station.ArtistAvatarIconUri);
                } else {
                    View.SetHeaderText(station.Name, Vernacular.Catalog.GetString("Station"));
                }
                
                View.SetShowMoreBy(sharedByUser || sharedByArtist);
                View.SetHeaderImageUri (station.IconUri);

                // Catalog labels show only for a signed-in user whose flag is set; with no user
                // they are hidden.
                bool showCatalogLabels = Session.CurrentUser != null && Session.CurrentUser.ShowCatalogLabels;
                View.SetShowCatalogLabels (showCatalogLabels);
                
                // Runs after Station has been assigned above, since UpdateFavoriteStatus reads
                // Station.
                UpdateFavoriteStatus();
            }

            ListViewState state = GetState(station);
            View.StationState = state;
        }                

        /// <summary>
        /// Lists the station's artists, puts an artist station's own artist first, and adds an
        /// ellipsis entry when the list is not empty. For example, an artist station for A with
        /// artists B and C gives [A, B, C, …]. A station with null Artists leaves the previous
        /// names and view unchanged.
        /// </summary>
        private void SetArtistNames(Station station)
        {
            if (station != null && station.Artists != null) {
                List<string> names = new List<string>();
                foreach (Artist artist in station.Artists) {
                    names.Add(artist.ArtistName);
                }
                if (station is ArtistStation) {
                    names.Insert(0, ((ArtistStation)station).ArtistName);
                }
                if (names.Count > 0) {
                    names.Add("…");
                }
                
                artist_names = names;
                View.SetArtistNames(names);
                View.SetHasArtistNames(names.Count > 0);
            }
        }

        private void SetAboutThisStationText (Station station)
        {
            if (station != null && station.StationDescription != null) {
                View.SetStationDescriptionText (station.StationDescription);
            }
        }

        /// <summary>
        /// Six fixed, localized sections in display order. The list does not depend on the station.
        /// </summary>
        private void InitializeSectionList()
        {
            section_list = new List<StationSection>
            {
                new StationSection{Type = StationSectionType.TuneStation, Title = Vernacular.Catalog.GetString("TUNE STATION")},
                new StationSection{Type = StationSectionType.AboutThisStation, Title = Vernacular.Catalog.GetString("ABOUT THIS STATION")},
                new StationSection{Type = StationSectionType.InThisStation, Title = Vernacular.Catalog.GetString("IN THIS STATION")},
                new StationSection{Type = StationSectionType.ViewProfile, Title = Vernacular.Catalog.GetString("VIEW PROFILE")},
                new StationSection{Type = StationSectionType.RecentListeners, Title = Vernacular.Catalog.GetString("RECENT LISTENERS")},
                new StationSection{Type = StationSectionType.RelatedStations, Title = Vernacular.Catalog.GetString("RELATED STATIONS")}
            };

            View.SetSectionList(section_list);
        }
        
        /// <summary>
        /// A null station is Error. A loaded station is Error if it reports errors and Loaded
        /// otherwise. Any other station is still Loading.
        /// </summary>
        private ListViewState GetState (Station station)
        {
            if (station == null) {
                return ListViewState.Error;
            } else if (station.IsLoaded) {
                if (station.HasErrors) {
                    return ListViewState.Error;
                }
                return ListViewState.Loaded;
            } else {
                return ListViewState.Loading;
            }
        }

        /// <summary>
        /// Refreshes the error text so it reflects whether the service is reachable now. Skipped
        /// after disposal, when the view may be gone.
        /// </summary>
        private void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs e)
        {
            if (!Disposed) {
                SetErrorText ();
            }
        }

        private void SetErrorText ()
        {
            View.SetStationErrorText (Localization.SelbevioCatalog.CouldntLoadContent, Session.IsSelbevioServiceAccessible);
        }
        
        /// <summary>
        /// Retry reruns the whole fetch, and the result replaces the station by the same path as
        /// the first load.
        /// </summary>
        protected virtual void view_RetryActivated (object sender, EventArgs args)
        {
            Load ();
        }

        /// <summary>
        /// A station that shows its owner opens the user view with the owner object and records a
        /// more-by click. Otherwise the stored key decides the target: one type code opens the user
        /// view, another opens the artist view, and any other type, or no key, does nothing.
        /// </summary>
        void view_MoreRowActivated (object sender, EventArgs args)
        {
            //If station shows its owner then navigate to the owner
            if (Station != null && Station.ShowAttribution && Station.StationOwner != null) {
                NavigationManager.Navigate<IUserView> (Station.StationOwner);

                SendMoreByClickedEvent();
            } else {
            //otherwise we should have an artist associated with the station navigate to the artist.
                if (!MoreByObjectKey.HasValue) {
                    return;
                }
                
                ObjectType type = MoreByObjectKey.Value.Type;
                Dictionary<string, string> extras = new Dictionary<string, string>() {
                    {NavigationManager.EXTRAS_KEY, MoreByObjectKey.Value.Key}
                };
                
                if (type == (ObjectType)"s") {
                    NavigationManager.Navigate<IUserView> (extras);
                } else if (type == (ObjectType)"r") {
                    NavigationManager.Navigate<IArtistView> (extras);
                }
            }
        }

        /// <summary>
        /// At preset 0 on an artist station with a dimmable list, the view dims from index 1 and
        /// keeps the station's own artist lit; the call passes 1 and artist_names.Count - 1, so [A,
        /// B, C, …] gives DimArtistNames(1, 3). Any other preset lights every name.
        /// </summary>
        private void UpdateInThisStation (int presetValue)
        {
            if (CanDimArtistNames && presetValue == 0) {
                View.DimArtistNames (1, artist_names.Count - 1);
            } else {
                View.LightAllArtistNames ();
            }
        }

        /// <summary>
        /// A null station only sets the preset count to zero. Otherwise the count comes from
        /// AvailablePresets (0 when it is null), and the preset control appears only with two or
        /// more presets. Each preset is enabled in the view when it is Enabled and not
        /// DisabledForDMCA, and the first and last presets also set the minimum and maximum labels.
        /// </summary>
        private void SetPresets (Station station)
        {
            if (station == null) {
                View.SetPresetCount (0);
                return;
            }

            int presetCount = station.AvailablePresets != null ? station.AvailablePresets.Count : 0;                

            View.SetPresetCount (presetCount);
            View.SetHasPresets (presetCount > 1);
            View.SetCurrentPresetIndex (station.PresetIndex);
            View.SetPresetLabels (station.PresetMinimumName, station.PresetMaximumName);

            for (int i = 0; i < presetCount; i++) {
                StationPreset preset = station.AvailablePresets[i];
                bool canTuneToPreset = preset.Enabled && !preset.DisabledForDMCA;
                View.SetPresetEnabled (i, canTuneToPreset);

                // With a single preset only the minimum label is set, since i is both 0 and
                // presetCount - 1 and the first branch is taken.
                if (i == 0) {
                    View.SetPresetMinEnabled (canTuneToPreset);
                    
                } else if (i == presetCount - 1) {
                    View.SetPresetMaxEnabled (canTuneToPreset);
                }
            }
        }
        
        /// <summary>
        /// Returns value when that preset is enabled, otherwise the nearest enabled index above it,
        /// then the nearest below, and finally -1. It also returns -1 when there is no station, no
        /// preset list or an out-of-range value. Example: enabled flags [true, false, false, true]
        /// with value 1 gives 3, and [true, false, false] with value 2 gives 0.
        /// </summary>
        private int GetNextEnabledPreset(int value)
        {
            if (Station == null) {
                return -1;
            }
            
            if (Station.AvailablePresets == null) {
                return -1;
            }
            
            if (value < 0 || value >= Station.AvailablePresets.Count) {
                return -1;
            }
            
            if (Station.AvailablePresets[value].Enabled) {
                return value;    
            }
            
            for (int i = value + 1; i < Station.AvailablePresets.Count; i++) {
                if (Station.AvailablePresets[i].Enabled) {
                    return i;
                }
            }
            
            // We didn't find an enabled preset above, so look below
            for (int i = value - 1; i >= 0; i--) {
                if (Station.AvailablePresets[i].Enabled) {
                    return i;
                }
            }
            
            Hyena.Log.Info(TAG, "Couldn't find any enabled presets. value = {0}", value);
            
            return -1;
        }

        /// <summary>
        /// A DisabledForDMCA preset puts the view back on the station's current index and shows the
        /// upgrade notification. Any other tap moves to the nearest enabled preset, or does nothing
        /// when none is found.
        /// </summary>
        private void view_PresetSelected (object sender, PresetSelectedArgs eventArgs)
        {
            if (Station == null) {
                return;
            }
            
            int value = eventArgs.Value;
            StationPreset preset = Station.AvailablePresets[value];
                        
            if (preset.DisabledForDMCA) {
                // Note: re-set the preset back to it's current value in case the presenter
                // tries to re-select the preset
                View.SetCurrentPresetIndex(Station.PresetIndex);
                ShowPresetTuneUpsell();
            } else if ((value = GetNextEnabledPreset(value)) >= 0) {
                View.SetCurrentPresetIndex(value);
                SetStationPreset(value);
            }
        }

        /// <summary>
        /// The minimum label tunes to preset 0 when it is enabled, or shows the upgrade
        /// notification when it is DisabledForDMCA. Unlike the slider, it does not look for another
        /// enabled preset.
        /// </summary>
        private void view_MinimumPresetLabelActivated (object sender, EventArgs args)
        {
            StationPreset defaultPreset = Station.AvailablePresets.First ();
            if (defaultPreset.DisabledForDMCA) {
                ShowPresetTuneUpsell();
            } else if (defaultPreset.Enabled) {
                SetStationPreset(0);
                View.SetCurrentPresetIndex(0);
            }
        }

        /// <summary>
        /// Same rules as the minimum label, applied to the last preset at index Count - 1.
        /// </summary>
        private void view_MaximumPresetLabelActivated (object sender, EventArgs args)
        {
            StationPreset lastPreset = Station.AvailablePresets.Last ();
            if (lastPreset.DisabledForDMCA) {
                ShowPresetTuneUpsell();
            } else if (lastPreset.Enabled) {
                int lastPresetIndex = Station.AvailablePresets.Count - 1;
                SetStationPreset(lastPresetIndex);
                View.SetCurrentPresetIndex(lastPresetIndex);
            }
        }

        private void view_PlayActivated (object sender, EventArgs eventArgs)
        {
            if (Station != null) {
                SendActionEvent(SegmentIOEventType.PlayNowClicked);
                NavigationManager.Play(Station);
            }
        }

        private void view_ShareActivated (object sender, EventArgs eventArgs)
        {
            if (Station != null) {
                SendActionEvent(SegmentIOEventType.ShareClicked);
                var extras = new Dictionary<string, string> {
                    { NavigationManager.EXTRAS_KEY, Station.ObjectKey },
                    { NavigationManager.EXTRAS_TYPE, Station.Type }
                };

                NavigationManager.Navigate<ISharingView> (extras);
            }
        }
        
        /// <summary>
        /// Optimistic toggle: the new state is shown before the request, and the callback acts only
        /// on failure, flipping the state back and showing an error toast. shouldBeFavorited is
        /// captured per tap, so the rollback and message refer to the tap that started the request.
        /// </summary>
        private void view_FavoriteActivated (object sender, EventArgs eventArgs)
        {
            if (Session.CurrentUser == null || Disposed) {
                return;
            }

            bool shouldBeFavorited = !is_favorited;
            // Set before the request so a collection change raised meanwhile cannot overwrite the
            // optimistic value through UpdateFavoriteStatus.
            pending_favorite_request = true;

            Action<bool> callback = (success) => {
                
                // The view may have gone away while the request was pending
                if (Disposed) {
                    return;
                }

                pending_favorite_request = false;
                
                if (!success) {
                    is_favorited = !shouldBeFavorited;
                    View.SetFavoriteStatus(is_favorited);
                    string message = shouldBeFavorited ? Vernacular.Catalog.GetString("There was an error adding the station to your favorites")
                                                       : Vernacular.Catalog.GetString("There was an error removing the station from your favorites");

                    DialogManager.ShowToast(ToastType.Error, message, true);
                }
            };

            is_favorited = !is_favorited;
            View.SetFavoriteStatus(is_favorited);

            if (shouldBeFavorited) {
                SendActionEvent(SegmentIOEventType.AddToFavoritesClicked);
                Session.CurrentUser.Collection.AddToFavorites(Station, callback);
            } else {
                SendActionEvent(SegmentIOEventType.RemoveFromFavoritesClicked);
                Session.CurrentUser.Collection.RemoveFromFavorites(Station, callback);
            }
        }
        
        private void view_HeaderActionActivated (object sender, EventArgs args)
        {
            View.ShowContextMenu (Station, -1, null);
        }

        /// <summary>
        /// Sets the dimming of artist names first, then tunes. For the station that is playing, the
        /// player frontend is tuned and a toast is shown; if the player is stopped, it is started,
        /// the player view opens and a play click is recorded. For any other station, a steering
        /// request goes to the web service and its result is ignored.
        /// </summary>
        private void SetStationPreset(int presetValue)
        {
            UpdateInThisStation(presetValue);
            
            if (IsCurrentStation) {
                SelbevioPlayerFrontend.SetStationPreset (presetValue);
                DialogManager.ShowToast (ToastType.Success, Vernacular.Catalog.GetString ("Tuning upcomings songs"), true);
                if (SelbevioPlayerFrontend.Implementation != null && !SelbevioPlayerFrontend.Implementation.IsPlaying) {
                    SendActionEvent(SegmentIOEventType.PlayNowClicked);
                    SelbevioPlayerFrontend.Implementation.Play();
                    NavigationManager.Navigate<IPlayerView> ();
                }
            } else {
                SelbevioServices.WebService.SteerStation(result => {}, Station.ObjectKey, presetValue);
            }
        }

        /// <summary>
        /// Chooses the upsell reason from the station's class: collection or taste-profile stations
        /// first, then artist, song or album stations, then any other. The reason travels with the
        /// tracked notification.
        /// </summary>
        private void ShowPresetTuneUpsell()
        {
            string upsellReason = string.Empty;
            if (Station is UserCollectionStation || Station is TasteProfileStation) {
                upsellReason = "tune_collection_only";
            } else if (Station is ArtistStation || Station is SongStation || Station is AlbumStation) {
                upsellReason = "tune_artist_only";
            } else {
                upsellReason = "disabled_preset";
            }

            SubscriptionHelper.ShowTrackedNotification(Localization.SelbevioCatalog.PresetTuneUpgradeMessage,
                                                       Vernacular.Catalog.GetString("Listen to stations, your way."),
                                                       upsellReason);
        }

        /// <summary>
        /// Records a catalog page view with the station's key, name, runtime class name and
        /// attribution flag. Called only after a non-null station has been set.
        /// </summary>
        private void SendStationViewedEvent()
        {
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.CatalogPageViewed, new Dictionary<string, object> {
                {"sponsored", Station.ShowAttribution},
                {"objectKey", Station.ObjectKey.ToString()},
                {"objectName", Station.Name},
                {"objectTypeName", Station.GetType().Name}
            });
        }

        /// <summary>
        /// The link type value goes through the localization catalog, so it can differ with the
        /// user's language.
        /// </summary>
        private void SendMoreByClickedEvent()
        {
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.CatalogPageClicked, new Dictionary<string, object> {
                {"sponsored", Station.ShowAttribution},
                {"linkType", Vernacular.Catalog.GetString("More By")}
            });
        }

        private void SendActionEvent(SegmentIOEventType eventType)
        {
            SendActionMetrics(eventType, Station, METRICS_ORIGINATING_UI);
        }
        
        /// <summary>
        /// Only IsInCollection changes refresh the favorite status; other property changes are
        /// ignored.
        /// </summary>
        private void OnStationPropertyChanged (object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == "IsInCollection") {
                UpdateFavoriteStatus();
            }
        }

        /// <summary>
        /// Copies IsFullyInFavorites into is_favorited and the view. Called after each load and on
        /// each IsInCollection change.
        /// </summary>
        private void UpdateFavoriteStatus()
        {
            // Don't update the status if we're in the middle of processing a
            // favorite/unfavorite request or if the user has just favorited
            // the station but the collections aren't in sync yet
            if (Station != null && !Disposed && !pending_favorite_request) {
                is_favorited = Station.IsFullyInFavorites;
                View.SetFavoriteStatus(is_favorited);
            }
        }
    }
}
