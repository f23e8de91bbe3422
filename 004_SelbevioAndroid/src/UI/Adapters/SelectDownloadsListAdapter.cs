using System;
using System.Collections.Generic;
using System.Linq;

using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters {
    /// <summary>
    /// An adapter for select downloads fragment that returns different items depending on section
    /// </summary>
    public class SelectDownloadsListAdapter : BaseListAdapter<SelectDownloadListItem, ListItemView> {
        private IList<SelectDownloadListItem> track_list_items; //to allow indexing
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="context">Context - the activity context the adapter will use to create views</param>
        public SelectDownloadsListAdapter(Context context, int numRows) : base(context) {
            // The capacity only presizes the list; Count stays zero until TrackListItems is
            // assigned.
            this.track_list_items = new List<SelectDownloadListItem>(numRows);
        }

        /// <summary>
        /// SelectDownloadListItems - the items that will populate the rows in the adapter
        /// </summary>
        public IList<SelectDownloadListItem> TrackListItems {
            get { return track_list_items; }
            // Assigning replaces the list by reference and redraws at once; changing the list in
            // place does not notify the view.
            set {
                track_list_items = value;
                NotifyDataSetChanged ();
            }
        }

        private PlaceholderView CreatePlaceholderView() {
            return new PlaceholderView(this.Context);
        }

        private void PopulatePlaceholderView(int index, PlaceholderView view) {
            if (null != view) {
                view.Text = Convert.ToString (index);
            }
        }

        /// <summary>
        /// Row types come straight from the item's Type, so every value must be a valid view type;
        /// a missing item yields -1.
        /// </summary>
        public override int GetItemViewType (int position) {
            SelectDownloadListItem item = this[position];

            return null != item ? (int) item.Type : -1;
        }

        /// <summary>
        /// Placeholder rows are built and recycled here; every other type, and any missing item,
        /// goes to the base adapter.
        /// </summary>
        public override View GetView (int position, View convertView, ViewGroup parent) {
            SelectDownloadListItem item = this[position];

            if (item == null) {
                return base.GetView (position, convertView, parent);
            }

            switch (item.Type) {
                case SelectDownloadListItemType.Placeholder:
                    PlaceholderView placeholder_view = convertView as PlaceholderView;

                    // A recycled row of another class cannot be reused as a placeholder, so a
                    // fresh one is made.
                    if (null == placeholder_view) {
                        placeholder_view = this.CreatePlaceholderView ();
                    }
                    this.PopulatePlaceholderView (item.Index, placeholder_view);

                    return placeholder_view;
            }

            return base.GetView (position, convertView, parent);
        }

        /// <summary>
        /// Count - Override to allow for a varying number of total items
        /// </summary>
        public override int Count {
            // A null list counts as empty rather than throwing.
            get { return null != this.TrackListItems ? this.TrackListItems.Count : 0; }
        }

        /// <summary>
        /// Indexer to access the model given any position (example: downloads[i])
        /// </summary>
        public override SelectDownloadListItem this[int index] {
            get {
                // Indexes at or past the end give null instead of throwing; a negative index still
                // reaches the list.
                return null != this.TrackListItems && index < this.TrackListItems.Count ? this.TrackListItems[index] : null;
            }
        }

        /// <summary>
        /// CreateView - Implemented to return the view only, without any other modifications
        /// </summary>
        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activatedListener, global::Android.Views.View.IOnClickListener actionActivatedListener) {
            ListItemView list_item_view = new ListItemView (this.Context, activatedListener, actionActivatedListener);
            list_item_view.SetBackgroundResource (Resource.Drawable.selector_list_item_background);
            return list_item_view;
        }

        /// <summary>
        /// Populates the view with the data in the given model
        /// </summary>
        /// <param name="listItem"> listItem to populate the view with</param>
        /// <param name="view">The view to populate</param>
        protected override void PopulateView (SelectDownloadListItem listItem, ListItemView view) {
            // Only album track rows are filled; any other type keeps whatever the recycled view
            // last showed.
            if (null != view && null != listItem && listItem.Type == SelectDownloadListItemType.Track) {
                view.SetImageUri (listItem.IconUri);
                view.SetText (listItem.PrimaryText, listItem.SecondaryText);
                view.SetBadgeIcon (listItem.BadgeState);
                view.SetExplicitOrClean (listItem.ExplicitState);
                view.ShowExplicitLabel (listItem.ExplicitState == ExplicitState.Explicit);
            }
        }

        private class PlaceholderView : LinearLayout {
            private TextView text_view;

            /// <summary>
            /// Constructor
            /// </summary>
            /// <param name="context"></param>
            public PlaceholderView(Context context) : base(context) {
                LayoutInflater.From(context).Inflate (Resource.Layout.view_list_item_placeholder, this, true);

                SetBackgroundResource (Resource.Drawable.selector_list_item_background);

                text_view = FindViewById<TextView>(Resource.Id.list_item_placeholder_text);
            }

            /// <summary>
            /// Sets the text of the idex view
            /// </summary>
            public string Text {
                set {
                    if (null != text_view) {
                        text_view.Text = value;
                    }
                }
            }
        }
    }
}
