/*
 * Drives a live-station detail page. The constructor builds the fixed section list, starts loading
 * the station by its type and key, and hooks view and session events, which Dispose later unhooks.
 * The load callback hands the station, or null, to SetLiveRadio. SetLiveRadio fills the header,
 * sponsor and about parts and picks the Loading, Loaded or Error state. The favourite button is
 * updated optimistically: the icon flips at once, and a pending flag blocks model-driven refreshes
 * until the add or remove callback returns. A failed request flips the icon back and shows a
 * toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Hyena;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.UI.Presenters
{
    public class LiveRadioPresenter : Presenter<ILiveRadioView>
    {
        /// <summary>
        /// Origin name sent with every action metric through SendActionEvent.
        /// </summary>
        private const string METRICS_ORIGINATING_UI = "MobileCatalogPage";

        private readonly string TAG = "LiveRadioPresenter";

        private LiveRadioStream presented_liveRadio = null;
        /// <summary>
        /// The setter moves the PropertyChanged subscription from the old station to the new one,
        /// so only the shown station can trigger UpdateFavoriteStatus. Assigning the same instance
        /// again does nothing, which keeps the handler from being added twice.
        /// </summary>
        private LiveRadioStream LiveRadio
        {
            get
            {
                return presented_liveRadio;
            }
            set
            {
                if(presented_liveRadio != value)
                {
                    if(null != presented_liveRadio)
                    {
                        presented_liveRadio.PropertyChanged -= OnLiveRadioPropertyChanged;
                    }

                    presented_liveRadio = value;

                    if(null != presented_liveRadio)
                    {
                        presented_liveRadio.PropertyChanged += OnLiveRadioPropertyChanged;
                    }
                }
            }
        }

        private TypedObjectKey TypedKey { get; set; }
        private bool IsCurrentLiveRadio => LiveRadio == SelbevioPlayerFrontend.CurrentSource;

        private List<LiveRadioSection> section_list;

        /// <summary>
        /// Favourite state shown on the button; while a request is in flight it can differ from the
        /// model's state.
        /// </summary>
        private bool is_favorited = false;

        /// <summary>
        /// True while an add or remove favourite call is outstanding. UpdateFavoriteStatus returns
        /// early while it is set, so a model change event cannot overwrite the optimistic button
        /// state.
        /// </summary>
        private bool pending_favorite_request = false;

        /// <summary>
        /// Builds a fresh list on each read, so adding the page's own fields never changes the
        /// shared SelbevioService.StationRequestExtras.
        /// </summary>
        private IEnumerable<string> RequestExtras
        {
            get
            {
                return new List<string>(SelbevioService.StationRequestExtras)
                {
                    "dominantColor",
                    "sponsorUser",
                    "sponsorProfile",
                    "sponsorProfileObject"
                };
            }
        }

        public LiveRadioPresenter(ILiveRadioView view, string type, string key)
            : base(view)
        {
            TypedKey = new TypedObjectKey { Type = type, Key = key };
            // The section list reaches the view before the station load starts. The error text is
            // also set up front, so a failed load already has a message.
            InitializeSectionList();

            Load();
            SetErrorText();

            Session.ConnectionStatusChanged += session_ConnectionStatusChanged;
            view.RetryActivated += view_RetryActivated;
            view.PlayActivated += view_PlayActivated;
            view.ShareActivated += view_ShareActivated;
            view.FavoriteActivated += view_FavoriteActivated;
            view.HeaderActionActivated += view_HeaderActionActivated;
            view.MoreActivated += view_MoreActivated;
        }

        /// <summary>
        /// Unhooks the held station's PropertyChanged directly rather than clearing LiveRadio, then
        /// removes every session and view handler the constructor added.
        /// </summary>
        public override void Dispose()
        {
            if(LiveRadio != null)
            {
                LiveRadio.PropertyChanged -= OnLiveRadioPropertyChanged;
            }

            Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;
            View.RetryActivated -= view_RetryActivated;
            View.PlayActivated -= view_PlayActivated;
            View.ShareActivated -= view_ShareActivated;
            View.FavoriteActivated -= view_FavoriteActivated;
            View.HeaderActionActivated -= view_HeaderActionActivated;
            View.MoreActivated -= view_MoreActivated;

            base.Dispose();
        }

        protected void Load()
        {
            SetLiveRadio(TypedKey);
        }

        private void SetLiveRadio(TypedObjectKey typedKey)
        {
            // The callback can arrive after the page has closed, so it checks Disposed first; a
            // null result sets the view state to Error.
            Session.ObjectModels.GetWithExtras<LiveRadioStream>(typedKey, RequestExtras, liveRadio =>
            {
                if(Disposed)
                    return;

                if(liveRadio != null)
                {
                    SetLiveRadio(liveRadio);
                    // The viewed metric is sent only for a station that was found. It runs after
                    // SetLiveRadio has assigned LiveRadio, which SendLiveRadioViewedEvent reads.
                    SendLiveRadioViewedEvent();
                }
                else
                {
                    SetLiveRadio(liveRadio);
                }
            });
        }

        /// <summary>
        /// A null station skips all view filling and only sets the state, which GetState maps to
        /// Error. A non-null station replaces LiveRadio, and the setter moves the change
        /// subscription to it.
        /// </summary>
        private void SetLiveRadio(LiveRadioStream liveRadio)
        {
            if(liveRadio != null)
            {
                LiveRadio = liveRadio;

                View.SetDominantColor(liveRadio.DominantColor);
                View.SetHeaderText(liveRadio.Name, Vernacular.Catalog.GetString("Live Station"));
                View.SetHeaderImageUri(liveRadio.IconUri);

                // Labels show only for a signed-in user who has them enabled; with no user the
                // flag is false.
                bool show_catalog_labels = Session.CurrentUser != null && Session.CurrentUser.ShowCatalogLabels;
                View.SetShowCatalogLabels(show_catalog_labels);

                // The more-by row and the about text depend on a sponsor user. Without one,
                // SetShowMoreBy(false) hides the row and SetShowAbout is not called from here.
                if(liveRadio.SponsorUser != null)
                {
                    View.SetMoreByMeta(Vernacular.Catalog.GetString("More from"),liveRadio.Name, liveRadio.SponsorUser.IconUri);
                    SetAboutThisStationText(liveRadio);
                }

                View.SetShowMoreBy(liveRadio.SponsorUser != null);

                // Runs after LiveRadio is assigned, because UpdateFavoriteStatus returns early on
                // a null station.
                UpdateFavoriteStatus();
            }

            ListViewState state = GetState(liveRadio);
            View.LiveRadioState = state;
        }

        /// <summary>
        /// Builds five sections in display order with localized titles. The list is the same
        /// whichever station loads.
        /// </summary>
        private void InitializeSectionList()
        {
            section_list = new List<LiveRadioSection>
                            {
                                new LiveRadioSection
                                {
                                    Type = LiveRadioSectionType.AboutThisLiveStation,
                                    Title = Vernacular.Catalog.GetString("ABOUT THIS STATION")
                                },
                                new LiveRadioSection
                                {
                                    Type = LiveRadioSectionType.MoreBy,
                                    Title = Vernacular.Catalog.GetString("MORE BY")
                                },
                                new LiveRadioSection
                                {
                                    Type = LiveRadioSectionType.RecentlyPlayed,
                                    Title = Vernacular.Catalog.GetString("RECENTLY PLAYED")
                                },
                                new LiveRadioSection
                                {
                                    Type = LiveRadioSectionType.RecentListeners,
                                    Title = Vernacular.Catalog.GetString("RECENT LISTENERS")
                                },
                                new LiveRadioSection
                                {
                                    Type = LiveRadioSectionType.RelatedStations,
                                    Title = Vernacular.Catalog.GetString("RELATED STATIONS")
                                }
                            };

            View.SetSectionList(section_list);
        }

        /// <summary>
        /// Worked cases: IsLoaded true and HasErrors false gives Loaded. IsLoaded false gives
        /// Loading, whatever HasErrors says. A null station, or a loaded station with errors, gives
        /// Error.
        /// </summary>
        private ListViewState GetState(LiveRadioStream liveRadio)
        {
            if(liveRadio == null)
            {
                return ListViewState.Error;
            }

            if(liveRadio.IsLoaded)
            {
                if(liveRadio.HasErrors)
                {
                    return ListViewState.Error;
                }

                return ListViewState.Loaded;
            }

            return ListViewState.Loading;
        }

        /// <summary>
        /// Shows the about section only when the sponsor profile has a non-empty blurb. Otherwise
        /// nothing is sent to the view, so a section shown earlier is not hidden again here.
        /// </summary>
        private void SetAboutThisStationText(LiveRadioStream station)
        {
            if(station != null
               && station.SponsorProfileObject != null
               && !String.IsNullOrEmpty(station.SponsorProfileObject.Blurb))
            {
                View.SetShowAbout(true);
                View.SetStationDescriptionText(station.SponsorProfileObject.Blurb);
            }
        }

        /// <summary>
        /// Resends the error text with the current service-accessible flag so the error view
        /// follows connection changes; ignored once disposed.
        /// </summary>
        private void session_ConnectionStatusChanged(object sender, ConnectionStatusArgs e)
        {
            if(!Disposed)
            {
                SetErrorText();
            }
        }

        private void SetErrorText()
        {
            View.SetLiveRadioErrorText(Localization.SelbevioCatalog.CouldntLoadContent, Session.IsSelbevioServiceAccessible);
        }

        /// <summary>
        /// Reloads by the stored typed key, fetching the station again with all the extra fields.
        /// </summary>
        protected virtual void view_RetryActivated(object sender, EventArgs args)
        {
            Load();
        }

        private void view_PlayActivated(object sender, EventArgs eventArgs)
        {
            // Does nothing until a station has loaded; the metric is sent before playback is
            // requested.
            if(LiveRadio != null)
            {
                SendActionEvent(SegmentIOEventType.PlayNowClicked);
                NavigationManager.Play(LiveRadio);
            }
        }

        private void view_ShareActivated(object sender, EventArgs eventArgs)
        {
            if(LiveRadio != null)
            {
                SendActionEvent(SegmentIOEventType.ShareClicked);
                // The sharing view receives the held station's key and type as navigation extras.
                var extras = new Dictionary<string, string>()
                {
                    { NavigationManager.EXTRAS_KEY, LiveRadio.ObjectKey },
                    { NavigationManager.EXTRAS_TYPE, LiveRadio.Type }
                };
                NavigationManager.Navigate(typeof(ISharingView), extras);
            }
        }

        private void view_FavoriteActivated(object sender, EventArgs eventArgs)
        {
            // Returns at once when no user is signed in, so no request is made and the button is
            // left unchanged.
            if(Session.CurrentUser == null || Disposed)
            {
                return;
            }

            // Target state, captured before the toggle, so the callback knows which direction it
            // answers and what to roll back to.
            var should_be_favorited = !is_favorited;
            pending_favorite_request = true;

            // On failure the button returns to its state before the click, and a toast names the
            // direction that failed. On success nothing is redrawn here; later IsInCollection
            // changes refresh the button through UpdateFavoriteStatus.
            Action<bool> callback = (success) =>
            {
                if(Disposed)
                {
                    return;
                }

                // Cleared before the failure branch so that later model changes can refresh the
                // button again.
                pending_favorite_request = false;

                if(!success)
                {
                    is_favorited = !should_be_favorited;
                    View.SetFavoriteStatus(is_favorited);

                    string error_message;

                    if(should_be_favorited)
                    {
                        error_message = Vernacular.Catalog.GetString("There was an error adding the station to your favorites");
                    }
                    else
                    {
                        error_message = Vernacular.Catalog.GetString("There was an error removing the station from your favorites");
                    }

                    DialogManager.ShowToast(ToastType.Error,
                        error_message,
                        true);
                }
            };

            // Optimistic flip: the view changes before the request is made. Example: with
            // is_favorited false, a click sets should_be_favorited to true and the icon shows
            // favorited; a failure sets it back to false.
            is_favorited = !is_favorited;
            View.SetFavoriteStatus(is_favorited);

            if(should_be_favorited)
            {
                SendActionEvent(SegmentIOEventType.AddToFavoritesClicked);
                Session.CurrentUser.Collection.AddToFavorites(LiveRadio, callback);
            }
            else
            {
                SendActionEvent(SegmentIOEventType.RemoveFromFavoritesClicked);
                Session.CurrentUser.Collection.RemoveFromFavorites(LiveRadio, callback);
            }
        }

        private void view_HeaderActionActivated(object sender, EventArgs args)
        {
            // Passes -1 and null as the index and user data, with the station currently held.
            View.ShowContextMenu(LiveRadio, -1, null);
        }

        private void view_MoreActivated(object sender, EventArgs args)
        {
            var extras = new Dictionary<string, string>()
            {
                { NavigationManager.EXTRAS_KEY, LiveRadio.SponsorUser.ObjectKey },
            };
            // Opens the user page of the station's sponsor by that user's key.
            NavigationManager.Navigate(typeof(IUserView), extras);
        }

        /// <summary>
        /// Reads LiveRadio, so it is only called after a non-null station has been assigned.
        /// </summary>
        private void SendLiveRadioViewedEvent()
        {
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.CatalogPageViewed, new Dictionary<string, object>()
            {
                { "objectKey", LiveRadio.ObjectKey.ToString() },
                { "objectName", LiveRadio.Name },
                { "objectTypeName", LiveRadio.GetType().Name }
            });
        }

        private void SendMoreByClickedEvent()
        {
            Session.Metrics.SendSegmentEvent(SegmentIOEventType.CatalogPageClicked, new Dictionary<string, object>()
            {
                { "linkType", Vernacular.Catalog.GetString("More By") }
            });
        }

        /// <summary>
        /// Every action metric carries the held station and the fixed page origin.
        /// </summary>
        private void SendActionEvent(SegmentIOEventType eventType)
        {
            SendActionMetrics(eventType, LiveRadio, METRICS_ORIGINATING_UI);
        }

        /// <summary>
        /// Only IsInCollection changes are handled. The button itself shows IsFullyInFavorites,
        /// which UpdateFavoriteStatus reads again.
        /// </summary>
        private void OnLiveRadioPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            if(args.PropertyName == "IsInCollection")
            {
                UpdateFavoriteStatus();
            }
        }

        private void UpdateFavoriteStatus()
        {
            // Skips while a request is pending, so a model event that arrives mid-request cannot
            // overwrite the optimistic state.
            if(LiveRadio == null || Disposed || pending_favorite_request)
            {
                return;
            }

            is_favorited = LiveRadio.IsFullyInFavorites;

            View.SetFavoriteStatus(is_favorited);
        }
    }
}
