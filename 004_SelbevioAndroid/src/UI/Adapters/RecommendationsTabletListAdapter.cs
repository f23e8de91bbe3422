/*
 * Turns recommendation rows into one list entry per row. The constructor takes each row's first
 * recommendation as that row's entry and records which row it came from. PopulateView looks the
 * row up again and fills a TabletRecommendationRowView with its reason, either its seed or a
 * fallback label, and a nested grid of all its recommendations. Taps on the seed or on grid items
 * navigate to that source, while item actions go back to the view to show a source menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.UI.Adapters
{
    public class RecommendationsTabletListAdapter : ModelListAdapter<Source, TabletRecommendationRowView>
    {
        private readonly IRecommendedView RecommendationsView;
        /// <summary>
        /// Pairs each row's first recommendation with its row. Because it is a list, lookups scan
        /// it in order, and a repeated Source always resolves to the first row added with it.
        /// </summary>
        private readonly List<KeyValuePair<Source, RecommendationRow>> mapping = new List<KeyValuePair<Source, RecommendationRow>>();

        public RecommendationsTabletListAdapter(Context context, ListModel<Source> list, IEnumerable<RecommendationRow> rows, IRecommendedView view)
            : base(context, list)
        {
            RecommendationsView = view;
            // add rows to the mapping
            var newList = new ListModel<Source>();

            // The list argument only goes to the base constructor and is then replaced below. Each
            // row needs at least one recommendation, or indexing [0] throws.
            foreach (var row in rows)
            {
                mapping.Add(new KeyValuePair<Source, RecommendationRow>(row.Recommendations[0], row));
                newList.Add(row.Recommendations[0]); // create new list of only just seeds
            }

            // overrwrite the new list
            UpdateList(newList);
        }

        protected override TabletRecommendationRowView CreateView(int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            return new TabletRecommendationRowView(Context);
        }

        protected override void PopulateView(Source model, TabletRecommendationRowView view)
        {
            if (view == null)
            {
                throw new ArgumentNullException("view");
            }

            // Matches with ==, so the model must be one of the Source objects stored in the
            // constructor. First throws if no pair matches.
            var pair = mapping.Where(x => x.Key == model).First(); // grab the value
            var row = pair.Value;  // grab row

            // set reason
            view.ReasonLabel.Text = row.GetTabletReason();
            // non-seed label
            view.NonSeedLabel.Text = row.FromModule();

            // populate the seed if valid
            if (row.Seed != null)
            {
                var album = row.Seed as Album;
                var playlist = row.Seed as Playlist;
                string seedArtist = null;

                // Albums show their artist name under the seed and playlists show their owner. Any
                // other seed type gets null there.
                if (album != null) seedArtist = album.ArtistDisplayName;
                else if (playlist != null) seedArtist = playlist.OwnerName;

                view.SeedSourceView.SetSource(row.Seed, null, false);
                view.SeedSourceView.SetImageUri(row.Seed.IconUri);
                view.SeedSourceView.SetText(row.Seed.Name, seedArtist, null);

                // Removing the handler before adding it keeps a reused row view from having the
                // handler attached twice.
                view.SeedSourceView.Click -= OnSeedSourceClick;
                view.SeedSourceView.Click += OnSeedSourceClick;

                // visibility
                view.SeedSourceView.Visibility = ViewStates.Visible;
                view.NonSeedLabel.Visibility = ViewStates.Gone;
            }
            else
            {
                // clear visibility
                view.SeedSourceView.Visibility = ViewStates.Gone;
                view.NonSeedLabel.Visibility = ViewStates.Visible;
            }

            // set the sections using the adapter
            var adapter = new RecommendationsListAdapter(Context, row.Recommendations);
            adapter.ItemActivated += delegate(object sender, int index, int section, Source item)
            {
                NavigationManager.Navigate(item, null);
            };

            adapter.ItemActionActivated += delegate(object sender, int index, int section, Source item, object userData)
            {
                RecommendationsView.ShowSourceMenu(item, index, userData);
            };

            view.RecommendationsGrid.Adapter = adapter;            
        }

        private void OnSeedSourceClick(object sender, EventArgs e)
        {
            var view = sender as GridListItemView;
            NavigationManager.Navigate(view.Source, null);
        }
    }
}
