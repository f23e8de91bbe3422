/*
 * Collects the registration details for the email passed in from the previous step and creates the
 * account. The form counts as complete when the names and password are non-empty and the gender is
 * "m", "f" or "n". Activation also requires a password of at least six characters and then asks
 * the user to accept the terms of service. After acceptance, the sign-up request runs on a
 * thread-pool thread. A successful response leads to Session.Authenticate, and the session status
 * handler attached in the constructor then finishes the flow and navigates. Failures end with an
 * error dialog shown on the main thread.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.MobileCarrier.Subscription;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SignUpRegistrationPresenter : Presenter<ISignUpRegistrationView>
	{
		private const string TAG = "SignUpRegistrationPresenter";

		public SignUpRegistrationPresenter (ISignUpRegistrationView view, string email) : base (view, null)
		{
			view.FieldEdited += OnFieldEdited;
			view.SignUpUserProfileActivated += OnSignUpUserProfileActivated;

			// The handler is attached for the presenter's whole lifetime and detached only in
			// Dispose, not after the first final status.
			Session.SessionStatusChanged += OnSessionStatusChanged;

			Email = email;
		}

		string Email {
			get;
			set;
		}

		public override void Dispose ()
		{
			View.FieldEdited -= OnFieldEdited;
			View.SignUpUserProfileActivated -= OnSignUpUserProfileActivated;

			Session.SessionStatusChanged -= OnSessionStatusChanged;

			base.Dispose ();
		}

		bool AllFieldsFilled ()
		{
			var filled = !string.IsNullOrEmpty (View.FirstName) &&
			             !string.IsNullOrEmpty (View.LastName) &&
			             !string.IsNullOrEmpty (View.Password) &&
			             (View.Gender == "m" || View.Gender == "f" || View.Gender == "n");

			return filled;
		}

		void OnFieldEdited (object sender, EventArgs e)
		{
			View.UpdateSaveButtonState (AllFieldsFilled ());
		}

		void OnSignUpUserProfileActivated (object sender, EventArgs e)
		{
			var allFieldsFilled = AllFieldsFilled ();
			if (!allFieldsFilled) {
				DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
				                    Localization.SelbevioCatalog.SignUpRegistrationFormEmptyMessage,
				                    true);
			} else if (View.Password.Length < 6) {  // yes this is hardcoded on all platforms.
				DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
				                    Localization.SelbevioCatalog.SignUpPasswordTooShortMessage,
				                    true);
				// Clearing the flag lets the single check below stop both the empty-form case and
				// the short-password case.
				allFieldsFilled = false;
			}

			if (!allFieldsFilled) {
				return;
			}

			// OnTosReviewed is passed as the callback, so the sign-up continues only from there.
			Session.ClientDefaultSettingsMonitor.ShowSignUpPrompt (OnTosReviewed);
		}

		void OnTosReviewed (bool tosAccepted)
		{
			if (Disposed) {
				return;
			}

			if (tosAccepted) {
				OnSignUpTosAccepted ();
			} else {
				var buttonActions = new Dictionary <DialogButtonType, DialogButtonAttributes> {
					{
						DialogButtonType.Positive,
						new DialogButtonAttributes {
							Title = Localization.SelbevioCatalog.Ok
						}
					}
				};

				DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
				                    Catalog.GetString ("You must accept the terms of service in order to use the [product_name] service."),
				                    buttonActions,
				                    false);
			}
		}

		void OnSignUpTosAccepted ()
		{
			try {
				// The diagnostic logging is wrapped in try/catch so that an exception while
				// formatting the values cannot stop the sign-up.
				Func<object, string> toString = x => x == null ? "(null)" : x.ToString ();
				Log.Info (TAG, "OnSignUpTosAccepted: View = {0}, Session.SubscriptionMonitor = {1}, View.Birthdate = {2}",
				          toString(View), toString(Session.SubscriptionMonitor),
				        	View == null ? "(View is null)" : toString(View.Birthdate));
			} catch (Exception e) {
				Log.Info (TAG, e, "InSignupTosAccepted log excepton");
			}

			View.OnAuthenticationStarted ();

			if (MobileCarrierHelper.MobileCarrierType == MobileCarrierType.Telus) {
				// For this carrier, nag events are suppressed before the account exists.
				Session.SubscriptionMonitor.SuppressNagEvents = true;
			}

			// The field values are read on the calling thread, and the background work uses these
			// copies.
			var birthdate = View.Birthdate;
			var firstName = View.FirstName;
			var lastName = View.LastName;
			var gender = View.Gender;
			var password = View.Password;
			ThreadPool.QueueUserWorkItem (_ => {
				if (Disposed) {
					return;
				}

				// Sign-up needs the session online, so any manual offline state is cleared before
				// the request.
				Session.IsManuallyOffline = false;
				SelbevioServices.WebService.TemporaryApplicationAuthenticate (() => {
					SelbevioServices.WebService.SignUp (Email, firstName, lastName, birthdate, gender, password, true, SubscriptionProvider.Selbevio, OnSignupComplete);
				});
			});
		}

		void OnSignupComplete (SelbevioResult<JsonObject> response)
		{
			if (Disposed) {
				return;
			}

			// This generic error is shown unless the response carries an "errors" object to build
			// a more specific message from.
			var reason = Localization.SelbevioCatalog.GenericError;
			if (response.Success) {
				bool success;
				string redirectUrl = null;
				// The single "|" evaluates both TryGetValue calls, so both out values are filled
				// whichever key exists. The block is entered if either key is present.
				if (response.Result.TryGetValue <bool> ("success", out success) |
				    response.Result.TryGetValue <string> ("redirectUrl", out redirectUrl)) {
					// Either a true "success" or a non-empty "redirectUrl" counts as created.
					// Authenticating then hands the rest of the flow to OnSessionStatusChanged.
					if (success || !string.IsNullOrEmpty (redirectUrl)) {
						Session.Authenticate (Email, View.Password);
						return;
					}
				}

				JsonObject errors;
				if (response.Result != null && response.Result.TryGetValue <JsonObject> ("errors", out errors)) {
					var errorString = string.Empty;
					// "errors" maps each field to an array of messages. Example:
					// {"email":["taken"],"password":["weak"]} becomes "\n* taken\n* weak".
					foreach (JsonArray errorArray in errors.Values) {
						foreach (string error in errorArray) {
							errorString += "\n* " + error;
						}
					}

					reason = Catalog.Format (Localization.SelbevioCatalog.SignUpRegistrationFailedMessage, errorString);
				}
			}

			ThreadAssist.ProxyToMain (() => {
				if (Disposed) {
					return;
				}

				View.OnAuthenticationFinished (false);
				DialogManager.Show (Localization.SelbevioCatalog.ErrorString, reason, true);
			});
		}

		void OnSessionStatusChanged (object sender, EventArgs e)
		{
			Action doAction = null;
			// Ready ends the registration: the view is told it succeeded, metrics record a
			// "registration" event, and navigation follows.
			if (Session.CurrentSessionStatus == SessionStatus.Ready) {
				doAction = () => {
					View.OnAuthenticationFinished (true);
					if (Session.CurrentUser != null) {
						Session.Metrics.SetMobileAppTrackingUserId (Session.CurrentUser.ObjectKey.ToString ());
						Session.Metrics.SendMobileAppTrackingEvent ("registration");
					}

					if (Session.SupportsTelusBilling && 
						MobileCarrierHelper.MobileCarrierType == MobileCarrierType.Telus) {
						SubscriptionHelper.SetTelusCarrierSubscription (
							(result) => {
								JsonObject resultObject = result.Result;
								var success = false;
								string message = null;
								var extras = new Dictionary <string, string> ();
								// A null carrier result and an explicit failure both become a
								// "show_error_dialog" extra. The failure case passes the server
								// message, which may be null.
								if (resultObject == null) {
									extras.Add ("show_error_dialog", Localization.SelbevioCatalog.GenericError);
								} else {
									resultObject.TryGetValue <bool> ("success", out success);
									resultObject.TryGetValue <string> ("message", out message);

									if (!success) {
										extras.Add ("show_error_dialog", message);
									} else {
										// Null extras means the initial navigation has no error to
										// report.
										extras = null;
									}
								}

								DoInitialNavigation (extras);
							},
							SubscriptionOperation.StoreInfo
						);
					} else {
						DoInitialNavigation (null);
					}
				};
			} else if (Session.PreviousSessionStatus == SessionStatus.Connecting && Session.CurrentSessionStatus == SessionStatus.Login) {
				doAction = () => {
					View.OnAuthenticationFinished (false);
					DialogManager.Show (Localization.SelbevioCatalog.ErrorString,
					                    Localization.SelbevioCatalog.LoginFailedMessage,
					                    true);
				};
			}

			if (doAction != null) {
				ThreadAssist.ProxyToMain (() => {
					if (Disposed) {
						return;
					}

					doAction ();
				});
			}
		}

		void DoInitialNavigation (IDictionary<string, string> extras)
		{
			View.DoInitialNavigation (extras);
		}
	}
}
