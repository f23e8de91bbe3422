/*
 * Supplies the user-facing text for screens, dialogs and settings. Each call goes into
 * Vernacular.Catalog, and nothing here caches a result. Enum-to-title switches, per-user title and
 * empty-state builders, plural count strings, relative-time text and subscription upsell lines all
 * go through Catalog.GetString, GetGenderString or GetPluralString, and through Catalog.Format
 * where a value is inserted. Several getters read shared Session state (service reachability,
 * device type, current user, download limits), so their result can change between calls. Most
 * empty-state methods report through out parameters as a primary and a secondary line, where null
 * means that line has no text. Some properties return templates whose placeholders the caller must
 * still fill.
 */
using System;
using System.Globalization;

namespace Syroza.Selbevio.Localization {
	public static class SelbevioCatalog
	{
		/// <summary>
		/// Log tag passed to Hyena.Log.Warning by the switch fallbacks. It evaluates to the class
		/// name, SelbevioCatalog, once when the type is initialised.
		/// </summary>
		static string TAG = typeof (SelbevioCatalog).Name;

		/// <summary>
		/// Maps each scope tab, sort option or station genre to its translated label. Several
		/// values are looked up with identical arguments: Artists for two values, People for
		/// StationsPeople and People, Everyone here and in the follow scope. Those values therefore
		/// always share one translation. Tracks shows as Songs, ArtistOverview as Summary, Owned as
		/// Yours and PlayCount as Most Popular.
		/// </summary>
		public static string GetScopeActionTitle (UI.ScopeAction action)
		{
			switch (action) {
			// This needs to be 'artists' in French and Spanish.  The
			// difference matters, despite not being obvious in English.
			case UI.ScopeAction.AllSongs:
				return Vernacular.Catalog.GetString ("Artists");

			case UI.ScopeAction.AllPlaylists:
				return Vernacular.Catalog.GetString ("All Playlists");

			case UI.ScopeAction.SyncedOnly:
				return Vernacular.Catalog.GetString ("Downloads Only");

			case UI.ScopeAction.You:
				return Vernacular.Catalog.GetString ("You");

			case UI.ScopeAction.YourNetwork:
				return Vernacular.Catalog.GetString ("Your Network");

			case UI.ScopeAction.Everyone:
				return Vernacular.Catalog.GetString ("Everyone");

			case UI.ScopeAction.Overview:
				return Vernacular.Catalog.GetString ("Overview");

			case UI.ScopeAction.ThisWeek:
				return Vernacular.Catalog.GetString ("This Week");

			case UI.ScopeAction.LastWeek:
				return Vernacular.Catalog.GetString ("Last Week");

			case UI.ScopeAction.TwoWeeksAgo:
				return Vernacular.Catalog.GetString ("Two Weeks Ago");

			case UI.ScopeAction.Artists:
				return Vernacular.Catalog.GetString ("Artists");

			case UI.ScopeAction.Albums:
				return Vernacular.Catalog.GetString ("Albums");

			case UI.ScopeAction.Tracks:
				return Vernacular.Catalog.GetString ("Songs");

			case UI.ScopeAction.Playlists:
				return Vernacular.Catalog.GetString ("Playlists");

			case UI.ScopeAction.Stations:
				return Vernacular.Catalog.GetString ("Stations");

			case UI.ScopeAction.ArtistOverview:
				return Vernacular.Catalog.GetString ("Summary");

			case UI.ScopeAction.ArtistBio:
				return Vernacular.Catalog.GetString ("Artist Bio");

			case UI.ScopeAction.RelatedArtists:
				return Vernacular.Catalog.GetString ("Related Artists");

			case UI.ScopeAction.SortByArtist:
				return Vernacular.Catalog.GetString ("Artist");

			case UI.ScopeAction.SortByAlbum:
				return Vernacular.Catalog.GetString ("Album");

			case UI.ScopeAction.SortByDateAdded:
				return Vernacular.Catalog.GetString ("Recently Added");

			case UI.ScopeAction.SortByPlayCount:
				return Vernacular.Catalog.GetString ("Play Count");

			// Station-browse entries follow. Each genre maps to one literal, and slash-joined
			// names such as "Christian/Gospel" or "Songwriters/Folk" are single catalog entries,
			// not two.
			case UI.ScopeAction.StationsYourStations:
				return Vernacular.Catalog.GetString ("Your Stations");

			case UI.ScopeAction.StationsPeople:
				return Vernacular.Catalog.GetString ("People");

			case UI.ScopeAction.StationsAlternative:
				return Vernacular.Catalog.GetString ("Alternative");

			case UI.ScopeAction.StationsBlues:
				return Vernacular.Catalog.GetString ("Blues");

			case UI.ScopeAction.StationsChristianGospel:
				return Vernacular.Catalog.GetString ("Christian/Gospel");

			case UI.ScopeAction.StationsClassical:
				return Vernacular.Catalog.GetString ("Classical");

			case UI.ScopeAction.StationsCountry:
				return Vernacular.Catalog.GetString ("Country");

			case UI.ScopeAction.StationsDance:
				return Vernacular.Catalog.GetString ("Dance");

			case UI.ScopeAction.StationsElectronic:
				return Vernacular.Catalog.GetString ("Electronic");

			case UI.ScopeAction.StationsHipHop:
				return Vernacular.Catalog.GetString ("Hip Hop");

			case UI.ScopeAction.StationsIndie:
				return Vernacular.Catalog.GetString ("Indie");

			case UI.ScopeAction.StationsJazz:
				return Vernacular.Catalog.GetString ("Jazz");

			case UI.ScopeAction.StationsLatin:
				return Vernacular.Catalog.GetString ("Latin");

			case UI.ScopeAction.StationsMore:
				return Vernacular.Catalog.GetString ("More");

			case UI.ScopeAction.StationsPop:
				return Vernacular.Catalog.GetString ("Pop");

			case UI.ScopeAction.StationsRandB:
				return Vernacular.Catalog.GetString ("R&B");

			case UI.ScopeAction.StationsReggae:
				return Vernacular.Catalog.GetString ("Reggae");

			case UI.ScopeAction.StationsRock:
				return Vernacular.Catalog.GetString ("Rock");

			case UI.ScopeAction.StationsSongwritersFolk:
				return Vernacular.Catalog.GetString ("Songwriters/Folk");

			case UI.ScopeAction.StationsWorld:
				return Vernacular.Catalog.GetString ("World");

			case UI.ScopeAction.StationsHoliday:
				return Vernacular.Catalog.GetString ("Holiday");

			case UI.ScopeAction.All:
				return Vernacular.Catalog.GetString ("All");

			// Uses the same "People" source string as StationsPeople above, so both labels read
			// alike in every language.
			case UI.ScopeAction.People:
				return Vernacular.Catalog.GetString ("People");

			case UI.ScopeAction.Labels:
				return Vernacular.Catalog.GetString ("Labels");

			// Owned is labelled "Yours", the same string GetOwnedPlaylistsTitle returns for the
			// viewer's own list.
			case UI.ScopeAction.Owned:
				return Vernacular.Catalog.GetString ("Yours");

			case UI.ScopeAction.Collab:
				return Vernacular.Catalog.GetString ("Collaborations");

			case UI.ScopeAction.Favorites:
				return Vernacular.Catalog.GetString ("Favorites");

			case UI.ScopeAction.ReleaseDate:
				return Vernacular.Catalog.GetString ("Release Date");

			// PlayCount reads "Most Popular", while SortByPlayCount above reads "Play Count". They
			// are separate enum values with separate labels.
			case UI.ScopeAction.PlayCount:
				return Vernacular.Catalog.GetString ("Most Popular");

			case UI.ScopeAction.Name:
				return Vernacular.Catalog.GetString ("Name");

			case UI.ScopeAction.AlbumsAndSongs:
				return Vernacular.Catalog.GetString ("Albums & Songs");

			// Reached for any value not listed above. A warning is logged and the raw enum name is
			// shown untranslated. For an integer outside the enum's defined values, Enum.ToString
			// yields the digits, for example "57".
			default:
				Hyena.Log.Warning (TAG, "Unknown scope action: {0}", action.ToString ());
				return action.ToString ();
			}
		}

		/// <summary>
		/// Translates the two follow filters, and Everyone shares its source string with
		/// ScopeAction.Everyone. Unlisted values take the same logged, untranslated fallback as
		/// GetScopeActionTitle.
		/// </summary>
		public static string GetFollowScopeTitle (UI.FollowScope followScope)
		{
			switch (followScope) {
			case UI.FollowScope.Everyone:
				return Vernacular.Catalog.GetString ("Everyone");

			case UI.FollowScope.PeopleYouFollow:
				return Vernacular.Catalog.GetString ("People you follow");

			default:
				Hyena.Log.Warning (TAG,"Unknown follow scope: {0}", followScope.ToString ());
				return followScope.ToString ();
			}
		}

		/// <summary>
		/// Activity-feed variant that only knows You and YourNetwork. YourNetwork reads "People you
		/// follow" here instead of "Your Network". Every other ScopeAction takes the warning path
		/// and returns its enum name, even ones GetScopeActionTitle translates.
		/// </summary>
		public static string GetActivityScopeTitle (UI.ScopeAction action)
		{
			switch (action) {
			case UI.ScopeAction.You:
				return Vernacular.Catalog.GetString ("You");

			case UI.ScopeAction.YourNetwork:
				return Vernacular.Catalog.GetString ("People you follow");

			default:
				Hyena.Log.Warning (TAG, "Unknown scope action: {0}", action.ToString ());
				return action.ToString ();
			}
		}

		/// <summary>
		/// The viewer's own page gets a bare title, and another user's page gets a possessive built
		/// by Catalog.Format. GetGenderString receives the gender so languages that inflect the
		/// possessive can pick a matching translation, and the last argument is the translator
		/// note. For example, name "User1" with is_current_user false gives "User1's History" in
		/// English.
		/// </summary>
		public static string GetHistoryTitle (string name, bool is_current_user, Vernacular.LanguageGender gender)
		{
			return is_current_user ? Vernacular.Catalog.GetString ("History") :
				Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
				"{0}'s History", "{0} is the name of a user"), name);
		}

		/// <summary>
		/// Same two-way pattern as GetHistoryTitle. Heavy rotation is labelled "Top Albums" for the
		/// viewer and "{0}'s Top Albums" for anyone else.
		/// </summary>
		public static string GetHeavyRotationTitle (string name, bool is_current_user, Vernacular.LanguageGender gender)
		{
			return is_current_user ? Vernacular.Catalog.GetString ("Top Albums") :
				Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
				"{0}'s Top Albums", "{0} is the name of a user"), name);
		}

		public static string GetPlaylistsTitle (string name, bool is_current_user, Vernacular.LanguageGender gender)
		{
			return is_current_user ? Vernacular.Catalog.GetString ("Playlists") :
				Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
				"{0}'s Playlists", "{0} is the name of a user"), name);
		}

		/// <summary>
		/// Pairs with the Owned scope label. The viewer sees "Yours", matching ScopeAction.Owned,
		/// while another user's list gets the bare possessive "{0}'s" with no noun after it.
		/// </summary>
		public static string GetOwnedPlaylistsTitle (string name, bool is_current_user, Vernacular.LanguageGender gender)
		{
			return is_current_user ? Vernacular.Catalog.GetString ("Yours") :
				Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender, "{0}'s",
				"{0} is the name of a user"), name);
		}

		/// <summary>
		/// The query is inserted as given inside the translated quotes. Nothing here trims or
		/// shortens it.
		/// </summary>
		public static string GetSearchResultsTitle (string query)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Results for \"{0}\"", "{0} is what a user searched for"), query);
		}

		/// <summary>
		/// Byline under a playlist, filled from playlist.OwnerName. The playlist argument is
		/// dereferenced, so a null playlist throws NullReferenceException.
		/// </summary>
		public static string GetPlaylistCreatorString (Data.Playlist playlist)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("by {0}", "Playlist byline, {0} is the name of a user."),
				playlist.OwnerName);
		}

        /// <summary>
        /// An unavailable artist has only a primary line, so unlike most empty-state methods there
        /// is no secondary out parameter.
        /// </summary>
        public static void GetArtistEmptyText (out string primary)
        {
            primary = Vernacular.Catalog.GetString ("This artist is currently unavailable.");
        }

		/// <summary>
		/// The viewer's own empty queue shows only a secondary hint and leaves primary null.
		/// Another user's queue shows only a primary sentence with their name.
		/// </summary>
		public static void GetQueueEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender,
			out string primary, out string secondary)
		{
			// Pre-assigning secondary covers the else branch, which sets only primary. C# requires
			// every out parameter to be assigned before return, so without this line the method
			// does not compile.
			secondary = null;
			if (is_current_user) {
				primary = null;
				secondary = Vernacular.Catalog.GetString ("Press and hold any album, song, or playlist to add it to your Queue.");
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0}'s queue is empty.", "{0} is the name of a user"), name);
			}
		}

		/// <summary>
		/// Same split as the queue: the own page gets a null primary and an explanatory secondary,
		/// and another user's page gets a named primary with a null secondary. Here each branch
		/// assigns both out parameters itself.
		/// </summary>
		public static void GetHeavyRotationEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender,
			out string primary, out string secondary)
		{
			if (is_current_user) {
				primary = null;
				secondary = Vernacular.Catalog.GetString ("As you listen, the albums you play most often will show up here.");
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} hasn't played any music.", "{0} is the name of a user"), name);
				secondary = null;
			}
		}

		/// <summary>
		/// The network view has no per-user variant, so both lines are fixed whoever is viewing.
		/// The primary is the same source string used by GetActivityNetworkEmptyText.
		/// </summary>
		public static void GetHeavyRotationNetworkEmptyText (out string primary, out string secondary)
		{
			primary = Vernacular.Catalog.GetString ("You aren't following anybody.");
			secondary = Vernacular.Catalog.GetString ("Here are your friends' top albums.");
		}


		/// <summary>
		/// The viewer's own page gets both a heading and a long explanation. Another user's page
		/// gets only a named, gender-aware primary line and a null secondary.
		/// </summary>
		public static void GetFavoritesEmptyText (string name, bool isCurrentUser, Vernacular.LanguageGender gender, out string primary, out string secondary)
		{
			if (isCurrentUser) {
				primary = Vernacular.Catalog.GetString ("Everything you love in one place.");
				secondary = Vernacular.Catalog.GetString ("Tap the heart icon to favorite any song, artist, album, station, or playlist. You'll find all your favorites right here — and the more you favorite, the more personalized [product_name] will be.");
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} hasn't favorited anything yet.", "{0} is the name of a user"), name);
				secondary = null;
			}
		}


		/// <summary>
		/// Recomputed from Session on every read, with three outcomes. When the service is
		/// reachable, Android gets the press-and-hold wording and every other device type gets a
		/// variant ending "get started here:". When the service is not reachable, the text adds
		/// that new downloads replace the oldest ones. Session.SelectDownloadLimits goes through
		/// its plain ToString here, not through GetFormattedNumber.
		/// </summary>
		public static string SelectSecondaryMessage {
			get {
				if (Session.IsSelbevioServiceAccessible) {
					if (Session.DeviceType == SelbevioDeviceType.Android) {
						return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Keep {0} downloads at any one time to play whenever you want, even offline. Download by pressing and holding any item.", "{0} is the number of downloads a user can have on their device"), Session.SelectDownloadLimits.ToString ());
					} else {
						return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Keep {0} downloads at any one time to play whenever you want, even offline. Download when you press and hold any item, or get started here:", "{0} is the number of downloads a user can have on their device"), Session.SelectDownloadLimits.ToString ());
					}
				} else {
					return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Keep {0} downloads at any one time to play whenever you want, even offline. New downloads automatically replace the oldest ones. When you're back online, download by pressing and holding any item.", "{0} is the number of downloads a user can have on their device"), Session.SelectDownloadLimits.ToString ());
				}
			}
		}

		/// <summary>
		/// Three outcomes. A current user who is not a Plus subscriber gets the offline-listening
		/// pitch, and a current Plus subscriber gets the "Make your selections." heading. Any other
		/// case, including isCurrentUser true with a null Session.CurrentUser, falls to the named
		/// "doesn't have any downloads" line built from name and gender.
		/// </summary>
		public static void GetDownloadsEmptyText (string name, bool isCurrentUser, Vernacular.LanguageGender gender, out string primary, out string secondary)
		{
			if (isCurrentUser && Session.CurrentUser != null && !Session.CurrentUser.IsPlusSubscriber) {
				primary = Vernacular.Catalog.GetString ("Listen anywhere, even offline.");
				secondary = Vernacular.Catalog.GetString ("The music you download for offline listening, by tapping the download icon on any song, album, or playlist, can be managed right here.");
			} else if (isCurrentUser && Session.CurrentUser != null && Session.CurrentUser.IsPlusSubscriber){
				primary = Vernacular.Catalog.GetString ("Make your selections.");
				// When the service is reachable, the secondary comes from SelectSecondaryMessage,
				// which picks its reachable wording by device type. When it is unreachable, this
				// method uses its own offline sentence instead of the property's offline branch.
				if (Session.IsSelbevioServiceAccessible) {
					secondary = SelectSecondaryMessage;
				}
				else {
					secondary = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Keep {0} downloads at any one time to play whenever you want, even offline. When you're back online, download by pressing and holding any item.", "{0} is the number of downloads a user can have on their device"), Session.SelectDownloadLimits.ToString ());
				}
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} doesn't have any downloads.", "{0} is the name of a user"), name);
				secondary = null;
			}
		}

		/// <summary>
		/// For the viewer, the heading is "Listen anytime" when the service is unreachable or the
		/// device is Android, and "Start downloading." otherwise. The secondary always comes from
		/// SelectSecondaryMessage, which re-reads the same Session flags, so both lines match
		/// unless Session changes between the two reads.
		/// </summary>
		public static void GetSelectDownloadsEmptyText (string name, bool isCurrentUser, Vernacular.LanguageGender gender, out string primary, out string secondary)
		{
			if (isCurrentUser) {
				if (!Session.IsSelbevioServiceAccessible || Session.DeviceType == SelbevioDeviceType.Android) {
					primary = Vernacular.Catalog.GetString ("Listen anytime, even offline.");
				} else {
					primary = Vernacular.Catalog.GetString ("Start downloading.");
				}
				secondary = SelectSecondaryMessage;
				
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} doesn't have any downloads.", "{0} is the name of a user"), name);
				secondary = null;
			}
		}

		/// <summary>
		/// is_online is checked before is_current_user. Offline, every viewer gets the same
		/// "offline playlists" line and name is ignored. Online, the own-page primary uses
		/// GetGenderString without a name, so gender only selects among translations of a
		/// second-person sentence.
		/// </summary>
		public static void GetPlaylistsEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender, bool is_online,
			out string primary, out string secondary)
		{
			if (is_online) {
				if (is_current_user) {
					primary = Vernacular.Catalog.GetGenderString (gender, "You don't have any playlists.");
					secondary = Vernacular.Catalog.GetString ("Press and hold any album or song and choose \"Add to Playlist\" to create a new playlist.");
				} else {
					primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
						"{0} doesn't have any playlists.", "{0} is the name of a user"), name);
					secondary = null;
				}
			} else {
				primary = Vernacular.Catalog.GetGenderString (gender, "You don't have any offline playlists.");
				secondary = null;
			}
		}

		/// <summary>
		/// The own page gets a gender-aware primary plus a hint to search. Another user gets a
		/// named primary and a null secondary.
		/// </summary>
		public static void GetActivityEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender, out string primary, out string secondary)
		{
			if (is_current_user) {
				primary = Vernacular.Catalog.GetGenderString (gender, "You don't have any activity.");
				secondary = Vernacular.Catalog.GetString ("Search for music or playlists to add to your favorites.");
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} has no activity.", "{0} is the name of a user"), name);
				secondary = null;
			}
		}

		/// <summary>
		/// Shares its primary with GetHeavyRotationNetworkEmptyText. The secondary explains that
		/// the activity feed is built from followed people.
		/// </summary>
		public static void GetActivityNetworkEmptyText (out string primary, out string secondary)
		{
			primary = Vernacular.Catalog.GetString ("You aren't following anybody.");
			secondary = Vernacular.Catalog.GetString ("Your network's activity is based on people you follow.");
		}

		/// <summary>
		/// Both branches leave secondary null, and only the primary differs: second person for the
		/// viewer, named third person otherwise. The other-user sentence is the same source string
		/// as in GetHeavyRotationEmptyText.
		/// </summary>
		public static void GetHistoryEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender, out string primary, out string secondary)
		{
			if (is_current_user) {
				primary = Vernacular.Catalog.GetGenderString (gender, "You haven't played any music.");
				secondary = null;
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} hasn't played any music.", "{0} is the name of a user"), name);
				secondary = null;
			}
		}

		/// <summary>
		/// Only a primary line is produced. The viewer gets a second-person sentence, and another
		/// user gets one with their name.
		/// </summary>
		public static void GetFollowersEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender, out string primary)
		{
			if (is_current_user) {
				primary = Vernacular.Catalog.GetGenderString (gender, "You aren't following anybody.");
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} isn't following anybody.", "{0} is the name of a user"), name);
			}
		}

		/// <summary>
		/// Same single-line shape as GetFollowersEmptyText, with its own pair of sentences. No
		/// secondary parameter exists.
		/// </summary>
		public static void GetFollowingEmptyText (string name, bool is_current_user, Vernacular.LanguageGender gender, out string primary)
		{
			if (is_current_user) {
				primary = Vernacular.Catalog.GetGenderString (gender, "Nobody is following you.");
			} else {
				primary = Vernacular.Catalog.Format (Vernacular.Catalog.GetGenderString (gender,
					"{0} has no followers.", "{0} is the name of a user"), name);
			}
		}

		/// <summary>
		/// Gender selects the translation of a fixed second-person sentence, and no secondary line
		/// is offered.
		/// </summary>
		public static void GetSearchResultsEmptyText (Vernacular.LanguageGender gender, out string primary, out string secondary)
		{
			primary = Vernacular.Catalog.GetGenderString (gender, "Your search had no results.");
			secondary = null;
		}

        /// <summary>
        /// The two load-failure texts differ only in that the Tappable variant adds the retry
        /// instruction.
        /// </summary>
        public static string CouldntLoadContent {
            get { return Vernacular.Catalog.GetString ("Couldn't load content."); }
        }

        public static string CouldntLoadContentTappable {
            get { return Vernacular.Catalog.GetString ("Couldn't load content, tap to retry."); }
        }

		/// <summary>
		/// "N0" gives a grouped integer with no decimals in the current culture, for example
		/// 1234567 becomes "1,234,567" under en-US and "1.234.567" under de-DE. The culture is read
		/// at call time, so a culture change affects the next call.
		/// </summary>
		public static string GetFormattedNumber (long number)
		{
			return number.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat);
		}

		/// <summary>
		/// Extension form on int, so count.GetFormattedNumber() also works. Widening to long is
		/// lossless, so the result matches the long overload exactly.
		/// </summary>
		public static string GetFormattedNumber (this int number)
		{
			return GetFormattedNumber ((long)number);
		}

		/// <summary>
		/// GetPluralString chooses the form from the numeric count, while the number shown is the
		/// culture-formatted string. In en-US, 1 gives "1 favorite" and 1500 gives "1,500
		/// favorites".
		/// </summary>
		public static string GetFavoriteCountString (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} favorite", "{0} favorites",
				count, "{0} is the number of favorited tracks"), GetFormattedNumber (count));
		}

		public static string GetDownloadCountString (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} download", "{0} downloads",
				count, "{0} is the number of downloaded tracks"), GetFormattedNumber (count));
		}
		
		/// <summary>
		/// Both counts go to Format as ints, and the message is a single non-plural string. For
		/// example, (3, 12) gives "3 of 12 downloaded".
		/// </summary>
		public static string GetPartiallyDownloadedCountString (int downloadedCount, int totalCount)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString("{0} of {1} downloaded",
			                                                               "{0} is the number of tracks which have been already downloaded, {1} is the number of total number of tracks set to be downloaded"),
			                                  downloadedCount, totalCount);
		}

		/// <summary>
		/// Formats inline with the same N0 call that GetFormattedNumber makes, so the output is
		/// identical. The count helpers below use one of these two styles.
		/// </summary>
		public static string GetSongCountString (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} song", "{0} songs",
				count, "{0} is the number of songs"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetAlbumCountString (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} album", "{0} albums",
				count, "{0} is the number of albums"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetPlaylistsCountString (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} playlist", "{0} playlists",
				count, "Parameter is the number of playlists"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetPersonCountString (int people)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} person", "{0} people",
				people, "Parameter is the number of people."), people.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetStationCountString (int stations)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} station", "{0} stations",
				stations, "Parameter is the number of stations."), GetFormattedNumber (stations));
		}

		public static string GetLiveEventsCountString (int live_events)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} live event", "{0} live events",
				live_events, "Parameter is the number of live events."), GetFormattedNumber (live_events));
		}

		/// <summary>
		/// The four download-status strings from here share one shape: the plural form follows
		/// count and the displayed number is N0-formatted. For example, 2 gives "Waiting to
		/// download 2 songs".
		/// </summary>
		public static string GetWaitingToDownloadCountSongs (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString (
				"Waiting to download {0} song", "Waiting to download {0} songs",
				count, "{0} is the number of songs"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetDownloadingCountSongs (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("Downloading {0} song", "Downloading {0} songs",
				count, "{0} is the number of songs"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetUnableToDownloadCountSongs (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("Unable to download {0} song", "Unable to download {0} songs",
				count, "{0} is the number of songs"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		public static string GetDownloadedCountSongs (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("Downloaded {0} song", "Downloaded {0} songs",
				count, "{0} is the number of songs"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		/// <summary>
		/// count goes to Format as the raw int, not as a pre-formatted N0 string like the
		/// neighbouring helpers.
		/// </summary>
		public static string GetArtistCountString (int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} artist", "{0} artists",
				count, "{0} is the number of artists"), count);
		}


		/// <summary>
		/// The login and sign-up texts from here are plain lookups with no parameters, except
		/// SignUpRegistrationFailedMessage.
		/// </summary>
		public static string LoginErrorMessage {
			get { return Vernacular.Catalog.GetString ("Login Error"); }
		}

		public static string UserNamePasswordLoginFailedMessage {
			get { return Vernacular.Catalog.GetString ("The user ID or password you entered does not match our records. Please try again."); }
		}

		public static string LoginFailedMessage {
			get { return Vernacular.Catalog.GetString ("Login failed"); }
		}

		public static string LoginFormEmptyMessage {
			get { return Vernacular.Catalog.GetString ("You must enter your email address and password."); }
		}

		public static string SignUpFormEmptyMessage {
			get { return Vernacular.Catalog.GetString ("You must enter your email address"); }
		}

		public static string SignUpFormCouldNotVerifyEmailMessage {
			get { return Vernacular.Catalog.GetString ("An error occurred while registering. Please re-enter your email address"); }
		}

		public static string SignUpRegistrationFormEmptyMessage {
			get { return Vernacular.Catalog.GetString ("You must fill out all of the form fields."); }
		}

		/// <summary>
		/// Returned as a template. The caller must fill {0} with the failure details before showing
		/// it.
		/// </summary>
		public static string SignUpRegistrationFailedMessage {
			get { return Vernacular.Catalog.GetString ("Failed to create account: {0}", "{0} is a string containing account creation failure details"); }
		}

		public static string SignUpPasswordsDoNotMatchMessage {
			get { return Vernacular.Catalog.GetString ("The passwords you entered did not match."); }
		}

		public static string SignUpPasswordTooShortMessage {
			get { return Vernacular.Catalog.GetString ("The password you entered is too short."); }
		}

		public static string SignUpInNetworkConnectionMessage {
			get { return Vernacular.Catalog.GetString ("[product_name] is not accessible at this time, check that you have a network connection and try again."); }
		}

		/// <summary>
		/// The property name and the text differ: ManageDownloads reads "Check Progress".
		/// </summary>
		public static string ManageDownloads {
			get { return Vernacular.Catalog.GetString ("Check Progress"); }
		}

		public static string CheckingForSongs {
			get { return Vernacular.Catalog.GetString ("Checking for songs..."); }
		}

		public static string NoSongsToDownload {
			get { return Vernacular.Catalog.GetString ("No songs to download"); }
		}

		public static string StartingDownload {
			get { return Vernacular.Catalog.GetString ("Starting download..."); }
		}

		public static string DownloadComplete {
			get { return Vernacular.Catalog.GetString ("Download complete"); }
		}

		public static string LastCheckedNever {
			get { return Vernacular.Catalog.GetString ("Last checked: never"); }
		}

		/// <summary>
		/// Template only. {0} is left for the caller to fill with a date/time string, and
		/// LastCheckedNever covers the case with no check.
		/// </summary>
		public static string LastCheckedFormat {
			get {
				return Vernacular.Catalog.GetString ("Last checked: {0}", "{0} is a date/time string");
			}
		}

		/// <summary>
		/// Also a raw template. The caller supplies the number, and the literal % sign stays in the
		/// output.
		/// </summary>
		public static string PercentDoneFormat {
			get {
				return Vernacular.Catalog.GetString ("{0}% done", "{0} is a number");
			}
		}

		public static string CheckNow {
			get { return Vernacular.Catalog.GetString ("Check now"); }
		}

		public static string BeginDownloads {
			get { return Vernacular.Catalog.GetString ("Begin downloads"); }
		}

		public static string PauseDownloads {
			get { return Vernacular.Catalog.GetString ("Pause downloads"); }
		}

		public static string ResumeDownloads {
			get { return Vernacular.Catalog.GetString ("Resume downloads"); }
		}

		public static string Paused {
			get { return Vernacular.Catalog.GetString ("Paused"); }
		}

		/// <summary>
		/// Download status labels. Each is a fixed lookup, and the code that calls them decides
		/// which one is shown.
		/// </summary>
		public static string WiFiConnectionNeeded {
			get { return Vernacular.Catalog.GetString ("Wi-Fi Connection Needed"); }
		}

		public static string NoNetworkConnection {
			get { return Vernacular.Catalog.GetString ("No Network Connection"); }
		}

		public static string AutoDownloadingDisabled {
			get { return Vernacular.Catalog.GetString ("Auto Downloading Disabled"); }
		}

		public static string NoStorageAvailable {
			get { return Vernacular.Catalog.GetString ("No Storage Available"); }
		}

		public static string YourDeviceIsFull {
			get { return Vernacular.Catalog.GetString ("Your Device is Full"); }
		}

		public static string Initializing {
			get { return Vernacular.Catalog.GetString ("Initializing"); }
		}

		public static string CantDownloadWhilePlaying {
			get { return Vernacular.Catalog.GetString ("Can't Download While Playing"); }
		}

		public static string AnErrorOccurred {
			get { return Vernacular.Catalog.GetString ("An error occurred"); }
		}

		public static string SubmitLog {
			get { return Vernacular.Catalog.GetString ("Submit Log"); }
		}

		public static string SubmitLogHint {
			get { return Vernacular.Catalog.GetString ("Please explain your problem."); }
		}

		public static string Code {
			get { return Vernacular.Catalog.GetString ("Code"); }
		}

		public static string RedeemGiftCard {
			get { return Vernacular.Catalog.GetString ("Redeem Gift Card"); }
		}

		public static string UnlimitedSubTypeString {
			get { return Vernacular.Catalog.GetString ("[product_name] Unlimited"); }
		}

        public static string SelectSubTypeString {
            get { return Vernacular.Catalog.GetString ("[product_name] [plus_upsell_name]"); }
        }

		/// <summary>
		/// The state labels Offline and Online pair with the action labels Go offline and Go
		/// online. OfflineNoNetwork adds the reason to the state.
		/// </summary>
		public static string Offline {
			get { return Vernacular.Catalog.GetString ("Offline"); }
		}

		public static string OfflineNoNetwork {
			get { return Vernacular.Catalog.GetString ("Offline: No network available"); }
		}

		public static string GoOffline {
			get { return Vernacular.Catalog.GetString ("Go offline"); }
		}

		public static string Online {
			get { return Vernacular.Catalog.GetString ("Online"); }
		}

		public static string GoOnline {
			get { return Vernacular.Catalog.GetString ("Go online"); }
		}

		public static string YouAreNowSubscribed {
			get { return Vernacular.Catalog.GetString ("You are now subscribed to [product_name] Unlimited! Enjoy the music!"); }
		}

		/// <summary>
		/// TimeSpan.Days truncates toward zero, so an end date 2 days 23 hours away reports 2, and
		/// one less than a day away reports 0. Once end_date has passed, the value is zero or
		/// negative. Subtracting DateTime.Now ignores the Kind of end_date, so end_date is compared
		/// as if it were local time.
		/// </summary>
		public static string GetCompDaysRemainingString (DateTime end_date)
		{
			int days_remaining = (end_date - DateTime.Now).Days;
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} day of subscription credit remaining",
				"{0} days of subscription credit remaining",
				days_remaining, "{0} is the number of days remaining"), days_remaining);
		}

		/// <summary>
		/// Unlike the scope switches, an unlisted setting returns null without logging, so callers
		/// must handle null. Disabled is shown as "Never".
		/// </summary>
		public static string GetHighQualityStreamSettingString (Player.HighQualityStreamSetting setting)
		{
			switch (setting) {
			case Player.HighQualityStreamSetting.Always:
				return Vernacular.Catalog.GetString ("Always");
			case Player.HighQualityStreamSetting.Disabled:
				return Vernacular.Catalog.GetString ("Never");
			case Player.HighQualityStreamSetting.WifiOnly:
				return Vernacular.Catalog.GetString ("Wi-Fi only");
			default:
				return null;
			}
		}

		/// <summary>
		/// Always is worded "Wi-Fi and Cellular" here, whereas the stream setting's Always reads
		/// "Always". Disabled and WifiOnly reuse the same source strings as
		/// GetHighQualityStreamSettingString, and unlisted values return null.
		/// </summary>
		public static string GetAutoDownloadStatusString (Local.Sync.AutoSyncSetting status)
		{
			switch (status) {
			case Local.Sync.AutoSyncSetting.Always:
				return Vernacular.Catalog.GetString ("Wi-Fi and Cellular");
			case Local.Sync.AutoSyncSetting.Disabled:
				return Vernacular.Catalog.GetString ("Never");
			case Local.Sync.AutoSyncSetting.WifiOnly:
				return Vernacular.Catalog.GetString ("Wi-Fi only");
			default:
				return null;
			}
		}

		/// <summary>
		/// Turns an elapsed span into one coarse relative phrase, testing the largest unit first.
		/// Hours, Minutes and Seconds are leftover components, not totals, so each branch is
		/// reached only when every larger component is below one. A negative span fails every test
		/// and reads "Just now", as does anything under one second.
		/// </summary>
		public static string GetWhenString (TimeSpan when)
		{
			string str = null;

			if (when.Days >= 1) {
				// Past 24 days the count switches to 30-day months, rounded by Math.Round's
				// default to-even rule. 25 days is 0.83 and shows "1 month ago", 45 days is 1.5
				// and rounds to 2, and 75 days is 2.5 and also rounds to 2.
				if(when.Days > 24) { //message far in the past measured by months
					int months = (int)Math.Round(((double)when.Days) / 30);
					str = Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString("{0} month ago",
					                                                               "{0} months ago",
					                                                               months, "{0} is the number of months"), months);
				} else if(when.Days > 7) { //message far in the past measured by weeks 
					// Days 8 to 24 become weeks. 8 days is 1.14 and shows 1 week, 11 days is 1.57
					// and shows 2, and 24 days is 3.43 and shows 3.
					int weeks = (int)Math.Round(((double)when.Days) / 7);
					str = Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString("{0} week ago", "{0} weeks ago",
					                                                               weeks, "{0} is the number of weeks"), weeks);
				} else {
					
					// Spans of 1 to 7 days are reported by the Days component alone. For example,
					// 3 days 20 hours shows "3 days ago" because the hours are dropped.
					str =  Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString  ("{0} day ago", "{0} days ago",
					                                                                       when.Days, "{0} is the number of days"),
					                                 when.Days);
				}
			} else if (when.Hours >= 1) {
				// Only reached with Days at zero, so Hours is 0 to 23. A span of 90 minutes has
				// Hours 1 and reads "1 hour ago".
				str =  Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} hour ago","{0} hours ago",
					when.Hours, "{0} is the number of hours"), when.Hours);
			} else if (when.Minutes >= 1) {
				str =  Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString  ("{0} minute ago", "{0} minutes ago",
					when.Minutes, "{0} is the number of minutes"),when.Minutes);
			} else if (when.Seconds >= 1) {
				str = Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} second ago", "{0} seconds ago",
					when.Seconds, "{0} is the number of seconds"), when.Seconds);
			} else {
				str = Vernacular.Catalog.GetString ("Just now");
			}

			return str;
		}

        /// <summary>
        /// A null or empty name gives the generic title. Otherwise the gender-aware possessive is
        /// built around the given name.
        /// </summary>
        public static string GetRecentActivityString (
            string name, Vernacular.LanguageGender gender)
        {
            if (String.IsNullOrEmpty (name)) {
                return Vernacular.Catalog.GetString ("Recent Activity");
            }

            return Vernacular.Catalog.Format (
                Vernacular.Catalog.GetGenderString (gender,
                    "{0}'s Recent Activity", "{0} is the first name of a user"), name);
        }

		/// <summary>
		/// Matches on exact runtime Type equality. A subclass of any listed Data type, or a null
		/// type, falls through to "Show more items". Each test is an independent equality check, so
		/// their order does not change the result.
		/// </summary>
		public static string GetShowMoreResultsTitle (Type type)
		{
			if (type == typeof(Data.Artist)) {
				return Vernacular.Catalog.GetString ("Show more artists");
			} else if (type == typeof(Data.Album)) {
				return Vernacular.Catalog.GetString ("Show more albums");
			} else if (type == typeof(Data.Track)) {
				return Vernacular.Catalog.GetString ("Show more songs");
			} else if (type == typeof(Data.Playlist)) {
				return Vernacular.Catalog.GetString ("Show more playlists");
			} else if (type == typeof(Data.Label)) {
				return Vernacular.Catalog.GetString ("Show more labels");
			} else if (type == typeof(Data.User)) {
				return Vernacular.Catalog.GetString ("Show more people");
			} else if (type == typeof(Data.LiveEvent)) {
				return Vernacular.Catalog.GetString ("Show more live events");
			} else {
				return Vernacular.Catalog.GetString ("Show more items");
			}
		}

		/// <summary>
		/// The singular and plural source strings are identical in English, but count is still
		/// passed so that languages with more plural forms can translate them apart. The number
		/// shown is N0-formatted.
		/// </summary>
		public static string GetShowMoreResultsDescription (Type type, int count)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("Show {0}", "Show {0}",
				count, "{0} is the total number of results found"), count.ToString ("N0", CultureInfo.CurrentCulture.NumberFormat));
		}

		/// <summary>
		/// Built on every read from Partner.GetUri with a fixed site-relative path and returned as
		/// its AbsoluteUri string. The privacy-policy and payment-terms properties below follow the
		/// same pattern.
		/// </summary>
		public static string TermsOfServiceUrl {
			get { return Partner.GetUri ("/mobile/termsOfService").AbsoluteUri; }
		}

		public static string PrivacyPolicyUrl {
			get {
				return Partner.GetUri ("/mobile/privacyPolicy").AbsoluteUri;
			}
		}

		public static string PaymentTermsUrl {
			get {
				return Partner.GetUri ("/mobile/paymentTerms").AbsoluteUri;
			}
		}

		public static string Ok {
			get { return Vernacular.Catalog.GetString ("OK"); }
		}

		public static string Cancel {
			get { return Vernacular.Catalog.GetString ("Cancel"); }
		}

		public static string Accept {
			get { return Vernacular.Catalog.GetString ("Accept"); }
		}

		public static string Dismiss {
			get { return Vernacular.Catalog.GetString ("Dismiss"); }
		}

		public static string Show {
			get { return Vernacular.Catalog.GetString ("Show"); }
		}

		public static string Quit {
			get { return Vernacular.Catalog.GetString ("Quit"); }
		}

		public static string ThankYouExclamation {
			get { return Vernacular.Catalog.GetString ("Thank You!"); }
		}

		public static string ErrorString {
			get { return Vernacular.Catalog.GetString ("Error"); }
		}

		public static string GenericError {
			get { return Vernacular.Catalog.GetString ("An error occurred, please try again."); }
		}

		/// <summary>
		/// Returned as a literal character rather than through the catalog, so it is the same in
		/// every language.
		/// </summary>
		public static string DownArrowHead {
			get{ return "▼"; }
		}

		public static string GetFollowingTitle (string name)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Following {0}", "{0} is the name of a user"), name);
		}

		/// <summary>
		/// A true argument returns "Unfollow" and false returns "Follow".
		/// </summary>
		public static string GetFollowActionString (bool canFollow)
		{
			return canFollow ? Vernacular.Catalog.GetString ("Unfollow") : Vernacular.Catalog.GetString ("Follow");
		}

		public static string GetFollowsString (string name)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} follows you", "{0} is the name of a user"), name);
		}

		/// <summary>
		/// Title form with no "you", distinct from the sentence that GetFollowsString builds.
		/// </summary>
		public static string GetFollowsTitle (string name)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} Follows", "{0} is the name of a user"), name);
		}

		public static string VariousArtists {
			get { return Vernacular.Catalog.GetString ("Various Artists"); }
		}

		public static string TermsOfService {
			get { return Vernacular.Catalog.GetString ("Terms of Service"); }
		}

		public static string GetLikeListTitle (string name, bool isReply = false)
		{
			if (isReply) {
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} reply", "{0} is the name of a user"), name);
			} else {
				return Vernacular.Catalog.Format (Vernacular.Catalog.GetPluralString ("{0} comment", "{0} comments", 1, "{0} is the name of a user"), name);	
			}
		}

		public static string Upgrade {
			get { return Vernacular.Catalog.GetString ("Upgrade"); }
		}

		public static string UpgradeNow {
			get { return Vernacular.Catalog.GetString ("Upgrade Now"); }
		}

		public static string UpgradeToUnlimited {
			get { return Vernacular.Catalog.GetString ("Upgrade to [product_name] Unlimited"); }
		}

		public static string AccountOrTrialExpired {
			get { return Vernacular.Catalog.GetString ("Account/Trial Expired"); }
		}

		public static string AccountTypeSelbevioWeb {
			get { return Vernacular.Catalog.GetString ("[product_name] Web"); }
		}

		public static string CompEndsToday {
			get { return Vernacular.Catalog.GetString ("Complimentary subscription - Ends Today!"); }
		}

		public static string CompEndsTodayUpsell {
			get { return Vernacular.Catalog.GetString ("Your complimentary subscription credit ends today. Visit [website_url] from your computer for more information, or subscribe now!"); }
		}

		public static string CompEndsTomorrow {
			get { return Vernacular.Catalog.GetString ("Complimentary subscription - Ends Tomorrow!"); }
		}

		public static string CompEndsTomorrowUpsell {
			get { return Vernacular.Catalog.GetString ("Your complimentary subscription credit ends tomorrow. Visit [website_url] from your computer for more information, or subscribe now!"); }
		}

		public static string FreeTrial {
			get { return Vernacular.Catalog.GetString ("Free Trial"); }
		}

		public static string GetTrialDaysRemainingString (int days)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Trial - {0} days remaining", "{0} is the number of days remaining in the user's trial"), days);
		}

		/// <summary>
		/// ToLocalTime converts a UTC value to the device time zone, treats an Unspecified Kind as
		/// UTC too, and leaves a Local value unchanged. ToShortDateString then formats the date
		/// with the current culture.
		/// </summary>
		public static string GetTrialEndsOnDateString (DateTime dateTime)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Your free trial ends {0}. Visit [website_url] from your computer for more information, or subscribe now!", "{0} is the date on which the user's free trial ends"), dateTime.ToLocalTime ().ToShortDateString ());
		}

		public static string NoMobileAccess {
			get { return Vernacular.Catalog.GetString ("No Mobile Access"); }
		}

		public static string SelbevioWebUpsellToUnlimited {
			get { return Vernacular.Catalog.GetString ("You must have an [product_name] Unlimited subscription in order to use the mobile apps. You currently have an [product_name] Web subscription. You can continue to use the mobile app only to listen to 30 second preview clips. Please upgrade your subscription to use the mobile app's full features."); }
		}

		public static string StartFreeMobileTrial {
			get { return Vernacular.Catalog.GetString ("Start Trial"); }
		}

		public static string TrialEndsToday {
			get { return Vernacular.Catalog.GetString ("Trial - Ends Today"); }
		}

		public static string TrialEndsTodayUpsell {
			get { return Vernacular.Catalog.GetString ("Your free trial is ending today. Visit [website_url] from your computer for more information, or subscribe now!"); }
		}

		public static string TrialEndsTomorrow {
			get { return Vernacular.Catalog.GetString ("Trial - Ends Tomorrow"); }
		}

		public static string TrialEndsTomorrowUpsell {
			get { return Vernacular.Catalog.GetString ("Your free trial ends tomorrow. Visit [website_url] from your computer for more information, or subscribe now!"); }
		}

		/// <summary>
		/// Chooses the upsell from the current user's eligibility in a fixed order:
		/// CanGetMobileTrial first, then CanGetNegativeOptionTrial, so a user who qualifies for
		/// both sees the mobile-trial text. A null Session.CurrentUser, or a user eligible for
		/// neither, gets the plain upgrade text. OfflineUpgradePrimaryMessage,
		/// ReplayUpgradePrimaryMessage and PresetTuneUpgradeMessage use the same order.
		/// </summary>
		public static string SkipsUpgradeMessage {
			get {
				if (Session.CurrentUser != null) {
					if (Session.CurrentUser.CanGetMobileTrial) {
						return Vernacular.Catalog.GetString ("Try [product_name] Unlimited to skip all you want.");
					} else if (Session.CurrentUser.CanGetNegativeOptionTrial) {
						return Vernacular.Catalog.GetString ("Start a free trial to skip all you want.");
					}
				}

				return Vernacular.Catalog.GetString ("Upgrade to skip all you want.");
			}
		}

		public static string OutOfSkipsPrimaryMessage {
			get { return Vernacular.Catalog.GetString ("You have no skips left."); }
		}

		public static string TryUnlimitedToFullyTune {
			get { return Vernacular.Catalog.GetString ("Try [product_name] Unlimited to fully tune this station."); }
		}

		public static string StartTrialToFullyTune {
			get { return Vernacular.Catalog.GetString ("Start a free trial to fully tune this station."); }
		}

		public static string UpgradeToFullyTune {
			get { return Vernacular.Catalog.GetString ("Upgrade to fully tune this station."); }
		}

		public static string OfflineUpgradePrimaryMessage {
			get {
				if (Session.CurrentUser != null) {
					if (Session.CurrentUser.CanGetMobileTrial) {
						return Vernacular.Catalog.GetString ("Try [product_name] Unlimited to listen offline.");
					} else if (Session.CurrentUser.CanGetNegativeOptionTrial) {
						return Vernacular.Catalog.GetString ("Start a free trial to listen offline.");
					}
				}

				return Vernacular.Catalog.GetString ("Upgrade to listen offline.");
			}
		}

		/// <summary>
		/// Only CanGetNegativeOptionTrial is tested here, so CanGetMobileTrial has no effect.
		/// Without a current user, the station message is returned.
		/// </summary>
		public static string FreeRadioTakeoverPrimaryText {
			get {
				if (Session.CurrentUser != null && Session.CurrentUser.CanGetNegativeOptionTrial) {
					return Vernacular.Catalog.GetString ("Start a free trial");
				}

				return Vernacular.Catalog.GetString ("We've started a station.");
			}
		}

		public static string ReplayUpgradePrimaryMessage {
			get {
				if (Session.CurrentUser != null) {
					if (Session.CurrentUser.CanGetMobileTrial) {
						return Vernacular.Catalog.GetString ("Try [product_name] Unlimited to replay songs.");
					} else if (Session.CurrentUser.CanGetNegativeOptionTrial) {
						return Vernacular.Catalog.GetString ("Start a free trial to replay songs.");
					}
				}

				return Vernacular.Catalog.GetString ("Upgrade to replay songs.");
			}
		}

		/// <summary>
		/// Returns the three tune properties above rather than its own literals. Editing
		/// TryUnlimitedToFullyTune, StartTrialToFullyTune or UpgradeToFullyTune therefore changes
		/// this message too.
		/// </summary>
		public static string PresetTuneUpgradeMessage {
			get {
				if (Session.CurrentUser != null) {
					if (Session.CurrentUser.CanGetMobileTrial) {
						return TryUnlimitedToFullyTune;
					} else if (Session.CurrentUser.CanGetNegativeOptionTrial) {
						return StartTrialToFullyTune;
					}
				}

				return UpgradeToFullyTune;
			}
		}

		public static string NewPlaylist {
			get { return Vernacular.Catalog.GetString ("New Playlist"); }
		}

		public static string ChoosePlaylistTitle {
			get { return Vernacular.Catalog.GetString ("Choose a Playlist"); }
		}

		public static string PlaylistTitleHint {
			get { return Vernacular.Catalog.GetString ("Title"); }
		}

		public static string InvalidPlaylistName {
			get { return Vernacular.Catalog.GetString ("Invalid playlist name"); }
		}

		/// <summary>
		/// Only the message text; the rule it states is not checked here.
		/// </summary>
		public static string PlaylistNameRules {
			get { return Vernacular.Catalog.GetString ("Your playlist name cannot be \".\" or \"..\""); }
		}

		public static string DialogGoOnline {
			get { return Vernacular.Catalog.GetString ("Go Online?"); }
		}

		public static string DialogGoOnlineText {
			get { return Vernacular.Catalog.GetString ("A network connection is needed. Go online?"); }
		}

		public static string DialogLongPressPrompt {
			get { return Vernacular.Catalog.GetString ("Press and hold to favorite, download, share, and more."); }
		}

		public static string DialogLongPressDetailPrompt {
			get { return Vernacular.Catalog.GetString ("Try it here."); }
		}

		public static string DialogTutorialSuccess {
			get { return Vernacular.Catalog.GetString ("Success!"); }
		}

		public static string KeepOnDownloading {
			get { return Vernacular.Catalog.GetString ("Continue downloading."); }
		}

		/// <summary>
		/// Same source string as DownloadMoreThenNSongs, but filled here at read time with
		/// Session.SelectDownloadLimits through GetFormattedNumber. DownloadMoreThenNSongs returns
		/// the template with {0} unfilled.
		/// </summary>
		public static string ContinueToAddToYourSelections {
			get { return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Download more than {0} songs, and new downloads will automatically replace the oldest ones.", "{0} is the number of downloads a user is allowed"), GetFormattedNumber (Session.SelectDownloadLimits)); }
		}

		/// <summary>
		/// This template and the similar ones below are returned with {0} unfilled. The caller must
		/// format them with the number the translator note describes.
		/// </summary>
		public static string YouveReachedNDownloads {
			get { return Vernacular.Catalog.GetString ("You've reached {0} downloads", "{0} is the number of downloads a user is allowed"); }
		}

		public static string FromNowOnNewDownloads {
			get { return Vernacular.Catalog.GetString ("From now on, new downloads will automatically replace the oldest ones."); }
		}

		public static string UpgradeToUnlimitedAndKeepMusic {
			get { return Vernacular.Catalog.GetString ("Upgrade to [product_name] Unlimited, and keep as much music as you want."); }
		}

		public static string OnlyTheFirstNSongs {
			get { return Vernacular.Catalog.GetString ("Only the first {0} songs will be downloaded.", "{0} is the number of downloads a user is allowed"); }
		}

		public static string YouCanKeepNDownloadsAtATime {
			get { return Vernacular.Catalog.GetString ("You can keep {0} downloads at a time, so this will replace all your downloads.", "{0} is the number of downloads a user is allowed"); }
		}

		public static string UpgradeToUnlimitedAndKeepDownloads {
			get { return Vernacular.Catalog.GetString ("Upgrade to [product_name] Unlimited, and keep as many downloads as you want."); }
		}

		public static string ThisAlbumHasOverNSongs {
			get { return Vernacular.Catalog.GetString ("This album has over {0} songs", "{0} is the number of downloads a user is allowed"); }
		}

		public static string OnlyTheFirstNSongsAlbum {
			get { return Vernacular.Catalog.GetString ("Only the first {0} songs from the album will be added to your downloads.", "{0} is the number of downloads a user is allowed."); }
		}

		public static string UpgradeToUnlimitedAndKeepAsManyAsYouWant {
			get { return Vernacular.Catalog.GetString ("Upgrade to [product_name] Unlimited, and keep as many as you want."); }
		}

		public static string ThisPlaylistHasOverNSongs {
			get { return Vernacular.Catalog.GetString ("This playlist has over {0} songs", "{0} is the number of downloads a user is allowed"); }
		}

		public static string OnlyTheFirstNSongsFromPlaylist {
			get { return Vernacular.Catalog.GetString ("Only the first {0} songs from the playlist will be added to your downloads.", "{0} is the number of downloads a user is allowed."); }
		}

		public static string AddedToDownloads {
			get { return Vernacular.Catalog.GetString ("Added to Downloads"); }
		}

		public static string ThisAlbumWillBeDownloaded {
			get { return Vernacular.Catalog.GetString ("This album will be downloaded when you're connected to Wi-Fi, but you can listen to it now."); }
		}

		public static string ThisSongWillBeDownloaded {
			get { return Vernacular.Catalog.GetString ("This song will be downloaded when you're connected to Wi-Fi, but you can listen to it now."); }
		}

		public static string ThisPlaylistWillBeDownloaded {
			get { return Vernacular.Catalog.GetString ("This playlist will be downloaded when you're connected to Wi-Fi, but you can listen to it now."); }
		}

		/// <summary>
		/// {0} takes an item title, not a number, and the template is returned unfilled.
		/// </summary>
		public static string XWillBeDownloaded {
			get { return Vernacular.Catalog.GetString ("{0} will be downloaded when you turn downloading on.", "{0} is the name of an album, track, or playlist"); }
		}

		public static string YourSettingsWillNotAllowThisAlbum {
			get { return Vernacular.Catalog.GetString ("Your settings will not allow this album to be downloaded, but you can listen to it now."); }
		}

		public static string YourSettingsWillNotAllowThisSong {
			get { return Vernacular.Catalog.GetString ("Your settings will not allow this song to be downloaded, but you can listen to it now."); }
		}

		public static string YourSettingsWillNotAllowThisPlaylist {
			get { return Vernacular.Catalog.GetString ("Your settings will not allow this playlist to be downloaded, but you can listen to it now."); }
		}

		public static string ContinueDownloading {
			get { return Vernacular.Catalog.GetString ("Continue Downloading."); }
		}

		public static string DownloadMoreThenNSongs {
			get { return Vernacular.Catalog.GetString ("Download more than {0} songs, and new downloads will automatically replace the oldest ones.", "{0} is the number of downloads a user is allowed"); }
		}

		public static string IntroducingSelbevioSelect {
			get { return Vernacular.Catalog.GetString ("Introducing [product_name] Select."); }
		}

		public static string EnhancedStationsAndYourChoiceOfSongs {
			// Template whose {0} is a price, filled by the caller.
			get { return Vernacular.Catalog.GetString ("Enhanced stations and your choice of songs to play anytime. Only {0}/month.", "{0} is a price"); }
		}

		public static string NoAdsOrSkipLimits {
			get { return Vernacular.Catalog.GetString ("No ads or skip limits."); }
		}

		public static string ListenToEndlessStationsWithoutInterruptionsOnMobile {
			get { return Vernacular.Catalog.GetString ("Listen to endless stations without interruptions on mobile."); }
		}

		public static string NDownloads {
			get { return Vernacular.Catalog.GetString ("{0} downloads.", "{0} is the number of downloads"); }
		}

		public static string KeepNSongsToPlayAnywhere {
			get { return Vernacular.Catalog.GetString ("Keep {0} songs to play anywhere, even offline.", "{0} is the number of downloads"); }
		}

		public static string HigherQualityAudio {
			get { return Vernacular.Catalog.GetString ("Higher quality audio."); }
		}

		public static string ListenAtPristine320Kbps {
			get { return Vernacular.Catalog.GetString ("Listen at pristine 320 kbps."); }
		}

		public static string EnhancedStationAndYourChoiceOfSongs {
			// Two placeholders, {0} for days and {1} for the price, so the caller must pass the
			// arguments to Format in that order.
			get { return Vernacular.Catalog.GetString ("Enhanced stations and your choice of songs to play anytime. {0} days free, then {1}/month.", "{0} is a number of days. {1} is a price."); }
		}

		public static string OkDownload {
			get { return Vernacular.Catalog.GetString ("OK, download"); }
		}

		public static string Continue {
			get { return Vernacular.Catalog.GetString ("Continue"); }
		}

		/// <summary>
		/// Formatted immediately with the int device count. The sentence is a single non-plural
		/// string, so its wording does not change with the number.
		/// </summary>
		public static string GetDeviceLimitDialog (int numberOfDevices)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Your downloads were removed because you exceeded the limit of {0} devices. You can re-download them now.", "{0} is the number of devices"), numberOfDevices);
		}

		public static string AreYouSure {
			get { return Vernacular.Catalog.GetString ("Are you sure?"); }
		}

		/// <summary>
		/// The three daily-limit confirmations from here take the limit as numberOfSongs and differ
		/// only in naming an album, a playlist or a song. The properties further down with the same
		/// wording but no count are their number-free forms.
		/// </summary>
		public static string GetYoullReachYourSongDownloadLimitForTheDayByDownloadingThisAlbum (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("You'll reach your {0} song download limit for the day by downloading this album. Are you sure you want to do this?", "{0} is the number of songs"), numberOfSongs);
		}

		public static string GetYoullReachYourSongDownloadLimitForTheDayByDownloadingThisPlaylist (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("You'll reach your {0} song download limit for the day by downloading this playlist. Are you sure you want to do this?", "{0} is the number of songs"), numberOfSongs);
		}

		public static string GetYoullReachYourNSongDownloadLimitForTheDayByDownloadingThisSong (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("You'll reach your {0} song download limit for the day by downloading this song. Are you sure you want to do this?", "{0} is the number of songs"), numberOfSongs);
		}

		public static string UpgradeForUnlimitedDownloads {
			get { return Vernacular.Catalog.GetString ("Upgrade for unlimited downloads."); }
		}

		public static string YoullReachYourDownloadLimitForTheDayByDownloadingThisAlbum {
			get { return Vernacular.Catalog.GetString ("You'll reach your download limit for the day by downloading this album. Are you sure you want to do this?"); }
		}

		public static string YoullReachYourDownloadLimitForTheDayByDownloadingThisPlaylist {
			get { return Vernacular.Catalog.GetString ("You'll reach your download limit for the day by downloading this playlist. Are you sure you want to do this?"); }
		}

		public static string YoullReachYourDownloadLimitForTheDayByDownloadingThisSong {
			get { return Vernacular.Catalog.GetString ("You'll reach your download limit for the day by downloading this song. Are you sure you want to do this?"); }
		}

		public static string GetYouveExceededNDownloads (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("You've exceeded {0} downloads.", "{0} is the number of songs"), numberOfSongs);
		}

		public static string YouCanReplaceYourNDownloadsOnceADay (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("You can replace your {0} downloads once a day. Any new songs you download automatically replace the oldest ones.", "{0} is the number of songs"), numberOfSongs);
		}

		public static string OnlyPromotedPlaylistsCanBeDownloaded {
			get { return Vernacular.Catalog.GetString ("Only promoted playlists can be downloaded."); }
		}

		public static string UpgradeToSelbevioUnlimitedToDownloadAnyPlaylist {
			get { return Vernacular.Catalog.GetString ("Upgrade to [product_name] Unlimited to download any playlist."); }
		}

		public static string GetDownloadUpToNSongsADay (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Download up to {0} new songs a day.", "{0} is the number of songs"), numberOfSongs);
		}

		public static string NewDownloadsWillAutomaticallyReplaceTheOldestOnes {
			get { return Vernacular.Catalog.GetString ("New downloads will automatically replace the oldest ones."); }
		}

		public static string RemovesAllDownloadsFromAllDevices {
			get { return Vernacular.Catalog.GetString ("Removes all downloads from all your devices."); }
		}

		public static string ThisSongCantBeDownloaded {
			get { return Vernacular.Catalog.GetString ("This song can't be downloaded"); }
		}

		public static string GetYouHaveReachedYourNSongDownloadLimit (int numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("You've reached your {0} song download limit for the day. You can download more tomorrow.", "{0} is the number of songs"), numberOfSongs);
		}

		public static string YouHaveReachedYourDailyDownloadLimit {
			get { return Vernacular.Catalog.GetString ("You've reached your download limit for the day. You can download more tomorrow."); }
		}

		/// <summary>
		/// numberOfSongs arrives already as a string, so the caller decides its formatting.
		/// </summary>
		public static string GetNSongsAndReplaceThemUpToOnceADay (string numberOfSongs)
		{
			return Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("Keep {0} downloads at any one time", "{0} is the number of songs"), numberOfSongs);
		}

		/// <summary>
		/// These three use a typographic apostrophe in "you’re", so they are separate source
		/// strings from ThisAlbumWillBeDownloaded and its siblings, which use a straight
		/// apostrophe. Each set needs its own translations.
		/// </summary>
		public static string ThisAlbumWillBeDownloadedWhenYoureConnectedToWifi {
			get { return Vernacular.Catalog.GetString ("This album will be downloaded when you’re connected to Wi-Fi, but you can listen to it now."); }
		}

		public static string ThisPlaylistWillBeDownloadedWhenYoureConnectedToWifi {
			get { return Vernacular.Catalog.GetString ("This playlist will be downloaded when you’re connected to Wi-Fi, but you can listen to it now."); }
		}

		public static string ThisSongWillBeDownloadedWhenYoureConnectedToWifi {
			get { return Vernacular.Catalog.GetString ("This song will be downloaded when you’re connected to Wi-Fi, but you can listen to it now."); }
		}

		public static string DownloadsCannotBeRemovedNewDownloadsAutomaticallyReplaceOlderOnes {
			get { return Vernacular.Catalog.GetString ("Downloads cannot be removed. New downloads automatically replace older ones. Upgrade to [product_name] Unlimited for more options."); }
		}
	}
}
