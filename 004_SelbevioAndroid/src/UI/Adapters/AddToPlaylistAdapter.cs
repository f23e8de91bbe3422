/*
 * Builds the rows of a playlist picker as one flat list: an untitled header at position 0, a "new
 * playlist" row at position 1, then each PlaylistGroup as a section header followed by its
 * playlists. GetItemViewType, the indexer, GetInvolvement and Count all walk the groups with the
 * same arithmetic: subtract 2, then subtract each group's playlist count plus one. They must
 * change together. Header rows and the new-playlist row both map to a null model. GetView draws
 * headers itself, so PopulateView only sees null for the new-playlist row.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Util;
using Android.Views;

using Hyena;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Localization;

namespace Selbevio.Android.UI.Adapters
{
    public class AddToPlaylistAdapter : BaseListAdapter<Playlist, ListItemView>
    {
        /// <summary>
        /// Each group adds one header row plus one row per playlist, in list order.
        /// </summary>
        private readonly IList<PlaylistGroup> groups;
        /// <summary>
        /// Title for owned-group headers, looked up once at construction rather than on each header
        /// bind.
        /// </summary>
        private readonly string owned_title;
        
        public AddToPlaylistAdapter (Context context, IList<PlaylistGroup> groups) : base (context)
        {
            this.groups = groups;
            this.owned_title = Vernacular.Catalog.GetString ("YOURS");
        }
        
        /// <summary>
        /// ViewTypeCount is derived from this enum, so GetItemViewType has to return one of these
        /// values.
        /// </summary>
        protected enum ViewType
        {
            Header,
            Playlist,
        }
        
        /// <summary>
        /// Example with groups of 2 and 3 playlists: position 2 is the first header, 3 and 4 are
        /// its playlists, 5 is the second header, and 6 to 8 are its playlists.
        /// </summary>
        public override int GetItemViewType (int position)
        {
            if (position == 0)
                return (int) ViewType.Header;
            
            if (position == 1)
                return (int) ViewType.Playlist;

            // Factor out the 'new playlist' and 'empty header' positions.
            position -= 2;
            
            // Each group header
            foreach (var grp in groups) {
                if (position == 0)
                    return (int) ViewType.Header;
                
                // One header row plus the group's playlists; a position below this, after earlier
                // groups are subtracted, lies inside this group.
                int count = grp.Playlists.Count + 1;
                if (position < count) {
                    return (int) ViewType.Playlist;
                }
                position -= count;
            }
            
            return base.GetItemViewType (position);
        }

        /// <summary>
        /// Returns the playlist for a row, or null for every header, for the new-playlist row at
        /// position 1 and for positions past the end.
        /// </summary>
        public override Playlist this[int position] {
            get {
                if (position < 2) {
                    return null;
                }
                
                position -= 2;
                
                // Each group header
                foreach (var grp in groups) {
                    if (position == 0) {
                        return null;
                    }
                    
                    int count = grp.Playlists.Count + 1;
                    if (position < count) {
                        // Subtracting one skips the group's header; in the example above, position
                        // 4 becomes 2 and maps to the first group's second playlist, index 1.
                        return grp.Playlists[position - 1];
                    }
                    position -= count;
                }
                
                return null;
            }
        }

        /// <summary>
        /// Sums one header plus the playlists of each group, then adds the two fixed rows; groups
        /// of 2 and 3 playlists give 3 + 4 + 2 = 9.
        /// </summary>
        public override int Count {
            get {
                int count = 0;
                foreach (var grp in this.groups) {
                    count += 1 + grp.Playlists.Count;
                }
                return count + 2; // New playlist + empty header
            }
        }

        /// <summary>
        /// Returning false makes the list consult IsEnabled per row, so header rows are not
        /// selectable.
        /// </summary>
        public override bool AreAllItemsEnabled ()
        {
            return false;
        }

        public override bool IsEnabled (int position)
        {
            return GetItemViewType (position) != ((int)ViewType.Header);
        }

        public override int ViewTypeCount {
            get { return Enum.GetValues (typeof (ViewType)).Length; }
        }

        /// <summary>
        /// A null model here is the new-playlist row. Playlists owned by the signed-in user show
        /// only the song count; any other playlist shows the creator string, then the count.
        /// </summary>
        protected override void PopulateView (Playlist model, ListItemView view)
        {
            if (model == null) {
                view.SetText (Vernacular.Catalog.GetString ("New Playlist..."));
            } else {
                var user_key = Session.CurrentUser.ObjectKey;
                var length = SelbevioCatalog.GetSongCountString ((int) model.Length);
                string secondary;
                // Ownership is decided by comparing the playlist's owner key with the current
                // user's object key.
                if (model.OwnerKey == user_key) {
                    secondary = length;
                } else {
                    secondary = Vernacular.Catalog.Format ("{0} – {1}",
                        SelbevioCatalog.GetPlaylistCreatorString (model),
                        length
                    );
                }
                view.SetText (model.Name, secondary);
                view.SetSource (model);
            }
        }

        protected override ListItemView CreateView (int position, global::Android.Views.View.IOnClickListener activated_listener, global::Android.Views.View.IOnClickListener action_activated_listener)
        {
            return new ListItemView (Context, activated_listener, action_activated_listener);
        }

        /// <summary>
        /// Position 0 is handled first and always gets an empty title. Other header rows reuse the
        /// recycled view when it is a ListSectionHeaderView.
        /// </summary>
        public override global::Android.Views.View GetView (int position, global::Android.Views.View convertView, ViewGroup parent)
        {
            if (position == 0) {
                ListSectionHeaderView header = (convertView as ListSectionHeaderView) ?? new ListSectionHeaderView (Context, 0);
                header.Title = string.Empty;
                return header;
            }

            if (GetItemViewType (position) == ((int)ViewType.Header)) {
                ListSectionHeaderView header = (convertView as ListSectionHeaderView) ?? new ListSectionHeaderView (Context, 0);
                var involvement = GetInvolvement (position);
                // The title is assigned only when the row resolves to a known group involvement.
                if (involvement != PlaylistInvolvement.Unknown) {
                    string title = GetTitle (involvement);
                    header.Title = title;
                }
                return header;
            }

            return base.GetView (position, convertView, parent);
        }
        
        /// <summary>
        /// Maps a row to the Involvement of the group that contains it, header included; positions
        /// past every group give Unknown.
        /// </summary>
        protected virtual PlaylistInvolvement GetInvolvement (int position)
        {
            // Factor out the 'new playlist' position.
            position -= 2;
            
            // Each group header
            foreach (var grp in groups) {
                var list = grp.Playlists;
                int count = list.Count + 1;
                if (position < count) {
                    return grp.Involvement;
                }
                position -= count;
            }

            return PlaylistInvolvement.Unknown;
        }

        /// <summary>
        /// Owned uses the cached title, Collaborated and Subscribed look up their strings on each
        /// call, and any other value falls back to the "UNKNOWN" string.
        /// </summary>
        private string GetTitle (PlaylistInvolvement involvement)
        {
            switch (involvement) {
            case PlaylistInvolvement.Owned:
                return this.owned_title;
            case PlaylistInvolvement.Collaborated:
                return Vernacular.Catalog.GetString ("COLLABORATIONS");
            case PlaylistInvolvement.Subscribed:
                return Vernacular.Catalog.GetString ("SUBSCRIBED");
            }
            return Vernacular.Catalog.GetString ("UNKNOWN");
        }
    }
}
