/*
 * Declares a navigation menu that raises connection-status, subscribe and string-carrying
 * item-selection events. It accepts connection status, group reloads, subscribe button settings
 * and subscribe progress.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface INavigationView : IView
	{
		event EventHandler ConnectionStatusActivated;
		event EventHandler SubscribeButtonActivated;
		event EventHandler<global::Util.EventArgs<string>> NavigationItemSelected; 

		void SetConnectionStatus(bool statusIconVisible, string title);

		void ReloadNavigationGroups(bool isSelbevioServiceAccessible);

		void SetSubscribeButtonTitle(string title);
		void SetSubscribeButtonVisible(bool visible);

		void OnSubscribeStarted();
		void OnSubscribeFinished(bool success);
	}
}
