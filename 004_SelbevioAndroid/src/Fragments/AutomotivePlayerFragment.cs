/*
 * Shows the automotive player screen and acts as the IPlayerView for an AutomotivePlayerPresenter
 * created in CreatePresenters. The clickable events forward subscriptions straight to the buttons'
 * Click events, so they can only be subscribed after CreateView has assigned those buttons;
 * otherwise the accessor hits a null field. State comes in through setters that update icons,
 * labels, the read-only seek bar and a background image, which is reloaded only when its URL
 * changes. If the fragment arguments carry a source key, CreateView loads that source into
 * SelbevioPlayerFrontend.
 */
using System;
using System.Text;

using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;

using Vernacular;
using Syroza;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Selbevio.Android.UI;

namespace Selbevio.Android.Fragments
{
	public class AutomotivePlayerFragment : BaseFragment, IPlayerView
	{
		const string TAG = "AutomotivePlayerFragment";
		
		/// <summary>
		/// Used for both the width and the height requested from the image store.
		/// </summary>
		private static readonly int BACKGROUND_IMAGE_SIZE = 600;
		public ViewGroup player_content_background;
		public AsyncImageView player_background_image;
		ImageButton play_button;
		ImageButton next_button;
		ImageButton prev_button;
		ViewSwitcher track_buffering_switcher;
		TextView current_time_text;
		TextView duration_time_text;
		TextView stream_quality_text;
		SeekBar seek_bar;
		public ImageButton shuffle_button;
		public ImageButton repeat_mode_button;
		public TextView track_name_songinfo_text;
		public TextView artist_name_songinfo_text;
		ViewSwitcher shuffle_voting_switcher;
		ViewSwitcher repeat_voting_switcher;
		public ImageButton vote_up_button;
		public ImageButton vote_down_button;
		ImageButton more_button;
		ImageButton favorite_button;
		
		/// <summary>
		/// URL of the image currently shown, compared in SetTrackInfo so the same artwork is not
		/// reloaded for every track-info update.
		/// </summary>
		String last_background_url;
		
		protected override void CreatePresenters (Bundle savedInstanceState)
		{
			base.CreatePresenters (savedInstanceState);
			AddPresenter (() => new AutomotivePlayerPresenter(this, true));
			
		}
		
		protected override View CreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.fragment_automotive_player, container, false);
			
			player_content_background = view.FindViewById<ViewGroup> (Resource.Id.player_content_background);
			player_background_image = view.FindViewById<AsyncImageView> (Resource.Id.player_background_image);
			
			play_button = view.FindViewById<ImageButton> (Resource.Id.play_button);
			next_button = view.FindViewById<ImageButton> (Resource.Id.next_button);
			prev_button = view.FindViewById<ImageButton> (Resource.Id.prev_button);
			track_buffering_switcher = view.FindViewById<ViewSwitcher> (Resource.Id.track_buffering_switcher);
			current_time_text = view.FindViewById<TextView> (Resource.Id.current_time_text);
			duration_time_text = view.FindViewById<TextView> (Resource.Id.duration_time_text);
			stream_quality_text = view.FindViewById<TextView> (Resource.Id.stream_quality_text);
			seek_bar = view.FindViewById<SeekBar> (Resource.Id.seek_bar);
			// An empty drawable hides the thumb, and disabling the bar stops user seeking, so the
			// bar only displays progress.
			seek_bar.SetThumb (new BitmapDrawable());
			seek_bar.Enabled = false;
			shuffle_button = view.FindViewById<ImageButton> (Resource.Id.shuffle_button);
			repeat_mode_button = view.FindViewById<ImageButton> (Resource.Id.repeat_mode_button);
			
			track_name_songinfo_text = view.FindViewById<TextView> (Resource.Id.track_name_songinfo_text);
			artist_name_songinfo_text = view.FindViewById<TextView> (Resource.Id.artist_name_songinfo_text);
			
			shuffle_voting_switcher = view.FindViewById<ViewSwitcher> (Resource.Id.shuffle_voting_switcher);
			vote_up_button = view.FindViewById<ImageButton> (Resource.Id.vote_up_button);
			
			repeat_voting_switcher = view.FindViewById<ViewSwitcher> (Resource.Id.repeat_voting_switcher);
			vote_down_button = view.FindViewById<ImageButton> (Resource.Id.vote_down_button);
			
			more_button = view.FindViewById<ImageButton> (Resource.Id.more_button);
			favorite_button = view.FindViewById<ImageButton> (Resource.Id.favorite_button);
			
			// Set a fixed width on the time texts
			var test_time = "0:00:00";
			// The widest expected time string is measured with the label's paint, and both labels
			// get that width so the layout doesn't shift as the digits change.
			var width = (int)current_time_text.Paint.MeasureText (test_time);
			current_time_text.SetWidth (width);
			duration_time_text.SetWidth (width);
			
			// The key stored under EXTRAS_KEY is resolved through ModelFactory; if no Source
			// matches, nothing is loaded and the current playback stays.
			if (Arguments != null) {
				var extras = Arguments.GetString (NavigationManager.EXTRAS_KEY);
				var source = ModelFactory.GetInstance<Source> (extras);
				if (source != null) {
					SelbevioPlayerFrontend.Load (source);
				}
			}
			
			return view;
		}
		
		#region Cleanup
		protected override void DestroyView ()
		{
		}
		#endregion
		
		#region IPlayerView Implementation
		
		/// <summary>
		/// Add and remove go directly to the button's Click event, so the subscriber's handler is
		/// called with the button as sender.
		/// </summary>
		public event EventHandler PlayPauseClicked {
			add { play_button.Click += value; }
			remove { play_button.Click -= value; }
		}
		
		public event EventHandler NextClicked {
			add { next_button.Click += value; }
			remove { next_button.Click -= value; }
		}
		
		public event EventHandler PreviousClicked {
			add { prev_button.Click += value; }
			remove { prev_button.Click -= value; }
		}
		
		public event EventHandler CollapseClicked;
		
		public event EventHandler ShuffleClicked {
			add { shuffle_button.Click += value; }
			remove { shuffle_button.Click -= value; }
		}
		
		public event EventHandler RepeatClicked {
			add { repeat_mode_button.Click += value; }
			remove { repeat_mode_button.Click -= value; }
		}
		
		public event EventHandler ThumbsDownClicked {
			add { vote_down_button.Click += value; }
			remove { vote_down_button.Click -= value; }
		}
		
		public event EventHandler ThumbsUpClicked {
			add { vote_up_button.Click += value; }
			remove { vote_up_button.Click -= value; }
		}
		
		public event EventHandler TrackClicked;
		public event EventHandler TrackLongClicked;
		public event EventHandler ArtistClicked;
		public event EventHandler ArtistLongClicked;
		public event EventHandler MoreButtonsClicked;
		public event EventHandler MoreButtonsLongClicked;
		public event EventHandler MoreButtonClicked;
		public event EventHandler FavoriteButtonClicked;
		
		public void SetShowRepeatButton (bool show)
		{
			// Invisible rather than Gone keeps the switcher's space, so neighbouring controls
			// don't move.
			this.repeat_voting_switcher.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
		}
		
		public void SetShowShuffleButton (bool show)
		{
			// The whole switcher is hidden, including whichever child SetShowThumbs has made
			// visible.
			this.shuffle_voting_switcher.Visibility = show ? ViewStates.Visible : ViewStates.Invisible;
		}
		
		public void SetShowMore (bool showEllipsis)
		{
		}
		
		public void SetMoreEnabled (bool enabled)
		{
		}
		
		public void SetShowFavorite (bool showFavorite)
		{
		}
		
		public void SetFavoriteEnabled (bool enabled, bool selected = false)
		{
		}
		
		public void ShowFooter ()
		{
		}
		
		public event EventHandler BecomeMasterClicked;
		public event EventHandler<PresetSelectedArgs> PresetClicked;
		public event EventHandler MinimumPresetLabelClicked;
		public event EventHandler MaximumPresetLabelClicked;
		public event EventHandler DurationTimeLabelClicked;
		public event EventHandler StationCatalogActivated;
		public event Action<int> SeekFinished;
		public event Action SeekStarted;
		public event EventHandler PreviousArtworkActivated;
		public event EventHandler NextArtworkActivated;
		public event Action<object, object> PreviousArtworkActionActivated;
		public event Action<object, object> NextArtworkActionActivated;
		public event EventHandler SwipeForward;
		public event EventHandler SwipeBack;
		public event EventHandler<PlayerCreatedEventArgs> PlayerCreated;
		
		public void SetSwipeForwardEnabled (bool enabled)
		{
		}
		
		public void SetSwipeBackEnabled (bool enabled)
		{
		}
		
		public void ShowTrackMenu (Track track, int index, object userData)
		{
		}
		
		public void SetPosition (string elapsed, string remainingOrDuration, double progress)
		{
			// Progress is a fraction scaled to the bar's 0–100 range and rounded. Example: 0.456
			// becomes 46.
			seek_bar.Progress = (int)Math.Round (progress * 100);
			current_time_text.Text = elapsed;
			SetDuration (remainingOrDuration);
		}
		
		public void SetDuration (string duration, bool isLive = false)
		{
			duration_time_text.Text = duration;
		}
		
		public void SetPlayPause (bool play)
		{
			// Sources that ask for a stop button get a stop icon instead of pause. Example: play
			// true with such a source shows video_stop, and play false shows video_play in both
			// branches.
			var showStop = SelbevioPlayerFrontend.CurrentSource != null && SelbevioPlayerFrontend.CurrentSource.ShouldShowStopButton();
			int res;
			if (showStop) {
				res = play ? Resource.Drawable.video_stop : Resource.Drawable.video_play;
			} else {
				res = play ? Resource.Drawable.video_pause : Resource.Drawable.video_play;
			}
			((ImageView)play_button).SetImageResource (res);
		}
		
		public void SetTrackInfo (TrackInfo info)
		{
			// info is dereferenced immediately, so callers must pass a non-null TrackInfo.
			track_name_songinfo_text.Text = info.TrackName;
			artist_name_songinfo_text.Text = info.ArtistName;
			
			var uriString = info.BackgroundImageUrlString;
			// The image is reloaded only when the URL changes; a null URL clears it and the
			// stored URL.
			if (uriString != null) {
				if (uriString != last_background_url) {
					last_background_url = uriString;
					player_background_image.LoadUriFromImageStore (new Uri (uriString), BACKGROUND_IMAGE_SIZE, BACKGROUND_IMAGE_SIZE);
				}
			} else {
				last_background_url = null;
				player_background_image.SetImageDrawable (null);
			}
		}
		
		public void SetTrackInfo (TrackInfo prev, TrackInfo current, TrackInfo next)
		{
    	 	// This layout has a single artwork area, so only the current track is shown.
    	 	SetTrackInfo (current);
		}
		
		public void SetBufferingState (bool is_buffering)
		{
			// Child 0 is shown while buffering and child 1 otherwise.
			track_buffering_switcher.DisplayedChild = is_buffering ? 0 : 1;
		}
		
		public void SetPreviousEnabled (bool enabled, bool sendTapEvents)
		{
			// The button's Enabled state follows sendTapEvents; the enabled argument does not
			// change it.
			prev_button.Enabled = sendTapEvents;
		}
		
		public void SetNextEnabled (bool enabled, bool sendTapEvents)
		{
			// The same rule applies here: sendTapEvents decides Enabled.
			next_button.Enabled = sendTapEvents;
		}
		
		public void SetShowThumbs (bool allowVoting)
		{
			// For a LiveRadioStream the switchers are left as they are. For other sources, or when
			// no source is loaded, child 1 is shown when voting is allowed and child 0 when it
			// isn't.
			if (SelbevioPlayerFrontend.CurrentSource == null
				|| !(SelbevioPlayerFrontend.CurrentSource is LiveRadioStream)) {
				if (shuffle_voting_switcher != null && repeat_voting_switcher != null) {
					var index = allowVoting ? 1 : 0;
					shuffle_voting_switcher.DisplayedChild = index;
					repeat_voting_switcher.DisplayedChild = index;
				}
			}
		}
		
		public void ResetInternalThumbState ()
		{
		}
		
		public void SetThumbState (bool isThumbedDown, bool isThumbedUp, bool initial = false)
		{
			// Both icons are set on every call, so passing false for both clears any earlier vote
			// display.
			if (vote_up_button != null && vote_down_button != null) {
				
				var up_res = isThumbedUp ? Resource.Drawable.thumb_up_filled : Resource.Drawable.thumb_up_item;
				var down_res = isThumbedDown ? Resource.Drawable.thumb_down_filled : Resource.Drawable.thumb_down_item;
				
				((ImageView)vote_up_button).SetImageResource (up_res);
				((ImageView)vote_down_button).SetImageResource (down_res);
			}
		}
		
		public void SetRepeatModeState (RepeatMode repeatMode)
		{
			// RepeatMode values other than One and All fall back to the loop-off icon.
			int resource = Resource.Drawable.player_buttons_loop_off;
			if (repeatMode == RepeatMode.One) {
				resource = Resource.Drawable.player_buttons_loop_1;
			} else if (repeatMode == RepeatMode.All) {
				resource = Resource.Drawable.player_buttons_loop_all;
			}
			repeat_mode_button.SetImageDrawable (Resources.GetDrawable (resource));
		}
		
		public void SetShuffleState (bool isShuffle)
		{
			// Picks the on or off shuffle icon; the click itself is handled by ShuffleClicked
			// subscribers.
			int resource = isShuffle ? Resource.Drawable.player_buttons_shuffle_on : Resource.Drawable.player_buttons_shuffle_off;
			shuffle_button.SetImageDrawable (Resources.GetDrawable (resource));
		}
		
		public void SetShuffleRepeatEnabled (bool visible)
		{
			// Only Enabled changes here. Visibility of these controls is handled by
			// SetShowShuffleButton and SetShowRepeatButton, which act on their switchers.
			shuffle_button.Enabled = visible;
			repeat_mode_button.Enabled = visible;
		}
		
		public void SetShouldTruncateSourceMiddle (bool truncateMiddle)
		{
		}
		
		public event EventHandler CastClicked;
		
		public void SetShowCastButton (bool show)
		{
		}
		
		public void SetCastActive (bool active)
		{
		}
		
		public void SetDownloadProgress (int progress)
		{
		}
		
		public void SetStreamQuality (string quality)
		{
		}
		
		public void SetScrubbingEnabled (bool enabled)
		{
		}
		
		public void SetSourceName (string sourceName)
		{
		}
		
		public void SetSourceCreatorName (string creatorName)
		{
		}

		public void SetFooterIconUri (Uri uri)
		{
		}
		
		public void SetCurrentTrackIndex (int index)
		{
		}
		
		public void UpdatePlayerMode (bool remote, string remoteModeText, string becomeMasterButtonText, bool becomeMasterEnabled, bool isLive)
		{
		}
		
		public void SetShowAutoplayToggle (bool showAutoplay)
		{
		}
		
		public void ResetScrollPosition ()
		{
		}
		
		public void SetPresetCount (int count)
		{
		}
		
		public void SetCurrentPresetIndex (int index)
		{
		}
		
		public void SetPresetLabels (string minLabel, string maxLabel)
		{
		}
		
		public void SetPresetEnabled (int index, bool enabled)
		{
		}

		public void SetPresetMaxEnabled (bool enabled)
		{
		}

		public void SetPresetMinEnabled (bool enabled)
		{
		}
		
		public void SetPresetControlVisible (bool visible)
		{
		}
		
		public void SetAdUpgradeButtonVisibility (bool isHidden)
		{
		}

		public void SetPreviousTrackBadgeState (SourceBadgeState state)
		{
		}

		public void SetCurrentTrackBadgeState (SourceBadgeState state)
		{
		}

		public void SetNextTrackBadgeState (SourceBadgeState state)
		{
		}

		public void SetShowChromecastButton (bool show)
		{
		}

		public void SetChromecastActive (bool active)
		{
		}

		public event EventHandler<PlayerOpenedEventArgs> PlayerOpened;
		public void Open ()
		{
		}
		
		public void Close ()
		{
		}

		public event EventHandler AdActivated;

		public event EventHandler AdBannerDisplayed;

		public event EventHandler AdsUpgradeNowActivated;
		
		public event EventHandler AdIFrameActivated;

		public void SetAdVisible (bool visible)
		{
		}

		public void SetAdImageUri (Uri imageUri)
		{
		}
		
		public void SetAdIFrameURL (string iframeURL)
		{
		}

		public void SetThumbsEnabled (bool enabled)
		{
		}

		public void SetShowStationCatalogButton (bool show)
		{
		}

		public void SetHasUnreadNotifications (bool hasUnreadNotifications)
		{
		}
		
		public void UpdatePlayerListVisibility()
		{
		}
		
		#endregion
	}
}
