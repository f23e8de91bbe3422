/*
 * Typed view over the user's preference JSON: each property reads a flag, a list or a date from
 * its key. The public key constants name the entries the session writes back. Each list read
 * builds a new List, so changing the returned list leaves the stored prefs as they were. The date
 * properties write straight into the object, so the change is there for the next read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Hyena.Json;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// The user's "prefs" object from the server. The session writes a changed pref here through
	/// the indexer before saving it to the server under the same key. A flag the server has not
	/// sent reads false.
	/// </summary>
	public class UserPrefs : JsonObject
	{
		public const string ShowSelbevioOnboardingKey = "showSelbevioOnboarding";
		public const string ShowHeavyRotationBannerKey = "showHeavyRotationBanner";
		public const string TakeoversSeenKey = "takeoversSeen";
		public const string ShowFavoritesBannerKey = "showFavoritesBanner";
		public const string ShowDownloadsBannerKey = "showDownloadsBanner";
		public const string ShowInitialArtistSelectionKey = "showInitialArtistSelection";
		public const string ShowExpiredTrialMessageKey = "showExpiredTrialMessage";
		public const string ShowAutoTrialStartMessageKey = "showAutoTrialStartMessage";
		public const string HasSeenLongPressTutorialKey = "hasSeenLongPressTutorial";
		public const string HasSeenSelectPreLimitMessageKey = "hasSeenSelectPreLimitMessage";
		public const string HasSeenSelectLimitMessageKey = "hasSeenSelectLimitMessage";
		public const string HasSeenSelectExceedsLimitMessageKey = "hasSeenSelectExceedsLimitMessage";
		public const string BillingFailureBannerStartedOnKey = "billingFailureBannerStartedOn";
		public const string BillingFailureNotificationDismissedOnKey = "billingFailureNotificationDismissedOn";
		/// <summary>
		/// Private, unlike the other keys, so outside this class the flag is reached only through
		/// HasVisitedSelbevio.
		/// </summary>
		const string HasVisitedSelbevioKey = "hasVisitedSelbevio";

		public UserPrefs (JsonObject prefs) : base (prefs)
		{
		}

		public bool ShowSelbevioOnboarding { get { return GetValueOrDefault<bool> (ShowSelbevioOnboardingKey); } }
		public bool ShowHeavyRotationBanner { get { return GetValueOrDefault<bool> (ShowHeavyRotationBannerKey); } }
		public bool ShowFavoritesBanner { get { return GetValueOrDefault<bool> (ShowFavoritesBannerKey); } }
		public bool ShowDownloadsBanner { get { return GetValueOrDefault<bool> (ShowDownloadsBannerKey); } }
		public bool ShowInitialArtistSelection { get { return GetValueOrDefault<bool> (ShowInitialArtistSelectionKey); } }
		/// <summary>
		/// The property and key name their words in different orders: ShowTrialExpiredMessage reads
		/// ShowExpiredTrialMessageKey.
		/// </summary>
		public bool ShowTrialExpiredMessage { get { return GetValueOrDefault<bool> (ShowExpiredTrialMessageKey); } }
		public bool ShowAutoTrialStartMessage { get { return GetValueOrDefault<bool> (ShowAutoTrialStartMessageKey); } }
		public bool HasSeenLongPressTutorial { get { return GetValueOrDefault<bool> (HasSeenLongPressTutorialKey); } }
		public bool HasSeenSelectPreLimitMessage { get { return GetValueOrDefault<bool> (HasSeenSelectPreLimitMessageKey); } }
		public bool HasSeenSelectLimitMessage { get { return GetValueOrDefault<bool> (HasSeenSelectLimitMessageKey); } }
		public bool HasSeenSelectExceedsLimitMessage { get { return GetValueOrDefault<bool> (HasSeenSelectExceedsLimitMessageKey); } }
		public bool HasVisitedSelbevio { get { return GetValueOrDefault<bool> (HasVisitedSelbevioKey); } }

		/// <summary>
		/// The takeovers the user has been shown, or null when none was recorded.
		/// </summary>
		public List<string> TakeoversSeen {
			get {
				object seen;
				// An absent key leaves seen null, which yields null. A stored sequence of objects
				// is copied into a new list, and any entry that is not a string becomes null in
				// it. Any other kind of value also yields null.
				TryGetValue (TakeoversSeenKey, out seen);
				var list = seen as IEnumerable<object>;
				return list == null ? seen as List<string> : list.Select (takeover => takeover as string).ToList ();
			}
		}

		/// <summary>
		/// Whether the takeover now offered to the signed-in user is among those seen.
		/// </summary>
		public bool HasSeenMobileTakeover {
			get {
				var user = Session.CurrentUser;
				var seen = TakeoversSeen;
				// Builds TakeoversSeen afresh on each read. It is false when there is no signed-in
				// user or no recorded list. Contains compares the strings by value.
				return user != null && seen != null && seen.Contains (user.MobileTakeover);
			}
		}

		public DateTime? BillingFailureBannerStartedOn {
			get { return GetDate (BillingFailureBannerStartedOnKey); }
			// The setter stores the nullable date under its key through the indexer; the getter
			// reads it back through GetDate.
			set { this [BillingFailureBannerStartedOnKey] = value; }
		}

		public DateTime? BillingFailureNotificationDismissedOn {
			get { return GetDate (BillingFailureNotificationDismissedOnKey); }
			set { this [BillingFailureNotificationDismissedOnKey] = value; }
		}

		DateTime? GetDate (string key)
		{
			DateTime date;
			// Null whenever TryGetValue<DateTime> fails, for example when the key is absent.
			return TryGetValue<DateTime> (key, out date) ? date : (DateTime?)null;
		}
	}
}
