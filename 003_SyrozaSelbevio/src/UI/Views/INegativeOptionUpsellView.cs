/*
 * An upsell screen showing a trial headline and message, with close and upgrade events.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface INegativeOptionUpsellView : IView
	{
		event EventHandler CloseButtonActivated;
		event EventHandler UpgradeButtonActivated;

		void Close();

		void SetTrialInfo(string headline, string message);
	}
}
