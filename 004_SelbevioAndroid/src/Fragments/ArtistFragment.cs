/*
 * Shows an artist page, acting as the view for an ArtistPresenter. A ViewFlipper switches between
 * the main list and a biography web page, following the header's scope. The list carries two
 * header rows, a station starter and a favorite toggle, plus an optional footer when live events
 * exist. The presenter drives the page through the Set* methods. User actions go back out through
 * events: some are relayed from the adapter, and others are bound straight to the header views'
 * Click events, so those views must exist first. Links tapped inside the bio are routed through
 * the app's navigation instead of loading inside the WebView.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Webkit;
using Android.Widget;
using Android.Views;
using Vernacular;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Net;
using static Syroza.Selbevio.SelbevioServices;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Syroza.Selbevio;

namespace Selbevio.Android.Fragments
{
    public class ArtistFragment :
        BaseListFragment<ArtistAdapter, ObjectModel, ListItemView>,
        IArtistView
    {
        class ArtistBioWebViewClient : WebViewClient
        {
            static SelbevioResultCallback<ObjectModel> gp;

            public ArtistBioWebViewClient ()
            {
            }

            /// <summary>
            /// A root-relative path longer than "/" is resolved to an object by the web service and
            /// navigated to in-app. A bare "/" opens the partner's base URI. Any other URL is
            /// opened externally. Returning true stops the WebView from loading the URL itself.
            /// </summary>
            public override bool ShouldOverrideUrlLoading (WebView view, string url)
            {
                if (url.StartsWith ("/") && url.Length > 1) {
                    WebService.GetObjectFromUrl (
                        (r) => { NavigationManager.Navigate (r.Result); },
                        url);
                } else if (url.StartsWith ("/")) {
                    NavigationManager.NavigateToExternalUri (Partner.BaseUri);
                } else {
                    NavigationManager.NavigateToExternalUri (new Uri (url));
                }

                return true;
            }
        }

        ViewFlipper artist_flipper;
        ViewFlipper bio_flipper;
        WebView bio_view;
        View station_header;
        View favorite_header;
        TextView play_station_text;
        TextView load_station_text;
        TextView favorite_artist_text;

        /// <summary>
        /// Swaps in the model layout, which holds the flippers and bio WebView that CreateView
        /// looks up.
        /// </summary>
        protected override int ListLayout
        {
            get { return Resource.Layout.Model; }
        }

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            // Null when the fragment has no arguments bundle.
            var extras_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
            AddPresenter<ArtistPresenter>(() => new ArtistPresenter (extras_key, this, true));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.CreateView(inflater, container, savedInstanceState);

            artist_flipper = view.FindViewById<ViewFlipper>(Resource.Id.view_flipper);

            bio_flipper = view.FindViewById<ViewFlipper>(Resource.Id.artist_info_flipper);

            bio_view = view.FindViewById<WebView>(Resource.Id.artist_bio);
            bio_view.SetWebViewClient(new ArtistBioWebViewClient());

            // Inflated without a parent and added as a list header, so it scrolls with the list
            // and its Click becomes ArtistRadioActivated.
            station_header = inflater.Inflate(Resource.Layout.TextHeader, null);
            play_station_text = station_header.FindViewById<TextView>(Resource.Id.action_text);
            play_station_text.Text = Catalog.GetString("Start Artist Station");
            load_station_text = station_header.FindViewById<TextView>(Resource.Id.artist_station_loading_text);

            ((ListView)AdapterView).AddHeaderView(station_header);

            // Called after the station header is added, so the favorite row sits below it, since
            // ListView shows headers in the order they were added.
            InitFavoriteButton(inflater);

            // Paired with the removal in DestroyView; scope changes drive artist_flipper.
            HeaderView.ScopeChanged += header_ScopeChanged;
            
            return view;
        }

        protected override void DestroyView ()
        {
            HeaderView.ScopeChanged -= header_ScopeChanged;

            artist_flipper = null;
            bio_flipper = null;
            bio_view = null;

            station_header = null;
            play_station_text = null;
            load_station_text = null;

            base.DestroyView ();
        }

        protected override void OnCreateAdapter(ArtistAdapter adapter)
        {
            base.OnCreateAdapter(adapter);
            adapter.MoreActionActivated += adapter_MoreActionActivated;
        }

        protected override void OnDestroyAdapter(ArtistAdapter adapter)
        {
            adapter.MoreActionActivated -= adapter_MoreActionActivated;
            base.OnDestroyAdapter(adapter);
        }

        void header_ScopeChanged(ScopeAction scope)
        {
            // Child 1 of the flipper is the bio page; every other scope shows child 0.
            artist_flipper.DisplayedChild = scope == ScopeAction.ArtistBio ? 1 : 0;
        }

        public event Action<object, ArtistViewCategory> MoreActivated;
        public event EventHandler ShareArtistActivated;
        /// <summary>
        /// Binds subscribers directly to the header's Click, so subscribing is only possible after
        /// CreateView has created station_header.
        /// </summary>
        public event EventHandler ArtistRadioActivated
        {
            add { station_header.Click += value; }
            remove { station_header.Click -= value; }
        }

        void adapter_MoreActionActivated(object sender, ArtistViewCategory type)
        {
            var handler = MoreActivated;
            if (handler != null) {
                handler(this, type);
            }
        }

        /// <summary>
        /// The footer is added only when the artist info has at least one live event; the adapter
        /// is then rebuilt from the artist, info and category keys.
        /// </summary>
        public void SetResults(Artist artist, ArtistInfo info, System.Collections.Generic.IList<ArtistViewCategory> keys)
        {
            if (info.LiveEvents != null && info.LiveEvents.Any()) {
                var inflater = (LayoutInflater)Activity.GetSystemService(Context.LayoutInflaterService);
                var footerRequiresBuyTickets = inflater.Inflate(Resource.Layout.FooterButtonRequiredByRadioPolicy, null);
                ((ListView)AdapterView).AddFooterView(footerRequiresBuyTickets);
            }
            Adapter = new ArtistAdapter(Activity, artist, info, keys);
        }

        public void SetBio(string bioHtml)
        {
            // An empty or null bio shows flipper child 0; otherwise the bio is rendered and child
            // 1 is shown.
            if (!string.IsNullOrEmpty(bioHtml)) {
                const string css = "<style type='text/css'>\n"
    + "        body {\n"
    + "            -webkit-touch-callout: none;\n"
    + "\n"
    + "            font-size:   15px;\n"
    + "            color:       #32393D;\n"
    + "            line-height: 24px;\n"
    + "\n"
    + "            margin:           26pt;\n"
    + "            background-color: #fff;\n"
    + "        }\n"
    + "        a:link {\n"
    + "            color:           #32393D;\n"
    + "            font-style:      normal;\n"
    + "            text-decoration: underline;\n"
    + "        }\n"
    + "        h1 {\n"
    + "            margin: 30pt 0pt 25pt;\n"
    + "\n"
    + "            font-size:   15px;\n"
    + "            line-height: 0px;\n"
    + "        }\n"
    + "    </style>";
                
                // Wraps the bio in a full page with the inline style block and a localized
                // "Biography" heading above the bio markup.
                var html = string.Format("<html><head>{0}</head><body><h1>{1}</h1>{2}</body></html>",
                                         css, Catalog.GetString("Biography"), bioHtml);
                
                // A null encoding passes the data without base64; only '#' is percent-escaped, and
                // the bio HTML is otherwise put in as is.
                bio_view.LoadData(html.Replace("#", "%23"), "text/html", null);
                bio_flipper.DisplayedChild = 1;
            } else {
                bio_flipper.DisplayedChild = 0;
            }
        }

        public void SetArtistStationName(string artistName)
        {
        }

        public void InitFavoriteButton(LayoutInflater inflater)
        {
            favorite_header = inflater.Inflate(Resource.Layout.FavoriteArtistHeader, null);
            favorite_artist_text = favorite_header.FindViewById<TextView>(Resource.Id.favorite_artist_text);

            ((ListView)AdapterView).AddHeaderView(favorite_header);
        }

        public void SetArtistRadioEnabled(bool enabled)
        {
            // Disabling hides the start text, and the loading text is always hidden here, so a
            // disabled station shows neither.
            play_station_text.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
            load_station_text.Visibility = ViewStates.Gone;
        }

        public void SetArtistRadioLoading(bool loading)
        {
            // The two texts are mutually exclusive: loading shows only the loading text, otherwise
            // only the start text.
            play_station_text.Visibility = loading ? ViewStates.Gone : ViewStates.Visible;
            load_station_text.Visibility = loading ? ViewStates.Visible : ViewStates.Gone;
        }

        public void SetFavoriteText(string text)
        {
            favorite_artist_text.Text = text;
        }

        public void SetIsFavorited(bool isFavorited)
        {
            // Picks the filled heart when favorited, else the empty one, drawn at the left of the
            // text with the default padding.
            var iconResource = isFavorited ? Resource.Drawable.HeartIcon : Resource.Drawable.HeartEmptyIcon;
            favorite_artist_text.CompoundDrawablePadding = Resources.GetDimensionPixelSize(Resource.Dimension.default_padding);
            favorite_artist_text.SetCompoundDrawablesWithIntrinsicBounds(iconResource, 0, 0, 0);
        }

        /// <summary>
        /// As with ArtistRadioActivated, subscribers attach to the favorite header's Click and need
        /// CreateView to have run.
        /// </summary>
        public event EventHandler FavoriteActivated
        {
            add { favorite_header.Click += value; }
            remove { favorite_header.Click -= value; }
        }

    }
}
