/*
 * Lists the tracks of a source, numbering each row and optionally showing artwork and artist
 * names. The track matching SelectedTrack gets its own view type and a SelectedListItemView. Each
 * display setter calls NotifyDataSetChanged only when its value actually changes. Row numbers are
 * the album's track numbers when the album has all of them, otherwise 1-based list positions.
 */
using System;

using Android.Content;
using Android.Views;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;

namespace Selbevio.Android.UI.Adapters
{
	public class TrackListAdapter : ModelListAdapter<Track, ListItemView> {
		/// <summary>
		/// Source the tracks belong to; it is passed to each row and consulted by GetIndex.
		/// </summary>
		Source track_source_context;
		
		bool display_artists;
		ObjectKey selected_track;
		bool synced_only;
		bool display_artwork;

		public TrackListAdapter (Context context, ListModel<Track> list, Source trackSourceContext, bool displayArtwork, bool displayArtists, ObjectKey selectedTrack, bool syncedOnly = false)
			: base (context, list)
		{
			this.display_artists = displayArtists;
			this.selected_track = selectedTrack;
			this.track_source_context = trackSourceContext;
			this.synced_only = syncedOnly;
			this.display_artwork = displayArtwork;
		}
		
		public override bool AreAllItemsEnabled ()
		{
			return true;
		}
		
		public bool DisplayArtists {
			get { return display_artists; }
			set {
				if (display_artists != value) {
					display_artists = value;
					// Refreshing only on a real change avoids redrawing when the same value is set
					// again.
					NotifyDataSetChanged ();
				}
			}
		}

		public ObjectKey SelectedTrack {
			get { return selected_track; }
			set {
				if (selected_track != value) {
					selected_track = value;
					NotifyDataSetChanged ();
				}
			}
		}
		
		public bool SyncedOnly {
			get { return synced_only; }
			set {
				// For bools, ^ is true only when the old and new values differ.
				if (synced_only ^ value) {
					synced_only = value;
					NotifyDataSetChanged ();
				}
			}
		}
		
		public bool DisplayArtwork {
			get { return display_artwork; }
			set {
				if (display_artwork ^ value) {
					display_artwork = value;
					NotifyDataSetChanged ();
				}
			}
		}
		
		enum ViewType {
			Default = 0,
			Selected = 1
		}
		
		public override int ViewTypeCount {
			// Two, one per ViewType value, so Android keeps Selected and Default rows in separate
			// recycling pools.
			get { return Enum.GetValues (typeof (ViewType)).Length; }
		}

		public override int GetItemViewType (int position)
		{
			return (int) GetViewType (position);
		}
		
		ViewType GetViewType (int position)
		{
			// ObjectKey.Empty means nothing is selected, so every row is Default.
			if (SelectedTrack != ObjectKey.Empty) {
				Track track = this[position];
				if (track != null && track.ObjectKey == SelectedTrack) {
					return ViewType.Selected;
				}
			}
			
			return ViewType.Default;
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			ViewType type = GetViewType (position);

			if (type == ViewType.Selected) {
				// IsSingleLine is fixed when the view is created and is true when artist names are
				// hidden.
				return new SelectedListItemView (Context, activated_listener, action_activated_listener) { IsSingleLine = !DisplayArtists };
			}
			
			return new ListItemView (Context, activated_listener, action_activated_listener) { IsSingleLine = !DisplayArtists };
		}

		protected override void PopulateView (Track model, ListItemView view)
		{
			if (view == null) {
				return;
			}

			string artist = string.Empty;
			
			if (display_artists && model != null) {
				artist = model.ArtistDisplayName;
			}

			// GetIndex reads the row's position from the view's Tag.
			string number = GetIndex (model, view.Tag as ListItemPositionInfo).ToString ();

			string primary = model != null ? model.Name : null;

			// if we are showing the song artwork just prepend the track number to the title
			if (primary != null && display_artwork && !String.IsNullOrEmpty (number)) {
				// With artwork the number is put into the title, so track 3 "Intro" reads "3.
				// Intro"; without artwork the number goes to SetIndex and the image area is
				// hidden.
				primary = String.Format ("{0}. {1}", number, primary);
			} else if (!String.IsNullOrEmpty (number) && !display_artwork) {
				view.SetIndex (number);
			}

			if (display_artwork) {
				// model must be non-null on this path.
				view.SetImageUri (model.IconUri);
			} else {
				view.FlipperVisibility = global::Android.Views.ViewStates.Gone;
			}

			view.SetText (primary, artist, null);
			view.SetSource (model, track_source_context, false);
			
			// force a tappable rect for keyboard selection
			view.SetBackgroundResource (Resource.Color.activity_background);
		}

		private int GetIndex (Track model, ListItemPositionInfo info)
		{
			int index = 0;

			// Album track numbers are used only when AreAllTrackNumbersAvailable holds for the
			// current SyncedOnly setting; otherwise position 0 becomes 1, and without position
			// info the index stays 0.
			if (track_source_context is Album && track_source_context.AreAllTrackNumbersAvailable (SyncedOnly)) {				
				index = model.TrackNumber;
			} else if (info != null) {
				index = 1 + info.PositionInList;
			}

			return index;
		}
	}
}
