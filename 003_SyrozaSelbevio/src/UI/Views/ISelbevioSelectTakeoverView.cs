/*
 * Takeover screen whose header and three feature sections each take a title and content, plus
 * button text. It has dismiss and upgrade events and Close.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISelbevioSelectTakeoverView : IView
	{
		event EventHandler DismissTakeoverActivated;
		event EventHandler UpgradeActivated;

		void SetHeaderText(string title, string subtitle);

		void SetStationsText(string title, string content);

		void SetDownloadsText(string title, string content);

		void SetAudioQualityText(string title, string content);

		void SetButtonText(string text);

		void Close();
	}
}
