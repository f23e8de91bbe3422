/*
 * Declares a sign-in view that also handles its own initial navigation through
 * IInitialNavigationView. It starts a registration with read and write permission lists. It
 * reports activation, finish, failure, cancel and missing-permission outcomes as events.
 */
using System;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.UI.Views
{
	/// <summary>
	/// Handles displaying the FB Sign In button and initiating FB Connect
	/// </summary>
	public interface IFacebookSignInView : IInitialNavigationView
	{
		event EventHandler FacebookSignInActivated;
		event EventHandler<FacebookAuthClickedEventArgs> FacebookAuthActivated;
		event EventHandler<FacebookLoggedInEventArgs> FacebookFinished;
		event EventHandler FacebookFailed;
		event EventHandler FacebookCancelled;
		event EventHandler<RequiredPermissionsNotGrantedEventArgs> FacebookRequiredPermissionsNotGranted;

		void StartFacebookRegistration(string[] readPermissions, string[] writePermissions);
		void SetFacebookLoading(bool loading);
		void SetRequiredPermissions(string[] requiredPermissions);
	}
}
