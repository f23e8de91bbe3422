/*
 * Analytics event kinds. Each member carries its event name in a StringValueAttribute, and that
 * text, not the member name, is the event's string. Several members differ from their string, so
 * trace an event by its attribute text.
 */
using Hyena;

namespace Syroza.Selbevio.Util
{
	/// <summary>
	/// Members get their numbers from their order, so inserting one in the middle shifts every
	/// later value; stored numbers stay valid only if new members are added at the end.
	/// </summary>
	public enum SegmentIOEventType
	{
		[StringValueAttribute("Add to Favorites Clicked")]
		AddToFavoritesClicked,

		[StringValueAttribute("Add to Playlist Clicked")]
		AddToPlaylistClicked,

		[StringValueAttribute("Opened App")]
		OpenedApp,

		[StringValueAttribute("App Launched")]
		AppLaunched,

		[StringValueAttribute("Catalog Page Viewed")]
		CatalogPageViewed,

		[StringValueAttribute("Catalog Page Clicked")]
		CatalogPageClicked,

		[StringValueAttribute("Delete Playlist Clicked")]
		DeletePlaylistClicked,

		[StringValueAttribute("Download to Mobile Clicked")]
		DownloadToMobileClicked,

		/// <summary>
		/// The attribute uses a typographic apostrophe rather than an ASCII one, so string matches
		/// need that exact character.
		/// </summary>
		[StringValueAttribute("Don’t Play Later Clicked")]
		DontPlayLaterClicked,

		[StringValueAttribute("Home Search Button Clicked")]
		HomeSearchButtonClick,

		[StringValueAttribute("Important Nav Item Clicked")]
		ImportantNavItemClicked,

		[StringValueAttribute("Long Press Menu Shown")]
		LongPressMenuShown,

		/// <summary>
		/// The member says Seen but its string says Shown.
		/// </summary>
		[StringValueAttribute("Long Press Tutorial Shown")]
		LongPressTutorialSeen,

		[StringValueAttribute("More By Clicked")]
		MoreByClicked,

		[StringValueAttribute("More Clicked")]
		MoreClicked,

		/// <summary>
		/// The member name and its string use different words.
		/// </summary>
		[StringValueAttribute("Music Feed Clicked")]
		SpotlightTap,

		/// <summary>
		/// The only string here with no space between its words.
		/// </summary>
		[StringValueAttribute("NavClicked")]
		NavClicked,

		[StringValueAttribute("Player Opened")]
		PlayerOpened,

		[StringValueAttribute("Play")]
		Play,

		[StringValueAttribute("Play Later Clicked")]
		PlayLaterClicked,

		[StringValueAttribute("Play Now Clicked")]
		PlayNowClicked,

		[StringValueAttribute("Play Favorite Songs Clicked")]
		PlayFavoriteSongsClicked,

		[StringValueAttribute("Play Station Clicked")]
		PlayStationClicked,

		/// <summary>
		/// Maps to the single word Profile.
		/// </summary>
		[StringValueAttribute("Profile")]
		ProfileViewed,

		[StringValueAttribute("Remove From Favorites Clicked")]
		RemoveFromFavoritesClicked,

		[StringValueAttribute("Remove From Mobile Clicked")]
		RemoveFromMobileClicked,

		[StringValueAttribute("Remove From Playlist Clicked")]
		RemoveFromPlaylistClicked,

		[StringValueAttribute("Share Clicked")]
		ShareClicked,

		[StringValueAttribute("Search Aborted")]
		SearchAbort,

		[StringValueAttribute("Search Page Loaded")]
		SearchPageLoad,

		[StringValueAttribute("Search Suggestion Clicked")]
		SearchSuggestionClick,

		[StringValueAttribute("Play Shuffled Clicked")]
		PlayShuffledClicked,

		[StringValueAttribute("Thumbs Down")]
		ThumbsDown,

		[StringValueAttribute("Thumbs Up")]
		ThumbsUp,

		[StringValueAttribute("Thumbs Undo")]
		ThumbsUndo,

		[StringValueAttribute("Upsell Clicked")]
		UpsellClicked,

		[StringValueAttribute("Upsell Impression")]
		UpsellImpression,

		[StringValueAttribute("View This Album Clicked")]
		ViewAlbumClicked,

		[StringValueAttribute("Connected To Display")]
		ConnectedToDisplay,

		[StringValueAttribute("Disconnected From Display")]
		DisconnectedFromDisplay,

		[StringValueAttribute("Search Bar Clicked")]
		SearchBarClicked,

		[StringValueAttribute("Viewport Tracking musicfeed")]
		ViewportTrackingMusicfeed,

		[StringValueAttribute("Music Feed Scrolled To End")]
		MusicFeedScrolledToEnd,

		[StringValueAttribute("Billing Notification Seen")]
		BillingNotificationSeen,

		[StringValueAttribute("Billing Notification Perm Dismissed")]
		BillingNotificationPermDismissed,

		[StringValueAttribute("Billing Notification Temp Dismissed")]
		BillingNotificationTempDismissed,

		[StringValueAttribute("Billing Notification Update Clicked")]
		BillingNotificationUpdateClicked,

		[StringValueAttribute("UTM Attributed")]
		UTMAttributed,

		[StringValueAttribute("Nav Search Source Card")]
		NavSearchSourceCard,

		[StringValueAttribute("Search Card Interact")]
		SearchCardInteract,

		/// <summary>
		/// The last two members use upper snake case, but their strings are title case like the
		/// others.
		/// </summary>
		[StringValueAttribute("Search Suggestion Closed")]
		SEARCH_SUGGESTION_CLOSE,

		[StringValueAttribute("Search Suggestion Show More")]
		SEARCH_SUGGESTION_SHOW_MORE,
	}
}
