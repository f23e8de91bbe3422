/*
 * Runs the screen that suggests people to follow, loading suggestions from the web service ten at
 * a time with scroll loading on. Tapping a user follows them, and Next turns off onboarding and
 * navigates to the initial screen. The view starts the Facebook or Twitter connect flow and
 * reports back the client token. The presenter then links the account on the server, reloads
 * suggestions on success and updates the buttons. A lost network connection, whether at startup or
 * later, shows a dialog whose OK button opens the downloads view.
 */
using System;
using System.Collections.Generic;

using Hyena;
using Hyena.Json;

using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

using Vernacular;


namespace Syroza.Selbevio.UI.Presenters
{
	public class SuggestedUsersPresenter : ListModelPresenter<User, ISuggestedUsersView>
	{
		const string TAG = "SuggestedUsersPresenter";

		public SuggestedUsersPresenter(ISuggestedUsersView view) : base(view, /* headerFooterMessages */ false)
		{
			if (view.HeaderView != null) {
				View.HeaderView.Title = Catalog.GetString("Find People");
			}

			// Session.CurrentUser is dereferenced here without a null check, so it must be set
			// when the presenter is built. A button is shown only for a network that is not yet
			// linked.
			View.SetFacebookVisible(!Session.CurrentUser.HasFacebook);
			View.SetFacebookLoading(false);
			View.SetTwitterVisible(!Session.CurrentUser.HasTwitter);
			View.SetTwitterLoading(false);

			Load();
			// Checks the network once at construction; later changes arrive through
			// ConnectionStatusChanged.
			CheckConnectionStatus();

			View.NextActivated += view_NextActivated;
			View.FacebookActivated += view_FacebookActivated;
			View.OnFacebookAuthorized += view_FacebookConnected;
			View.OnConnectFacebookFailed += view_FacebookFailed;
			View.TwitterActivated += view_TwitterActivated;
			View.TwitterConnected += view_TwitterConnected;
			View.TwitterFailed += view_TwitterFailed;
			Session.ConnectionStatusChanged += OnConnectionStatusChanged;
		}

		#region Object Overrides

		public override void Dispose()
		{
			Session.ConnectionStatusChanged -= OnConnectionStatusChanged;
			View.NextActivated -= view_NextActivated;
			View.FacebookActivated -= view_FacebookActivated;
			View.OnFacebookAuthorized -= view_FacebookConnected;
			View.OnConnectFacebookFailed -= view_FacebookFailed;
			View.TwitterActivated -= view_TwitterActivated;
			View.TwitterConnected -= view_TwitterConnected;
			View.TwitterFailed -= view_TwitterFailed;

			base.Dispose();
		}

		#endregion

		#region Event Handlers

		void OnConnectionStatusChanged(object sender, ConnectionStatusArgs args)
		{
			CheckConnectionStatus();
		}

		#endregion

		#region Utilities

		void CheckConnectionStatus()
		{
			// Only losing the connection triggers anything; regaining it does nothing here.
			if (!Session.IsNetworkConnectionAvailable) {
				OnNetworkUnavailable();
			}
		}

		void OnNetworkUnavailable()
		{
			string title =
				Catalog.GetString("No Network Connection");
			string message = Catalog.GetString(
				"Your connection has been lost. Try connecting to Wi-Fi or a cellular network to use [product_name].");

			DialogManager.Show(title, message, new Dictionary<DialogButtonType, DialogButtonAttributes> {
				{ DialogButtonType.Positive, new DialogButtonAttributes {
						Title = Catalog.GetString("OK"),
						Activated = delegate {
							// The dialog can outlive the presenter, and after disposal its OK
							// button does nothing.
							if (Disposed) { return; }
							var extra = new Dictionary<string, string> {
								{ NavigationManager.EXTRAS_TOP_VIEW, Boolean.TrueString }
							};
							NavigationManager.Navigate(typeof(IDownloadsView), extra);
						}
					}
				}
			}, false);
		}

		#endregion

		#region Model Overrides

		/// <summary>
		/// Requests ten suggestions starting at index. Each user comes with top artists, limited to
		/// the BASE and *.MOBILE extras, and a description. The result is handed to the callback
		/// when one is given.
		/// </summary>
		protected override ListModel<User> Load(SelbevioResultCallback<ListModel<User>> callback, int index,
			bool useCache)
		{
			var topArtists = SelbevioService.GetExtraJsonObject("topArtists");
			topArtists["extras"] = new JsonArray {
				"BASE",
				"*.MOBILE"
			};
			var extras = new JsonArray {
				topArtists,
				SelbevioService.GetExtraJsonObject("description"),
			};

			return SelbevioServices.WebService.GetFollowSuggestions(result =>
				{
					if (callback != null) {
						callback(result);
					}
				},
				/* startIndex */ index,
				/* length */ 10,
				extras);
		}

		#endregion

		#region View Event Handlers

		void view_NextActivated(object sender, EventArgs args)
		{
			Session.UpdateShowSelbevioOnboarding(false);

			var type = NavigationManager.GetInitialNavigationViewType();
			// Uses the navigation manager's initial extras when there are any. Otherwise it opens
			// the target as a top view with a fade and selects the navigation row named after its
			// type.
			var extras = NavigationManager.GetInitialNavigationExtras() ?? new Dictionary<string, string> {
				{ NavigationManager.EXTRAS_TOP_VIEW, Boolean.TrueString },
				{ NavigationManager.EXTRAS_SELECT_NAVIGATION_ROW, type.Name },
				{ NavigationManager.EXTRAS_TRANSITION_TYPE, NavigationManager.TRANSITION_TYPE_FADE }
			};
			NavigationManager.Navigate(type, extras);
		}

		/// <summary>
		/// Tapping a row follows that user through FollowCommand; the list itself is not changed
		/// here.
		/// </summary>
		protected override void view_ItemActivated(object sender, int index, int section, User user)
		{
			var command = new FollowCommand(user);
			command.Execute();
		}

		protected override void view_ItemActionActivated(object sender, int index, int section,
			User item, Object userData) {}

		#endregion

		#region Facebook Connect

		void view_FacebookActivated(object sender, EventArgs args)
		{
			// Requests the publish_actions permission before showing the loading state.
			View.ConnectFacebook(new [] { "publish_actions" });
			View.SetFacebookLoading(true);
		}

		void view_FacebookConnected(object sender, FacebookLoggedInEventArgs args)
		{
			Log.Info(TAG, "Client Facebook connect succceeded");

			SelbevioServices.WebService.ConnectFacebook(
				delegate(SelbevioResult<JsonObject> result)
				{
					if (Disposed) { return; }

					// Succeeds only if the response and its result object exist and the "result"
					// entry is true; a missing entry reads as false.
					bool success = result != null && result.Result != null
						&& result.Result.GetValueOrDefault<bool>("result");
					Log.Info(TAG, "connectFacebook call finished: success = {0}", success);
					if (success) {
						Load();
						User currentUser = Session.CurrentUser;
						if (currentUser != null) {
							currentUser.HasFacebook = true;
						}
					}

					// Whether or not the server call succeeded, the loading state is cleared and
					// the button hidden. HasFacebook is set locally only on success.
					View.SetFacebookLoading(false);
					View.SetFacebookVisible(false);
				},
				args.AccessToken
			);
		}

		void view_FacebookFailed(object sender, EventArgs args)
		{
			Log.Info(TAG, "Facebook connect failed");
			// A client-side failure only clears the spinner, and the button stays visible.
			View.SetFacebookLoading(false);
		}

		#endregion

		#region Twitter Connect

		void view_TwitterActivated(object sender, EventArgs args)
		{
			View.SetTwitterLoading(true);
			View.ConnectTwitter();
		}

		void view_TwitterConnected(object sender, TwitterEventArgs args)
		{
			Log.Info(TAG, "Client connect Twitter succeeded");

			SelbevioServices.WebService.ConnectTwitter(result => {
				if (Disposed) { return; }

				bool success = result != null && result.Result != null && result.Result.GetValueOrDefault<bool>("result");
				Log.Info(TAG, "connectTwitter finished, success = {0}", success);
				if (success) {
					// Hidden only on success, unlike the Facebook flow, which hides its button
					// either way.
					View.SetTwitterVisible(false);
					Load();

					User currentUser = Session.CurrentUser;
					if (currentUser != null) {
						currentUser.HasTwitter = true;
					}
				}

				View.SetTwitterLoading(false);
			}, args.TokenKey, args.TokenSecret);
		}

		void view_TwitterFailed(object sender, EventArgs args)
		{
			Log.Info(TAG, "Twitter connect failed");
			View.SetTwitterLoading(false);
		}

		#endregion

		#region ListModelPresenter Overrides

		protected override bool SupportsScrollLoad
		{
			// Turns on scroll loading in the base list presenter, with pages coming from Load ten
			// at a time.
			get { return true; }
		}
		#endregion
	} // class SuggestedUsersPresenter
} // namespace Syroza.Selbevio.UI.Presenters
