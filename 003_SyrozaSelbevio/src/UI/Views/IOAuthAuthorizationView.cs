/*
 * Holds an app name and app and token keys and secrets. It shows metadata-fetch and OAuth progress
 * and raises an allow event.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IOAuthAuthorizationView : IView
	{
		string AppName { get; set; }
		string AppKey { get; set; }
		string AppSecret { get; set; }
		string TokenKey { get; set; }
		string TokenSecret { get; set; }

		void OnRequestingAppMetadataStarted();
		void OnRequestingAppMetadataFinished(bool success);

		event EventHandler AllowOAuthActivated;

		void OnOAuthStarted();
		void OnOAuthFinished(bool success);
	}
}
