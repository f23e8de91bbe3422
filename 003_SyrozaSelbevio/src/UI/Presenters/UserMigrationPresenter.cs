/*
 * Drives a one-time screen that introduces reworked sections of the app. The constructor wires the
 * view's two events, fills every text block with localized strings, sets the coming-soon badge and
 * records in Session that the screen has been shown. Dispose removes the same two handlers before
 * base cleanup.
 */
using System;


using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public class UserMigrationPresenter : Presenter<IUserMigrationView>
	{
		public UserMigrationPresenter(IUserMigrationView view)
			: base(view)
		{
			View.DismissBannerActivated += view_DismissBannerActivated;
			View.LearnMoreButtonActivated += View_LearnMoreButtonActivated;
			
			View.SetIntroText(Vernacular.Catalog.GetString("Introducing an even better [product_name]."), Vernacular.Catalog.GetString("Learn more about the new [product_name]."));
			View.SetHomeText(Vernacular.Catalog.GetString("Welcome Home."), Vernacular.Catalog.GetString("Personalized for you and always evolving, Home is what's happening on [product_name]."), Vernacular.Catalog.GetString("COMING SOON"));
			View.SetTrendingText(Vernacular.Catalog.GetString("See what's Trending."), Vernacular.Catalog.GetString("The music most popular right now, combining Heavy Rotation and Top Charts."));
			View.SetFavoritesText(Vernacular.Catalog.GetString("Your collection, evolved."), Vernacular.Catalog.GetString("Keep track of everything you love in Favorites, your expanded, smarter collection."));
			view.SetBrowseText(Vernacular.Catalog.GetString("Browse for the right sound."), Vernacular.Catalog.GetString("Quickly find a station to play in any genre, from pop to classical."));
			View.SetButtonText (Vernacular.Catalog.GetString ("Okay, got it!"));
			
			// The badge appears only for users without a music feed.
			View.ShowComingSoonBadge(!Session.CurrentUser.HasMusicFeed);
			// The screen is marked as shown as soon as the presenter is built, whether or not the
			// user dismisses it.
			Session.UpdateHaveShownUserMigration(true);
		}

		public override void Dispose()
		{
			View.DismissBannerActivated -= view_DismissBannerActivated;
			View.LearnMoreButtonActivated -= View_LearnMoreButtonActivated;
			
			base.Dispose();
		}

		void View_LearnMoreButtonActivated(object sender, System.EventArgs e)
		{
			// The builder keeps HelpUri's scheme and host but replaces its path with a fixed
			// article path.
			var uri_builder = new UriBuilder(Partner.HelpUri);
			uri_builder.Path = "customer/portal/articles/1594121";
			NavigationManager.NavigateToExternalUri(uri_builder.Uri);
		}
		
		void view_DismissBannerActivated(object sender, EventArgs e)
		{
			View.Close();
		}
	}
}
