// Stand-in of the Facebook SDK (binding namespace Xamarin.Facebook): the sign-in session. Opening it
// starts Facebook's login screen for a result; only that screen's answer opens it, with the token
// and the permissions it grants ("access_token", and "granted_scopes" comma-separated, else those
// asked for). A cancel or a missing token leaves it unopened. Callbacks hear every change of state.
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.Runtime;
using Fragment = Android.Support.V4.App.Fragment;

namespace Xamarin.Facebook {

	[Register ("com/facebook/Session", DoNotGenerateAcw=true)]
	public class Session : Java.Lang.Object {

		public const int DefaultAuthorizeActivityCode = 64206;

		static Session active_session;

		readonly List<IStatusCallback> callbacks = new List<IStatusCallback> ();
		readonly List<string> permissions = new List<string> ();
		SessionState state = SessionState.Created;
		string access_token;
		IList<string> asked_permissions;

		public static Session ActiveSession {
			get { return active_session; }
		}

		// No token is kept on this host, so without the login screen nothing opens.
		public static Session OpenActiveSession (Activity activity, Fragment fragment, bool allowLoginUI, IList<string> permissions, IStatusCallback callback)
		{
			if (!allowLoginUI)
				return null;
			var session = new Session ();
			active_session = session;
			if (callback != null)
				session.callbacks.Add (callback);
			session.Authorize (activity, fragment, permissions ?? new string [0]);
			return session;
		}

		public bool IsOpened {
			get { return state.IsOpened; }
		}

		public string AccessToken {
			get { return access_token; }
		}

		public IList<string> Permissions {
			get { return permissions.AsReadOnly (); }
		}

		public void RemoveCallback (IStatusCallback callback)
		{
			callbacks.Remove (callback);
		}

		public void RequestNewReadPermissions (NewPermissionsRequest newPermissionsRequest)
		{
			// Read and publish requests share one path here, with no check that each permission
			// fits its kind, which the SDK's Session makes.
			RequestNewPermissions (newPermissionsRequest);
		}

		public void RequestNewPublishPermissions (NewPermissionsRequest newPermissionsRequest)
		{
			RequestNewPermissions (newPermissionsRequest);
		}

		void RequestNewPermissions (NewPermissionsRequest request)
		{
			if (!state.IsOpened)
				throw new Java.Lang.UnsupportedOperationException ("Session: an attempt was made to request new permissions for a session that is not currently open.");
			Authorize (request.fragment.Activity, request.fragment, request.permissions);
		}

		void Authorize (Activity activity, Fragment fragment, IList<string> asked)
		{
			asked_permissions = asked;
			if (!state.IsOpened)
				SetState (SessionState.Opening, null);
			var intent = new Intent ().SetComponent (new ComponentName (activity, "com.facebook.LoginActivity"));
			intent.PutExtra (LoginActivity.ExtraPermissions, string.Join (",", asked));
			if (access_token != null)
				intent.PutExtra (LoginActivity.ExtraAccessToken, access_token);
			try {
				if (fragment != null)
					fragment.StartActivityForResult (intent, DefaultAuthorizeActivityCode);
				else
					activity.StartActivityForResult (intent, DefaultAuthorizeActivityCode);
			} catch (ActivityNotFoundException) {
				asked_permissions = null;
				SetState (state.IsOpened ? state : SessionState.ClosedLoginFailed, new FacebookException ("Log in attempt failed: LoginActivity could not be started"));
			}
		}

		public bool OnActivityResult (Activity currentActivity, int requestCode, int resultCode, Intent data)
		{
			if (requestCode != DefaultAuthorizeActivityCode || asked_permissions == null)
				return false;
			var asked = asked_permissions;
			asked_permissions = null;
			string token = data == null ? null : data.GetStringExtra ("access_token");
			if (resultCode == (int) Result.Ok && !string.IsNullOrEmpty (token)) {
				access_token = token;
				string granted = data.GetStringExtra ("granted_scopes");
				foreach (var permission in granted != null ? granted.Split (',') : asked)
					if (!permissions.Contains (permission))
						permissions.Add (permission);
				SetState (state.IsOpened ? SessionState.OpenedTokenUpdated : SessionState.Opened, null);
			} else {
				Java.Lang.Exception error = resultCode == (int) Result.Canceled
					? new FacebookOperationCanceledException ("User canceled log in.")
					: new FacebookException ("Login failed");
				SetState (state.IsOpened ? state : SessionState.ClosedLoginFailed, error);
			}
			return true;
		}

		public void Close ()
		{
			// A session still in Created is left as it is here; the SDK's close moves it to
			// Closed.
			if (state.IsOpened)
				SetState (SessionState.Closed, null);
			else if (state == SessionState.Opening)
				SetState (SessionState.ClosedLoginFailed, new FacebookOperationCanceledException ("Log in attempt aborted."));
		}

		public void CloseAndClearTokenInformation ()
		{
			access_token = null;
			permissions.Clear ();
			Close ();
		}

		void SetState (SessionState newState, Java.Lang.Exception exception)
		{
			state = newState;
			// Callbacks are called at once on the caller's thread here, while the SDK posts them
			// to the session's handler.
			foreach (var callback in callbacks.ToArray ())
				if (callbacks.Contains (callback))
					callback.Call (this, newState, exception);
		}

		[Register ("com/facebook/Session$StatusCallback", DoNotGenerateAcw=true)]
		public interface IStatusCallback : IJavaObject {
			void Call (Session session, SessionState state, Java.Lang.Exception exception);
		}

		[Register ("com/facebook/Session$NewPermissionsRequest", DoNotGenerateAcw=true)]
		public sealed class NewPermissionsRequest : Java.Lang.Object {

			internal readonly Fragment fragment;
			internal readonly IList<string> permissions;
			SessionDefaultAudience default_audience;

			public NewPermissionsRequest (Fragment fragment, params string[] permissions)
			{
				this.fragment = fragment;
				this.permissions = permissions;
			}

			public NewPermissionsRequest SetDefaultAudience (SessionDefaultAudience defaultAudience)
			{
				// The audience is stored but never passed to the login screen, unlike the SDK's
				// request.
				default_audience = defaultAudience;
				return this;
			}
		}
	}
}
