/*
 * Shows a label page, acting as the view for a LabelPresenter. The list carries two header rows
 * above the albums and artists: a label-station starter and a favorite toggle. Radio and favorite
 * taps reach the presenter through events bound directly to those header views' Click, so they
 * need CreateView to have run. The presenter fills the page through SetResults, SetFavoriteStatus
 * and the radio state setters. The adapter's more-actions are relayed as MoreActivated.
 */
using System;
using System.Text;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Vernacular;
using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android;
using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;
using Object = Syroza.Selbevio.Data.ObjectModel;
using static Syroza.Selbevio.SelbevioServices;

namespace Selbevio.Android.Fragments
{
    public class LabelFragment : BaseListFragment<LabelAdapter, Object, ListItemView>, ILabelView
    {
        View station_header;
        View favorite_header;
        TextView favorite_label_text;
        TextView play_station_text;
        TextView load_station_text;

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            // Null when the fragment has no arguments bundle.
            var extras_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
            AddPresenter<LabelPresenter>(() => new LabelPresenter(extras_key, this));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = base.CreateView(inflater, container, savedInstanceState);

            // The header is inflated without a parent and added to the list; its loading text
            // shares the artist-station id from the same TextHeader layout.
            station_header = inflater.Inflate(Resource.Layout.TextHeader, null);
            play_station_text = station_header.FindViewById<TextView>(Resource.Id.action_text);
            play_station_text.Text = Catalog.GetString("Start Label Station");
            load_station_text = station_header.FindViewById<TextView>(Resource.Id.artist_station_loading_text);

            ((ListView)AdapterView).AddHeaderView(station_header);

            // Added after the station header, so the favorite row appears beneath it.
            InitFavoriteButton(inflater);

            return view;
        }

        protected override void DestroyView ()
        {
            station_header = null;
            play_station_text = null;
            load_station_text = null;
            base.DestroyView ();
        }

        /// <summary>
        /// Paired with the removal in OnDestroyAdapter so a replaced adapter no longer raises
        /// MoreActivated.
        /// </summary>
        protected override void OnCreateAdapter(LabelAdapter adapter)
        {
            base.OnCreateAdapter(adapter);
            adapter.MoreActionActivated += adapter_MoreActionActivated;
        }

        protected override void OnDestroyAdapter(LabelAdapter adapter)
        {
            adapter.MoreActionActivated -= adapter_MoreActionActivated;
            base.OnDestroyAdapter(adapter);
        }

        public event EventHandler FavoriteActivated
        {
            add { favorite_header.Click += value; }
            remove { favorite_header.Click -= value; }
        }

        public event EventHandler ShareActivated;

        /// <summary>
        /// Sets the text and the heart icon together: filled when favorited, empty otherwise,
        /// placed at the left with default padding.
        /// </summary>
        public void SetFavoriteStatus(bool isFavorited, string favoriteText)
        {
            favorite_label_text.Text = favoriteText;
            var iconResource = isFavorited ? Resource.Drawable.HeartIcon : Resource.Drawable.HeartEmptyIcon;
            favorite_label_text.CompoundDrawablePadding = Resources.GetDimensionPixelSize(Resource.Dimension.default_padding);
            favorite_label_text.SetCompoundDrawablesWithIntrinsicBounds(iconResource, 0, 0, 0);
        }

        public void InitFavoriteButton(LayoutInflater inflater)
        {
            favorite_header = inflater.Inflate(Resource.Layout.FavoriteLabelHeader, null);
            favorite_label_text = favorite_header.FindViewById<TextView>(Resource.Id.favorite_label_text);

            ((ListView)AdapterView).AddHeaderView(favorite_header);
        }

        public event Action<object, Type> MoreActivated;

        public event EventHandler RadioActivated
        {
            add { station_header.Click += value; }
            remove { station_header.Click -= value; }
        }

        /// <summary>
        /// Re-raises the adapter's event with this fragment as the sender; the handler is copied
        /// first so it cannot turn null between the check and the call.
        /// </summary>
        void adapter_MoreActionActivated(object sender, Type type)
        {
            var handler = MoreActivated;
            if (handler != null) {
                handler (this, type);
            }
        }

        public void SetResults(ListModel<Album> albums, ListModel<Artist> artists)
        {
            // Every call builds a new adapter from both lists instead of updating the old one.
            Adapter = new LabelAdapter(Activity, albums, artists);
        }

        public void SetRadioEnabled(bool enabled)
        {
            // The loading text is hidden in either case, so a disabled radio shows no station text
            // at all.
            play_station_text.Visibility = enabled ? ViewStates.Visible : ViewStates.Gone;
            load_station_text.Visibility = ViewStates.Gone;
        }

        public void SetRadioLoading(bool loading)
        {
            // Exactly one of the two texts is visible: the loading text while loading, the start
            // text otherwise.
            play_station_text.Visibility = loading ? ViewStates.Gone : ViewStates.Visible;
            load_station_text.Visibility = loading ? ViewStates.Visible : ViewStates.Gone;
        }
    }
}
