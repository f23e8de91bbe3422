/*
 * Presenter for a list of an artist's nearby concerts. The constructor fetches the artist to set
 * the header title, then starts loading. Load looks the artist up offline and, when no local
 * artist exists, fetches it over the network with the concertsNearby extra. Choosing an event
 * opens its purchase page in a web view.
 */
namespace Syroza.Selbevio.UI.Presenters
{
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.Data.Models;
    using Syroza.Selbevio.UI.Views;
    using System;
    using System.Collections.Generic;
    using Syroza.Selbevio.Net;
    using Syroza.Data;
    using Syroza.Selbevio.Local;

    public class ArtistMoreLiveEventsPresenter : ListModelScopePresenter<LiveEvent, IArtistMoreLiveEventsView>
    {
        private const string TAG = "ArtistMoreLiveEventsPresenter";
        private const int ITEMS_PER_REQUEST = 30;

        private ObjectKey artist_key;
        private ArtistViewCategory type;
        private int count;
        private ScopeAction current_scope = ScopeAction.PlayCount;

        public ArtistMoreLiveEventsPresenter(IArtistMoreLiveEventsView view, Syroza.Data.ObjectKey artistKey, int count = ITEMS_PER_REQUEST) : base(view, false)
        {
            this.count = count;
            this.artist_key = artistKey;

            // PreferCache may answer from the cache. The Disposed check drops a reply that arrives
            // after the presenter is gone, and a null artist leaves the title unchanged.
            Session.ObjectModels.Get<Artist>(artistKey, artist =>
            {
                if (Disposed)
                    return;

                if (artist != null)
                {
                    view.HeaderView.Title = artist.Name;
                }
            }, ObjectModelLoadBehavior.PreferCache);

            Load();
        }

        /// <summary>
        /// Extra field list passed to GetWithExtras when no offline artist exists.
        /// </summary>
        private readonly static string[] ArtistInfoExtras = new string[] { "concertsNearby" };

        /// <summary>
        /// The result is set inside callbacks. It is returned only if the offline lookup calls back
        /// synchronously; otherwise null is returned and the later result is set on the view.
        /// index and useCache are ignored.
        /// </summary>
        protected override Data.Models.ListModel<Data.LiveEvent> Load(SelbevioResultCallback<Data.Models.ListModel<Data.LiveEvent>> callback, int index = 0, bool useCache = false)
        {
            // Stays null unless a callback runs before the method returns.
            ListModel<LiveEvent> results = null;
            // Set just before returning, so that set_results can tell whether the caller has
            // already taken the return value.
            bool returned = false;
            // The base class only shows the returned list, so a result that comes after the
            // return is set on the view here.
            Action<ListModel<LiveEvent>> set_results = list =>
                {
                    results = list;
                    if (returned && !Disposed)
                    {
                        SetList(list);
                    }
                };
            // If this offline lookup calls back synchronously with a local artist, that artist's
            // ConcertsNearby becomes the return value.
            Session.ObjectModels.Get<Data.Artist>(artist_key, cached_artist =>
                {
                    if (cached_artist != null)
                    {
                        set_results(cached_artist.ConcertsNearby);
                    }
                    else
                    {
                        // A null artist from this network request leaves the list unset.
                        var typedKey = new Data.TypedObjectKey { Type = (Data.ObjectType)"r", Key = artist_key };
                        Session.ObjectModels.GetWithExtras<Data.Artist>(typedKey, ArtistInfoExtras, artist =>
                            {
                                if (artist != null)
                                {
                                    set_results(artist.ConcertsNearby);
                                }
                            });
                    }
                }, ObjectModelLoadBehavior.OfflineOnly);

            // From here on, a late set_results call goes to SetList instead of to the return
            // value.
            returned = true;
            return results;
        }

        /// <summary>
        /// current_scope is assigned only at its declaration, so the scope is always PlayCount.
        /// </summary>
        protected override ScopeAction CurrentScope
        {
            get { return current_scope; }
        }

        protected override IList<ScopeAction> Scopes
        {
            get
            {
                return new List<ScopeAction>
                {
                    ScopeAction.PlayCount,
                    ScopeAction.Name,
                    ScopeAction.ReleaseDate,
                };
            }
        }

        protected override void view_ItemActivated(object sender, int index, int section, LiveEvent liveEvent)
        {
            // A null event is ignored; otherwise the purchase URL opens with the event name as its
            // title.
            if (liveEvent != null)
            {
                NavigationManager.NavigateToWebView(liveEvent.PurchaseUrl, liveEvent.EventName);
            }
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, LiveEvent liveEvent, object userData)
        {
        }
    }
}
