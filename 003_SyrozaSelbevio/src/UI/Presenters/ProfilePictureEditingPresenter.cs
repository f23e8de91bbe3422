/*
 * Lets the user replace their profile picture, either by uploading image bytes or by importing
 * from a named service, and links Facebook or Twitter accounts, sending each view event on to a
 * web-service call. Picture upload and import share one callback. On success it reloads the
 * current user to pick up the new big icon before showing it. The connect handlers mark the
 * session user as linked when the reply's "result" flag reads true. Each view call in a reply is
 * guarded by Disposed, since replies can arrive after the screen has gone.
 */
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Hyena;
using Hyena.Json;
using Hyena.Net;
using Syroza.Selbevio.Data;
using Util;

using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
	public class ProfilePictureEditingPresenter : Presenter<IProfilePictureEditingView> 
	{
		public ProfilePictureEditingPresenter(IProfilePictureEditingView view) : base(view)
		{
			view.ImageChanged += new ProfilePictureChangedHandler(view_ImageUpdated);
			view.ImageImported += new ProfilePictureImportedHandler(view_ImageImported);
			view.ConnectFacebook += new ProfilePictureConnectFacebookHandler(view_ConnectFacebook);
			view.ConnectTwitter += new ProfilePictureConnectTwitterHandler(view_ConnectTwitter);
		}

        /// <summary>
        /// Removal uses fresh delegate instances, which works because delegates compare equal when
        /// their target and method match.
        /// </summary>
        public override void Dispose()
        {
            View.ImageChanged -= new ProfilePictureChangedHandler(view_ImageUpdated);
            View.ImageImported -= new ProfilePictureImportedHandler(view_ImageImported);
            View.ConnectFacebook -= new ProfilePictureConnectFacebookHandler(view_ConnectFacebook);
            View.ConnectTwitter -= new ProfilePictureConnectTwitterHandler(view_ConnectTwitter);
            base.Dispose();
         }

		/// <summary>
		/// Upload and import both complete here. Failure shows a toast and tells the view; success
		/// triggers a user reload.
		/// </summary>
		private void CheckUpdatedImage(SelbevioResult<string> response)
		{
            if (Disposed)
            {
                return;
            }

			if (response.Success)
			{
				// Load the user again so we can get the updated icon
				Session.ReloadCurrentUser(user => {
                        // The second Disposed check is needed because the reload is a further
                        // asynchronous round trip made after the first check passed.
                        if (Disposed)
                        {
                            return;
                        }

						View.SetImageUri(user.BigIcon);
					},
				    false);
			}
			else
			{
				DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Error updating image"), true);
				View.ErrorUploadingPhoto();
			}
		}

		public void view_ImageImported(string service)
		{
			SelbevioServices.WebService.ImportUserPicture(CheckUpdatedImage, service);
		}
		 
		public void view_ImageUpdated(byte[] imageData)
		{
			// The bytes are sent unchanged under the form field "picture", always labelled
			// image.jpg with type image/jpeg.
			FileData fileData = new FileData(imageData, "picture", "image.jpg", "image/jpeg");
            SelbevioServices.WebService.SetUserPicture(CheckUpdatedImage, fileData);
		}

		public void view_ConnectFacebook(string token)
		{
			SelbevioServices.WebService.ConnectFacebook(delegate(SelbevioResult<JsonObject> result) {
				// Counts as connected only when a reply exists, carries a JSON body and its
				// "result" flag reads true; Success is not consulted here.
				bool isConnected = (result != null &&
				                    result.Result != null &&
				                    result.Result.GetValueOrDefault<bool>("result"));
				if (isConnected)
				{
					User user = Session.CurrentUser;
					if (user != null) 
					{
						// The user flag and the error toast are applied even after disposal; only
						// the view calls are guarded.
						user.HasFacebook = true;
					}
					if (!Disposed)
					{
						View.FacebookConnected();
					}
				}
				else
				{
					DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Error connecting facebook"), true);
					if (!Disposed)
					{
						View.ErrorConnectingService("facebook");
					}
				}
			}, token);
		}

		public void view_ConnectTwitter(string token, string secret)
		{
			SelbevioServices.WebService.ConnectTwitter(delegate(SelbevioResult<JsonObject> result) {
				bool isConnected = (result != null &&
				                    result.Result != null &&
				                    result.Result.GetValueOrDefault<bool>("result"));
				if (isConnected)
				{
					User user = Session.CurrentUser;
					if (user != null) 
					{
						user.HasTwitter = true;
					}
					if (!Disposed)
					{
						View.TwitterConnected();
					}
				}
				else
				{
					DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Error connecting twitter"), true);
					if (!Disposed)
					{
						View.ErrorConnectingService("twitter");
					}
				}
			}, token, secret);
		}

	}
}
