/*
 * Feeds the player's list, which has three sections: tracks now playing, queued sources and one
 * autoplay station row. Callers push state through SetNowPlayingSections or SetQueueOnly, and each
 * rebuilds the displayed results and then refreshes the list. The base multi-type adapter asks
 * this class for section sizes and entries. Each position maps to a view type, from which
 * CreateView builds a player row or returns the shared autoplay footer. PopulateView sets texts,
 * the image and the source, and for now-playing tracks the sequence number or playing indicator.
 * Section headers are created and filled hidden.
 */
using System;
using System.Collections.Generic;

using Android.Content;
using Android.Content.Res;
using Android.Views;

using Syroza.Selbevio;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;

namespace Selbevio.Android.UI.Adapters {
	public class PlayerListAdapter : MultiTypeListAdapter <PlayerListSection> {
		
		public const string TAG = "PlayerListAdapter";
		
		/// <summary>
		/// The explicit ids 0 to 6 match the seven values ViewTypeCount reports.
		/// </summary>
		protected enum NowPlayingViewType
		{
			Header = 0,
			Result = 1,
			More = 2,
			AutoPlayFooter = 3,
			QueuedSource = 4,
			SingleLineTrack = 5,
			MultiLineTrack = 6,
		}
		
		Source now_playing_source;
		/// <summary>
		/// Indexed in parallel with now_playing_tracks by position within the now-playing section.
		/// </summary>
		List <PlaybackKey> now_playing_keys;
		ListModel <Track> now_playing_tracks;
		ListModel <Source> queue;
		
		ColorStateList original_text_color;
		AutoplayFooterView autoplay_footer;
		
		/// <summary>
		/// The station section has one row only while this is true.
		/// </summary>
		public bool ShowAutoPlayFooter;
		bool display_artists;
		
		/// <summary>
		/// Sections in order: the now-playing tracks, the queued sources, then the autoplay station
		/// shown by autoplayFooter.
		/// </summary>
		public PlayerListAdapter (Context context, AutoplayFooterView autoplayFooter, bool displayArtists)
			: base (context, new List<PlayerListSection> {
				new PlayerListSection (PlayerListSection.ValueType.NowPlaying),
				new PlayerListSection (PlayerListSection.ValueType.Queue),
				new PlayerListSection (PlayerListSection.ValueType.Station),
			})
		{
			autoplay_footer = autoplayFooter;
			display_artists = displayArtists;
		}
		
		protected override int InitialDisplayCount {
			get {
				return 0;
			}
		}
		
		protected override bool ShowEmptySectionHeaders {
			get {
				return true;
			}
		}
		
		/// <summary>
		/// Replaces only the queue and leaves now-playing data as it was. Results are rebuilt
		/// before the list is notified, and the method always returns true.
		/// </summary>
		public bool SetQueueOnly (ListModel <Source> newQueue)
		{
			queue = newQueue;
			
			SetupDisplayedResults ();
			
			NotifyDataSetChanged ();
			 
			return true;
		}
		
		public void SetNowPlayingSections (Source nowPlayingSource, List <PlaybackKey> nowPlayingKeys, ListModel <Track> nowPlayingTracks, ListModel <Source> queuedSources, Station selectedStation)
		{
			now_playing_source = nowPlayingSource;
			now_playing_keys = nowPlayingKeys;
			now_playing_tracks = nowPlayingTracks;
			queue = queuedSources;
			
			SetupDisplayedResults ();
			
			NotifyDataSetChanged();
		}
		
		public bool DisplayArtists {
			get {
				return display_artists;
			}
			
			set {
				// The list is notified only on a real change. A change moves track rows between
				// the single-line and multi-line view types.
				if (display_artists != value) {
					display_artists = value;
					NotifyDataSetChanged ();
				}
			}
		}
		
		public override int ViewTypeCount {
			get {
				return Enum.GetValues (typeof (NowPlayingViewType)).Length;
			}
		}
		
		public override int GetItemViewType (int position)
		{
			return (int) GetViewType (position);
		}
		
		NowPlayingViewType GetViewType (int position)
		{
			var model = this[position];
			
			// A position whose entry is null is treated as a header row.
			if (model == null) {
				return NowPlayingViewType.Header;
			}
			
			switch (GetType (position).Value) {
			case PlayerListSection.ValueType.NowPlaying:
				// In the now-playing section a non-track entry uses the footer type. Every queue
				// entry is a QueuedSource, and the station row is the footer.
				if (model is Track) {
					return DisplayArtists ? NowPlayingViewType.MultiLineTrack : NowPlayingViewType.SingleLineTrack;
				} else {
					return NowPlayingViewType.AutoPlayFooter;
				}
				
			case PlayerListSection.ValueType.Queue:
				return NowPlayingViewType.QueuedSource;
				
			case PlayerListSection.ValueType.Station:
				return NowPlayingViewType.AutoPlayFooter;
				
			default:
				return NowPlayingViewType.Result;
			}
		}
		
		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			switch (GetViewType (position)) {
			case NowPlayingViewType.AutoPlayFooter:
				// Returns the one footer instance passed to the constructor, not a new view.
				// Header, Result and More fall to the default and get null.
				return autoplay_footer;
				
			case NowPlayingViewType.QueuedSource:
				var queued_view = new PlayerListItemView (Context, activated_listener, action_activated_listener);
				
				// Queued rows get a square image sized by the dimension resource.
				var image_size = Context.Resources.GetDimensionPixelSize (Resource.Dimension.dimen_player_list_queued_source_image_size);
				queued_view.ImageView.LayoutParameters.Height = image_size;
				queued_view.ImageView.LayoutParameters.Width = image_size;
				
				return queued_view;
				
			case NowPlayingViewType.MultiLineTrack:
				return new PlayerListItemView (Context, activated_listener, action_activated_listener) { IsSingleLine = false };
				
			case NowPlayingViewType.SingleLineTrack:
				return new PlayerListItemView (Context, activated_listener, action_activated_listener) { IsSingleLine = true };
				
			default:
				return null;
			}
		}
		
		protected override void PopulateSectionHeaderView (PlayerListSection type, string title, ListSectionHeaderView headerView)
		{
			// Header rows stay in the list because ShowEmptySectionHeaders is true, but they are
			// hidden both when created and when populated.
			headerView.Hide ();
		}
		
		protected override void PopulateView (ObjectModel model, ListItemView view)
		{
			// Null views and the footer have nothing to fill.
			if (view == null) {
				return;
			} else if (view is AutoplayFooterView) {
				return;
			}
			
			// The section comes from the position info stored in the Tag during GetView.
			var info = view.Tag as ListItemPositionInfo;
			var section_type = (PlayerListSection.ValueType)info.Section;
			
			var source = model as Source;
			var track = model as Track;
			
			var playback_source = source;
			
			// SetSource receives the row's item together with the source playing it. In the
			// now-playing section that is the now-playing source; elsewhere both are the item.
			if (section_type == PlayerListSection.ValueType.NowPlaying) {
				playback_source = now_playing_source;
			}
			
			string primary_text = source.GetPrimaryText ();
			string secondary_text = null;
			string tertiary_text = null;
			Uri image_uri = null;
			
			// For multi-line now-playing tracks, playing from a Station or a single Track shows
			// the track's own secondary text; otherwise it shows just the artist name.
			if (track != null && !view.IsSingleLine) {
				switch (section_type) {
				case PlayerListSection.ValueType.NowPlaying:
					var show_station = now_playing_source is Station || now_playing_source is Track;
					secondary_text = show_station ? track.GetSecondaryText () : track.ArtistName;
					break;
					
				case PlayerListSection.ValueType.Queue:
					break;
				}
			}
			
			// Non-tracks and every queue row use the source's secondary and tertiary text and its
			// icon. Tracks outside the queue keep a null image URI.
			if (track == null || section_type == PlayerListSection.ValueType.Queue) {
				secondary_text = source.GetSecondaryText ();
				tertiary_text = source.GetTertiaryText (true);
				image_uri = source.IconUri;
			}
			
			view.SetText (primary_text, secondary_text, tertiary_text);
			
			view.SetImageUri (image_uri);
			view.SetSource (source, playback_source);
			
			PopulateView_Post (model, view);
		}
		
		/// <summary>
		/// For tracks in the now-playing section, shows either a 1-based number or the playing
		/// indicator.
		/// </summary>
		void PopulateView_Post (ObjectModel model, ListItemView view)
		{
			var track = model as Track;
			
			var info = view.Tag as ListItemPositionInfo;
			var section_type = (PlayerListSection.ValueType)info.Section;
			var position = info.PositionInSource;
			
			// Skips non-tracks, queue rows and positions beyond now_playing_tracks, so
			// now_playing_keys is indexed only within that range.
			if (track == null ||  section_type == PlayerListSection.ValueType.Queue || now_playing_tracks == null || position >= now_playing_tracks.Count) {
				return;
			}
			
			if (section_type == PlayerListSection.ValueType.NowPlaying) {
				var key = now_playing_keys [position];
				
				// SequencerIndex is zero-based, so a key with index 0 shows 1.
				view.SetIndex (key.SequencerIndex + 1);
				
				// The row of the key now playing shows the indicator image instead of its number.
				// The image is set only when the image view has no drawable yet.
				if (SelbevioPlayerFrontend.CurrentPlaybackKey == key) {
					if (view.ImageView != null && view.ImageView.Drawable == null) {
						view.ImageView.SetImageResource (Resource.Drawable.now_playing_indicator);
					}
					view.ImageVisibility = ViewStates.Visible;
					view.IndexVisibility = ViewStates.Invisible;
				} else {
					view.ImageVisibility = ViewStates.Invisible;
					view.IndexVisibility = ViewStates.Visible;
				}
			} else {
				// Tracks in any other section hide both the number and the image.
				view.ImageVisibility = view.IndexVisibility = ViewStates.Gone;
			}
			
			if (original_text_color == null) {
				original_text_color = Context.Resources.GetColorStateList (Resource.Color.textColorPrimary);
			}
		}
		
		protected override ListSectionHeaderView CreateSectionHeaderView ()
		{
			var header = base.CreateSectionHeaderView ();
			header.Hide ();
			return header;
		}
		
		protected override void GetMoreResultsStrings (PlayerListSection type, long count, out string title, out string description)
		{
			title = null;
			description = null;
		}
		
		protected override long GetCountForType (PlayerListSection type)
		{
			return GetSizeForType (type);
		}
		
		protected override long GetSizeForType (PlayerListSection playerListSection)
		{
			var t =  playerListSection.Value;
			
			if (t == PlayerListSection.ValueType.NowPlaying) {
				// A list that is not loaded or has errors counts as empty.
				return ((now_playing_tracks == null) || (!now_playing_tracks.IsLoaded) || now_playing_tracks.HasErrors) ? 0 : now_playing_tracks.Count;
			} else if (t == PlayerListSection.ValueType.Queue) {
				// The queue also counts as empty while the service is not accessible.
				return ((queue == null) || (!queue.IsLoaded) || queue.HasErrors || !Session.IsSelbevioServiceAccessible) ? 0 : queue.Count;
			} else if (t == PlayerListSection.ValueType.Station) {
				return ShowAutoPlayFooter ? 1 : 0;
			}
			
			return 0;
		}
		
		protected override ObjectModel GetObjectEntry (PlayerListSection playerListSection, int index)
		{
			var t = playerListSection.Value;
			
			if (t == PlayerListSection.ValueType.NowPlaying) {
				return (now_playing_tracks == null || !now_playing_tracks.IsLoaded) ? null : now_playing_tracks [index];
			
			} else if (t == PlayerListSection.ValueType.Queue) {
				return (queue == null || !queue.IsLoaded) ? null : queue [index] as Source;
				
			} else if (t == PlayerListSection.ValueType.Station) {
				// A new AutoPlayStation for the current user's autoplay key is built on each call.
				return new AutoPlayStation (Session.CurrentUser.AutoplayKey);
			}

			return null;
		}
		
		protected override string GetHeaderTitle (PlayerListSection playerListSection)
		{
			return null;
		}
	}
}
