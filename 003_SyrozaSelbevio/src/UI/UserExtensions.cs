/*
 * Extension methods on User that pick the first online view, open or play the user's taste profile
 * station, name the browse section and decide whether the taste profile is shown. Only
 * NavigateToTasteProfileStation has side effects: it navigates, starts playback, or falls back to
 * an unlock screen or an error toast.
 */
using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;
using Vernacular;

namespace Syroza.Selbevio.UI
{
	public static class UserExtensions
	{
		public static Type GetInitialOnlineNavigationType(this User user)
		{
			Type type = typeof(IPopularView);

			// A null user keeps the popular view. Otherwise a browse landing page wins, and the
			// spotlight view needs the new left nav, a music feed and a non-tablet session.
			if (user != null)
			{
				if (user.LandingPageIsBrowse)
					type = typeof(ITopicsView);
				else if (user.HasNewLeftNav && !Session.IsTablet && user.HasMusicFeed)
					type = typeof(ISpotlightView);
			}

			return type;
		}

		public static void NavigateToTasteProfileStation(this User user, bool canNavigateToStationCatalog = false, bool canUnlockTasteProfile = false)
		{
			if (user != null && user.TasteProfileRadioKey != ObjectKey.Empty)
			{
				if(canNavigateToStationCatalog)
                {
                    var extras = new Dictionary<string, string>
				    {
					    {NavigationManager.EXTRAS_KEY, (string)user.TasteProfileRadioKey},
					    {NavigationManager.EXTRAS_TYPE, "tp"}
				    };

                    NavigationManager.Navigate(typeof(IStationView), extras);
                }
                else
                {
                    NavigationManager.Play(user.TasteProfileRadioKey);
                }
			}
			else
			{
				string message = null;

				// When user and Session.CurrentUser are both null this branch is taken too; a null
				// user that differs from the current user gets no toast.
				if (user == Session.CurrentUser)
				{
					if (canUnlockTasteProfile)
						NavigationManager.Navigate(typeof(IUnlockTasteProfileView));
					else
						message = Catalog.GetString("Play some more music to unlock your personalized station.");
				}
				else if (user != null)
					message = Catalog.Format(Catalog.GetString("{0} needs to play more music to unlock a personalized station.", "Parameter is a user's first name"), user.FirstName);

				if (message != null)
					DialogManager.ShowToast(ToastType.Error, message, true);
			}
		}

		public static string GetBrowseName(this User user)
		{
			string untranslatedName = user.GetUntranslatedBrowseName();
			return Catalog.GetString(untranslatedName);
		}

		public static string GetUntranslatedBrowseName(this User user)
		{
			return "Stations";
		}

		public static bool ShouldShowTasteProfile(this User user)
		{
			// True unless the user is null or has a sponsored profile that is a live radio
			// sponsor.
			return user != null && (!user.HasSponsoredProfile || user.SponsoredProfile == null || !user.SponsoredProfile.IsLiveRadioSponsor);
		}
	}
}
