/*
 * Declares a banner set by title, content and learn-more text, with readable visibility and
 * dismiss and learn-more events.
 */
using System;
using Syroza.Data;
namespace Syroza.Selbevio.UI.Views
{
	public interface IMegaphoneView
	{
		event EventHandler DismissBannerActivated;
		event EventHandler LearnMoreLinkActivated;

		void SetBannerText(string title, string content, string learnMoreButtonText);

		void SetBannerVisible(bool visible);

		bool IsBannerVisible { get; }
	}
}
