/*
 * Handles the status callbacks of a Facebook session and turns them into the login outcome. Each
 * call to Call compares the session's granted permissions first against the required list and then
 * against the write list. Missing required permissions get one re-request, and missing write
 * permissions get one publish request. The outcome is raised as one of four events through
 * Hyena.ThreadAssist, and a finished login also closes the active session and clears its token.
 * The fields carry state between callbacks: whether a publish request is pending, and the read
 * token cached before that request.
 */
using System;
using Xamarin.Facebook;
using Syroza.Selbevio.Net;
using System.Linq;
using Android.Content;
using Hyena;
using Selbevio.Android.Fragments;

namespace Selbevio.Android
{
    public class FacebookConnectService : Java.Lang.Object, Session.IStatusCallback
    {
        private const string TAG = "FacebookConnectHandler";

        /// <summary>
        /// The write permissions are requested with RequestNewPublishPermissions. The flag marks
        /// that such a request has been sent, and fb_read_token keeps the token from before it, so
        /// a declined or cancelled publish step can still report a login.
        /// </summary>
        string[] write_permissions;
        bool is_requesting_write_permissions;
        string fb_read_token;

        BaseFragment fragment;
        /// <summary>
        /// This is a one-shot flag: it allows at most one re-request of the required permissions.
        /// Once cleared, a later callback with permissions still missing raises
        /// FacebookRequiredPermissionsNotGranted.
        /// </summary>
        bool is_waiting_for_required_permissions;
        string[] required_permissions;

        public FacebookConnectService (BaseFragment fragment, string[] writePermissions, 
                                       string[] requiredPermissions, bool waitingForRequiredPermissions = false)
        {
            this.fragment = fragment;
            this.write_permissions = writePermissions;
            this.required_permissions = requiredPermissions;
            this.is_waiting_for_required_permissions = waitingForRequiredPermissions;
        }

        #region Public events
        public event EventHandler<FacebookLoggedInEventArgs> FacebookFinished;
        public event EventHandler FacebookFailed;
        public event EventHandler FacebookCancelled;
        public event EventHandler<RequiredPermissionsNotGrantedEventArgs> FacebookRequiredPermissionsNotGranted;
        #endregion

        #region Session.IStatusCallback implementation
        public void Call(Session session, SessionState state, Java.Lang.Exception e)
		{
            // When Session is successfully opened
            if(state.IsOpened && e == null) 
            {
                // If not all of the required permissions are set, re-request them
                if(required_permissions != null && required_permissions.Except(session.Permissions).Any())
                {
                    if(is_waiting_for_required_permissions)
                    {
                        // The flag is cleared before the request, so the callback that answers it
                        // goes to the else branch instead of asking again.
                        is_waiting_for_required_permissions = false;

                        var read_request = new Session.NewPermissionsRequest(fragment, required_permissions);
                        session.RequestNewReadPermissions(read_request);
                    }
                    else
                    {
                        // Only the missing permissions are reported: with required {email,
                        // user_likes} and granted {email}, the array is ["user_likes"].
                        RaiseFacebookRequiredPermissionsNotGranted(required_permissions.Except(session.Permissions).ToArray());
                    }
                }

                // If the permissions that are necessary for our write operation are not present, re-request them
                else if(write_permissions != null && write_permissions.Except(session.Permissions).Any())
				{
                    // If we're already re-requesting, then we know we've returned from the post request and we just
                    // failed to add all the permissions
                    if(is_requesting_write_permissions)
                    {
                        // The callback after the publish request still lacks write permissions, so
                        // the read token cached before that request is reported instead of
                        // failing.
                        RaiseFacebookFinished(fb_read_token);
                        return;
                    }

                    // Cache read access token
                    fb_read_token = session.AccessToken;

                    // The flag is set before the request so the callback answering it takes the
                    // branch above.
                    is_requesting_write_permissions = true;
					var missing_write_permissions = write_permissions.Except(session.Permissions).ToArray();
					var new_write_request = new Session.NewPermissionsRequest(fragment, missing_write_permissions);
                    new_write_request.SetDefaultAudience(SessionDefaultAudience.Everyone);
					session.RequestNewPublishPermissions(new_write_request);
				} 
                // Success!
                else
                {
                    // This point is reached when every listed permission is granted, or when both
                    // lists are null.
                    RaiseFacebookFinished(session.AccessToken);
                }
            }
            // If we get an exception, log it and then raise the FacebookFailed event
            else if(e != null)
            {
                if(e is FacebookOperationCanceledException)
                {
                    // A cancel during the publish step still counts as a login with the earlier
                    // read token. A cancel before that step raises FacebookCancelled.
                    if(is_requesting_write_permissions)
                    {
                        RaiseFacebookFinished(fb_read_token);
                    }
                    else
                    {
                        Hyena.ThreadAssist.ProxyToMainIfNotNull<EventHandler>
                            (FacebookCancelled, h => h(this, EventArgs.Empty));
                    }
                }
                else
                {
                    Log.Error(TAG, "OpenActiveSession failed: {0}", e.Message);
                    RaiseFacebookFailed();
                }
            }
		}
        #endregion

        void RaiseFacebookFinished(string accessToken)
        {
            // Close and clear the session so it doesn't save the Read+Write token 
            // (we only want to save the Read token in our settings)
            if(Session.ActiveSession != null)
            {
                // The callback is removed before the session is closed, so this service takes no
                // further state changes from that session.
                Session.ActiveSession.RemoveCallback(this);
                Session.ActiveSession.CloseAndClearTokenInformation();
            }
            // ProxyToMainIfNotNull invokes the handler on the main thread only when it has
            // subscribers.
            Hyena.ThreadAssist.ProxyToMainIfNotNull<EventHandler<FacebookLoggedInEventArgs>>(FacebookFinished, 
                h => h.Invoke(this, new FacebookLoggedInEventArgs() { AccessToken = accessToken } ));
        }

        void RaiseFacebookFailed()
        {
            Hyena.ThreadAssist.ProxyToMainIfNotNull<EventHandler>
                (FacebookFailed, h => h(this, EventArgs.Empty));
        }

        void RaiseFacebookRequiredPermissionsNotGranted(string[] requiredPermissions)
        {
            var eventArgs = new RequiredPermissionsNotGrantedEventArgs();
            eventArgs.RequiredPermissionsNotGranted = requiredPermissions;
            Hyena.ThreadAssist.ProxyToMainIfNotNull<EventHandler<RequiredPermissionsNotGrantedEventArgs>>(FacebookRequiredPermissionsNotGranted, 
                h => h.Invoke(this, eventArgs));
        }
    }
}
