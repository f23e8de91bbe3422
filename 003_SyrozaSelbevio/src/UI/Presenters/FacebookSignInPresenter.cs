/*
 * Runs the Facebook sign-in flow by reacting first to events from the view and then, once a token
 * arrives, to status changes from the web service and the session. The constructor subscribes to
 * the view and tells it which permissions are required. A successful login hands the access token
 * to the session and listens for authentication and session status changes. Each of those two
 * handlers removes itself once the status leaves its in-progress value. Cancel, failure and
 * missing-permission events turn off the loading state, and the last two can also show an error
 * dialog.
 */
using System;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Hyena;
using Hyena.Net;
using Vernacular;
using Hyena.Net.OAuth;
using Syroza.Selbevio.Util;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Presenters
{
	public class FacebookSignInPresenter : Presenter<IFacebookSignInView>
	{
		const string TAG = "FacebookSignInPresenter";

		/// <summary>
		/// Permissions the view is told are required. The missing-permission handler compares
		/// against this order, index 0 for email and index 1 for birthday, so reordering the array
		/// changes which message is shown.
		/// </summary>
		string [] REQUIRED_PERMISSIONS = new [] {"email", "user_birthday"};

		public FacebookSignInPresenter (IFacebookSignInView view) : base (view)
		{
			// Every handler added here is removed in Dispose; the authentication and session
			// handlers are added later, in view_FacebookFinished, and only once a token arrives.
			View.FacebookSignInActivated += view_RegisterActivated;
			View.FacebookAuthActivated += view_IntroFacebookAuthActivated;
			View.FacebookFinished += view_FacebookFinished;
			View.FacebookFailed += view_FacebookFailed;
			view.FacebookCancelled += view_FacebookCancelled;
			view.FacebookRequiredPermissionsNotGranted += view_FacebookRequiredPermissionsNotGranted;
			View.SetRequiredPermissions(REQUIRED_PERMISSIONS);
		}

		public override void Dispose()
		{
			View.FacebookSignInActivated -= view_RegisterActivated;
			View.FacebookFinished -= view_FacebookFinished;
			View.FacebookFailed -= view_FacebookFailed;
			View.FacebookAuthActivated -= view_IntroFacebookAuthActivated;
			// These two handlers are removed here as well as in their own handlers, in case
			// disposal happens while authentication or session setup is still pending.
			SelbevioServices.WebService.AuthenticationStatusChanged -= AuthenticationStatusChanged;
			Session.SessionStatusChanged -= SessionStatusChanged;
			View.FacebookCancelled -= view_FacebookCancelled;
			View.FacebookRequiredPermissionsNotGranted -= view_FacebookRequiredPermissionsNotGranted;
			base.Dispose();
		}

		void DoInitialNavigation()
		{
			View.DoInitialNavigation(null);
		}

		/// <summary>
		/// Waits out the Connecting state: any other status ends the wait, so the handler
		/// unsubscribes itself and hides the loading indicator, and only Ready goes on to the
		/// initial navigation. Example: Connecting, then Ready gives one navigation; Connecting,
		/// then any other status only stops the loading indicator.
		/// </summary>
		void SessionStatusChanged (object sender, SessionStatusArgs args)
		{
			// Events arriving after disposal are dropped without touching the view.
			if (Disposed) {
				return; 
			}
			
			SessionStatus status = args.NewStatus;
			if (status != SessionStatus.Connecting) {
				Session.SessionStatusChanged -= SessionStatusChanged;
				View.SetFacebookLoading(false);
			}
			
			if (status == SessionStatus.Ready) {
				DoInitialNavigation();
			}
		}

		/// <summary>
		/// Keeps listening only while the status is Authenticating. On Failed it shows the
		/// service's error text, or the generic text if that is empty, and clears the stored
		/// Facebook credentials. It leaves the loading indicator alone; that is handled in
		/// SessionStatusChanged.
		/// </summary>
		void AuthenticationStatusChanged (object sender, AuthenticationStatusChangedArgs e)
		{
			if (Disposed) {
				return; 
			}

			AuthenticationStatus status = e.NewStatus;
			if(status != AuthenticationStatus.Authenticating)
			{
				SelbevioServices.WebService.AuthenticationStatusChanged -= AuthenticationStatusChanged;
			}
			
			if (status == AuthenticationStatus.Failed) {
				ShowErrorDialog(e.Error);
				Session.ClearFacebookCredentials();
			}
		}

		/// <summary>
		/// A null or empty message falls back to the generic localized text, so callers without
		/// details can omit the argument.
		/// </summary>
		void ShowErrorDialog(string message = null)
		{
			string title = Catalog.GetString("Error");

			if(String.IsNullOrEmpty(message))
			{
				// In this case, some internal error occurred
				message = Catalog.GetString("[product_name] could not sign in to Facebook. Please try again later.");
			}

			DialogManager.Show(title, message, true);
		}

		void view_RegisterActivated (object sender, EventArgs e)
		{
			View.SetFacebookLoading(true);
			
			// The read permissions asked for here include more than REQUIRED_PERMISSIONS; only
			// email and birthday are checked when the view reports missing grants.
			View.StartFacebookRegistration(readPermissions: new string[] { "email", "user_birthday", "user_likes", "user_friends" }, 
            	writePermissions: new string[] { "publish_actions" });
		}

		void view_IntroFacebookAuthActivated(object sender, FacebookAuthClickedEventArgs args)
		{
			// Only records an analytics navigation event, labelled by whether the user is signing
			// in or signing up.
			SendNavClickedSegmentEvent("Facebook Auth", "Button", 
			                           "Button Row", args.IsSigningIn ? "Log In" : "Sign Up Form");
		}

		void view_FacebookFinished (object sender, FacebookLoggedInEventArgs args)
		{
			// Subscribing before Authenticate is called means status changes raised during that
			// call still reach the handlers.
			SelbevioServices.WebService.AuthenticationStatusChanged += AuthenticationStatusChanged;
			Session.SessionStatusChanged += SessionStatusChanged;
			
			Session.Authenticate (AuthenticationMethod.OAuth2_Facebook, args.AccessToken);
		}

		void view_FacebookFailed (object sender, EventArgs e)
		{
			View.SetFacebookLoading (false);
			ShowErrorDialog ();
		}

		void view_FacebookCancelled (object sender, EventArgs e)
		{
			View.SetFacebookLoading (false);
		}
		
		/// <summary>
		/// Maps missing permissions to one message. Two entries give the combined message; a single
		/// entry is matched on its first element against REQUIRED_PERMISSIONS. An unknown single
		/// permission leaves the message empty, so no dialog appears, and null or empty input only
		/// stops the loading indicator. Example: ["user_birthday"] matches index 1 and shows the
		/// missing-birthday message.
		/// </summary>
		void view_FacebookRequiredPermissionsNotGranted( object sender, 
		                                                RequiredPermissionsNotGrantedEventArgs e)
		{
			View.SetFacebookLoading(false);
				
			var notGrantedPermissions = e.RequiredPermissionsNotGranted;
			if(null == notGrantedPermissions || 0 == notGrantedPermissions.Length)
			{
				return;
			}
			
			string message = string.Empty;
				
			// Any two-element array counts as both permissions missing; the names are not checked.
			if(2 == notGrantedPermissions.Length)
			{
				message = Catalog.GetString("Facebook profile information was invalid. Missing email, birthday.");
			}
			else if(REQUIRED_PERMISSIONS[0] == notGrantedPermissions[0])
			{
				message = Catalog.GetString("Facebook profile information was invalid. Missing email.");
			}
			else if(REQUIRED_PERMISSIONS[1] == notGrantedPermissions[0])
			{
				message = Catalog.GetString("Facebook profile information was invalid. Missing birthday.");
			}
				
			if(!string.IsNullOrEmpty(message))
			{
				ShowErrorDialog(message);
			}
		}


		public void SendNavClickedSegmentEvent(string navName, string navDisplayType, string originatingContext, string originatingUI)
		{
			// Keys with null values are still included, so every event carries the same set of
			// properties.
			Dictionary<string, object> properties = new Dictionary<string, object>()
			{
				{"navName", navName},
		  	 	{"navDisplayType", navDisplayType},
				{"originatingContext", originatingContext},
				{"originatingUI", originatingUI},
				{"index", null},
				{"rowIndex", null},
				{"colIndex", null},
				{"originatingKey", null}
        	};
			
        	Session.Metrics.SendSegmentEvent(SegmentIOEventType.NavClicked, properties);
		}
	}
}
