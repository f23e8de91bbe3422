/*
 * Takeover screen set by an image, a title and subtitle and a start message, with a start-station
 * event and Close.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface ISelbevioSelectStationTakeoverView : IView
	{
		event EventHandler StartStationActivated;

		void SetImageUri(Uri uri);
		void SetTakeoverMessage(string title, string subtitle);
		void SetStartStationMessage(string message);

		void Close();
	}
}
