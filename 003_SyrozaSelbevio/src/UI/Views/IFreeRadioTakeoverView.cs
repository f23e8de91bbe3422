/*
 * Declares a takeover screen filled by an image and three texts, with one upgrade event.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IFreeRadioTakeoverView : IView
	{
		event EventHandler UpgradeActivated;

		void SetImageUri(Uri uri);
		void SetTakeoverMessage(string message);
		void SetUpgradePrimaryMessage(string message);
		void SetUpgradeSecondaryMessage(string message);
	}
}
