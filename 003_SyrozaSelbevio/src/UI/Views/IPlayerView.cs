/*
 * Declares the player screen. The view reports transport, thumbs, preset, seek, artwork swipe,
 * cast, favorite and ad interactions as events. Its controlling code pushes in playback position,
 * track info, shuffle and repeat state, presets, badges, remote-player mode and ad content through
 * setters.
 */
using System;
using System.Runtime.CompilerServices;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Player;

namespace Syroza.Selbevio.UI.Views
{
	public interface IPlayerView : IView
	{
		event EventHandler PlayPauseClicked;
		event EventHandler NextClicked;
		event EventHandler PreviousClicked;
		event EventHandler CollapseClicked;
		event EventHandler ShuffleClicked;
		event EventHandler RepeatClicked;
		event EventHandler BecomeMasterClicked;
		event EventHandler ThumbsDownClicked;
		event EventHandler ThumbsUpClicked;
		event EventHandler MoreButtonClicked;
		event EventHandler ArtistClicked;
		event EventHandler ArtistLongClicked;
		event EventHandler TrackClicked;
		event EventHandler TrackLongClicked;
		event EventHandler MoreButtonsClicked;
		event EventHandler MoreButtonsLongClicked;
		event EventHandler FavoriteButtonClicked;
		/// <summary>
		/// PlayerOpened and PlayerCreated carry their own argument types, unlike the plain
		/// EventHandler button events above.
		/// </summary>
		event EventHandler<PlayerOpenedEventArgs> PlayerOpened;
		event EventHandler<PlayerCreatedEventArgs> PlayerCreated;
		/// <summary>
		/// PresetClicked uses the same PresetSelectedArgs type as the equalizer's PresetSelected.
		/// </summary>
		event EventHandler<PresetSelectedArgs> PresetClicked;
		event EventHandler CastClicked;
		/// <summary>
		/// Taps on the minimum and maximum preset labels and on the duration label each raise their
		/// own event.
		/// </summary>
		event EventHandler MinimumPresetLabelClicked;
		event EventHandler MaximumPresetLabelClicked;
		event EventHandler DurationTimeLabelClicked;
		event EventHandler StationCatalogActivated;

		/// <summary>
		/// SeekFinished carries an int, the only seek data passed back; SeekStarted carries
		/// nothing.
		/// </summary>
		event Action<int> SeekFinished;
		event Action SeekStarted;

		event EventHandler PreviousArtworkActivated;
		event EventHandler NextArtworkActivated;

		/// <summary>
		/// Unlike the EventHandler artwork events just above, these use Action&lt;object,
		/// object&gt;.
		/// </summary>
		event Action<object, object> PreviousArtworkActionActivated;
		event Action<object, object> NextArtworkActionActivated;

		event EventHandler SwipeForward;
		event EventHandler SwipeBack;
		
		void SetSwipeForwardEnabled(bool enabled);
		void SetSwipeBackEnabled(bool enabled);

		void ShowTrackMenu(Track track, int index, object userData);

		/// <summary>
		/// Elapsed and remaining-or-duration arrive as preformatted strings and progress as a
		/// double, so formatting stays with the caller.
		/// </summary>
		void SetPosition(string elapsed, string remainingOrDuration, double progress);

		/// <summary>
		/// isText defaults to false when omitted.
		/// </summary>
		void SetDuration(string duration, bool isText = false);

		void SetDownloadProgress(int progress);

		void SetStreamQuality(string quality);

		void SetPlayPause (bool play);

		/// <summary>
		/// Two overloads: one for a single TrackInfo, and one taking previous, current and next
		/// together.
		/// </summary>
		void SetTrackInfo(TrackInfo info);

		void SetTrackInfo(TrackInfo prev, TrackInfo current, TrackInfo next);

		void SetSourceName(string sourceName);

		void SetSourceCreatorName(string creatorName);

		void SetShouldTruncateSourceMiddle(bool truncateMiddle);

		void SetFooterIconUri(Uri uri);

		void SetShuffleState (bool isShuffle);

		void SetRepeatModeState (RepeatMode repeatMode);

		void SetCurrentTrackIndex(int index);

		/// <summary>
		/// Sets remote mode, its label and the become-master button's text and enabled state in one
		/// call; isLive defaults to false.
		/// </summary>
		void UpdatePlayerMode (bool remote, string remoteModeText, string becomeMasterButtonText, bool becomeMasterEnabled, bool isLive = false);

		void SetBufferingState (bool is_buffering);

		void SetShuffleRepeatEnabled (bool visible);

		void SetShowThumbs (bool allowVoting);

		/// <summary>
		/// initial defaults to false when omitted.
		/// </summary>
		void SetThumbState (bool isThumbedDown, bool isThumbedUp, bool initial = false);

		void SetShowAutoplayToggle(bool showAutoplay);

		void ResetScrollPosition();

		/// <summary>
		/// Presets are addressed by int index in SetCurrentPresetIndex and SetPresetEnabled,
		/// against the count given here.
		/// </summary>
		void SetPresetCount(int count);

		void SetCurrentPresetIndex(int index);

		void SetPresetLabels(string minLabel, string maxLabel);

		void SetPresetEnabled(int index, bool enabled);

		void SetPresetMaxEnabled(bool enabled);

		void SetPresetMinEnabled(bool enabled);

		void SetPresetControlVisible(bool visible);

		void SetScrubbingEnabled(bool enabled);

		void ResetInternalThumbState();

		/// <summary>
		/// sendTapEvents defaults to true for both the previous and next setters.
		/// </summary>
		void SetPreviousEnabled(bool enabled, bool sendTapEvents = true);

		void SetNextEnabled(bool enabled, bool sendTapEvents = true);

		/// <summary>
		/// Badge states are set separately for the previous, current and next tracks, matching the
		/// three-TrackInfo overload.
		/// </summary>
		void SetPreviousTrackBadgeState(SourceBadgeState state);

		void SetCurrentTrackBadgeState(SourceBadgeState state);

		void SetNextTrackBadgeState(SourceBadgeState state);

		void SetShowRepeatButton(bool show);

		void SetShowShuffleButton(bool show);

		void ShowFooter();
		void SetShowCastButton(bool show);

		void SetCastActive(bool active);

		void Open();
		void Close();

		// this section handles ads...
		event EventHandler AdActivated;
		event EventHandler AdBannerDisplayed;
		event EventHandler AdsUpgradeNowActivated;
		event EventHandler AdIFrameActivated;

		/// <summary>
		/// Sets ad visibility
		/// </summary>
		/// <param name="visible">Whether or not an ad is visible.</param>
		void SetAdVisible(bool visible);

		/// <summary>
		/// Sets the displayed ad image to the image denoted by the Url.
		/// </summary>
		/// <param name="imageUri">The Uri of the desired ad image.</param>
		void SetAdImageUri(Uri imageUri);

		/// <summary>
		/// Sets the displayed iframe to the URL denoted by iframeURL.
		/// </summary>
		/// <param name="iframeURL">The URL of the web content to display</param>
		void SetAdIFrameURL(string iframeURL);

		/// <summary>
		/// Sets whether the thumbs up & down buttons are clickable.
		/// </summary>
		/// <param name="enabled">Whether or not the thumbs up & down buttons will be clickable.</param>
		void SetThumbsEnabled(bool enabled);
		void SetAdUpgradeButtonVisibility(bool isHidden);
		void SetShowStationCatalogButton(bool show);
		void SetHasUnreadNotifications(bool hasUnreadNotifications);
		/// <summary>
		/// Takes no argument, so the view works out list visibility from its own state.
		/// </summary>
		void UpdatePlayerListVisibility();
		void SetShowMore(bool showEllipsis);
		void SetMoreEnabled(bool enabled);
		void SetShowFavorite(bool showFavorite);
		/// <summary>
		/// selected defaults to false when only enabled is passed.
		/// </summary>
		void SetFavoriteEnabled(bool enabled, bool selected = false);
	}
}
