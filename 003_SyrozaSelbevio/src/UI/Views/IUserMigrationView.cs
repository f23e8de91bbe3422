/*
 * Describes the migration screen view: two user actions raised as events, setters for each
 * section's title and body text, a coming-soon badge toggle, and Close.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IUserMigrationView : IView
	{
		event EventHandler DismissBannerActivated;
		event EventHandler LearnMoreButtonActivated;
		
		void SetIntroText(string title, string footer);
		void SetHomeText(string title, string content, string comingSoon);
		void SetTrendingText(string title, string content);
		void SetFavoritesText(string title, string content);
		void SetBrowseText(string title, string content);
		void SetButtonText(string text);
		
		void ShowComingSoonBadge(bool showComingSoon);
		
		void Close();
	}
}
