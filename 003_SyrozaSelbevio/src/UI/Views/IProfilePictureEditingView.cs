/*
 * Profile picture editor that raises change, import and Facebook or Twitter connect events. It
 * receives the image URI, connection confirmations and connect or upload errors.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface IProfilePictureEditingView : IView
	{
		event ProfilePictureChangedHandler ImageChanged;
		event ProfilePictureImportedHandler ImageImported;
		event ProfilePictureConnectFacebookHandler ConnectFacebook;
		event ProfilePictureConnectTwitterHandler ConnectTwitter;

		void SetImageUri(Uri uri);

		void FacebookConnected();
		void TwitterConnected();

		void ErrorConnectingService(string service);
		void ErrorUploadingPhoto();
	}
}
