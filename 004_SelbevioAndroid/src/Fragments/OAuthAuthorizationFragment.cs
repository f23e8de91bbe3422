/*
 * Lets a signed-in user allow or deny a third-party application access to the account, then
 * returns the outcome to the calling activity. CreatePresenters reads the application key and
 * secret from the arguments and ends the activity with a rejection if the session is not
 * authenticated or either value is empty; otherwise an OAuthAuthorizationPresenter drives the view
 * through IOAuthAuthorizationView callbacks. Those callbacks switch a ViewFlipper between its
 * children, and a successful authorization ends the activity with the token key and secret in the
 * result Intent.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;

using Hyena;
using Hyena.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
    public class OAuthAuthorizationFragment
        : BaseFragment, IOAuthAuthorizationView
    {
        private const string TAG = "OAuthAuthorizationFragment";

        /// <summary>
        /// The same extra names are used for the incoming application key and secret and for the
        /// outgoing token key and secret in the result Intent.
        /// </summary>
        private const string AUTHORIZATION_EXTRA_KEY = "extra.appkey";
        private const string AUTHORIZATION_EXTRA_SECRET = "extra.appsecret";

        /// <summary>
        /// Custom codes passed to Activity.SetResult, distinct from Android's standard Ok and
        /// Canceled values, so the caller tells acceptance from rejection by these numbers.
        /// </summary>
        private const int RESULT_AUTHORIZATION_REJECTED = 101;
        private const int RESULT_AUTHORIZATION_ACCEPTED = 100;

        private ViewFlipper view_flipper;
        private Button allow_button, deny_button;
        private TextView title_text;

        public OAuthAuthorizationFragment()
            : base()
        {
        }

        public override bool IsFooterEnabled {
            get { return false; }
        }

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);

            AppKey = Arguments == null ? null : Arguments.GetString(AUTHORIZATION_EXTRA_KEY);
            AppSecret = Arguments == null ? null : Arguments.GetString(AUTHORIZATION_EXTRA_SECRET);

            // Any of the three failures ends the activity with the rejected code and returns
            // before a presenter is added.
            if(!Session.IsAuthenticated || string.IsNullOrEmpty(AppKey) || string.IsNullOrEmpty(AppSecret)) {
                // The key is logged as it is, but for the secret only whether it is empty gets
                // written.
                Log.Warning(TAG, "Attempting to authorize with Authed={0}, AppKey={1}, AppSecret={2}",
                    Session.IsAuthenticated, AppKey, string.IsNullOrEmpty(AppSecret) ? "<empty>" : "<set>");
                Finish(false);
                return;
            }

            AddPresenter(() => new OAuthAuthorizationPresenter(this));
        }

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            View content_view = inflater.Inflate(Resource.Layout.fragment_oauth_authorization, container, false);

            view_flipper = content_view.FindViewById<ViewFlipper>(Resource.Id.fragment_oauth_authorization_view_flipper);
            allow_button = content_view.FindViewById<Button>(Resource.Id.fragment_oauth_authorization_button_allow);
            deny_button = content_view.FindViewById<Button>(Resource.Id.fragment_oauth_authorization_button_deny);
            title_text = content_view.FindViewById<TextView>(Resource.Id.fragment_oauth_authorization_title);

            TextView signed_in_as_text = content_view.FindViewById<TextView>(Resource.Id.fragment_oauth_authorization_signed_in_label);
            TextView warning_text = content_view.FindViewById<TextView>(Resource.Id.fragment_oauth_authorization_warning);
            TextView revoke_text = content_view.FindViewById<TextView>(Resource.Id.fragment_oauth_authorization_revoke_footnote);
            TextView username_text = content_view.FindViewById<TextView>(Resource.Id.fragment_oauth_authorization_username);

            signed_in_as_text.Text = Vernacular.Catalog.GetString("You are signed in to [product_name] as:");
            warning_text.Text = Vernacular.Catalog.GetString("You should only allow applications that you trust to access your [product_name] account.");
            revoke_text.Text = Vernacular.Catalog.GetString("You may revoke access at any time by visiting your Settings page at\n[website_url]");
            username_text.Text = Session.Email;

            // Only deny is wired here; clicks on the allow button are exposed through
            // AllowOAuthActivated instead.
            deny_button.Click += DenyButton_Click;

            return content_view;
        }

        protected override void DestroyView()
        {
            // Views and credentials are dropped with the view, and the null view_flipper then
            // makes the callbacks below return early.
            deny_button.Click -= DenyButton_Click;

            AppKey = null;
            AppSecret = null;
            TokenKey = null;
            TokenSecret = null;

            view_flipper = null;
            allow_button = null;
            deny_button = null;
            title_text = null;
        }

        void DenyButton_Click(object sender, EventArgs e)
        {
            Finish(false);
        }

        /// <summary>
        /// Casts the chosen code to Result, hands it with the optional data Intent to the activity,
        /// then closes the activity; every rejection passes no data.
        /// </summary>
        private void Finish(bool success, Intent data = null)
        {
            Result result = success ?
                (Result)RESULT_AUTHORIZATION_ACCEPTED :
                (Result)RESULT_AUTHORIZATION_REJECTED;
            Activity.SetResult(result, data);
            Activity.Finish();
        }

        public string AppName { get; set; }
        public string AppKey { get; set; }
        public string AppSecret { get; set; }

        public string TokenKey { get; set; }
        public string TokenSecret { get; set; }

        /// <summary>
        /// Forwards subscriptions straight to allow_button.Click, and allow_button exists only
        /// between CreateView and DestroyView, so handlers must be added and removed within that
        /// span.
        /// </summary>
        public event EventHandler AllowOAuthActivated {
            add { allow_button.Click += value; }
            remove { allow_button.Click -= value; }
        }

        public void OnRequestingAppMetadataStarted()
        {
        }

        public void OnRequestingAppMetadataFinished(bool success) {
            // A null flipper means the view was destroyed, so a late callback is ignored.
            if(view_flipper == null) {
                return;
            }

            if(!success) {
                DialogManager.ShowToast(ToastType.Error,
                    Vernacular.Catalog.GetString("Failed to get application metadata, aborting..."),
                    true);
                Finish(false);
                return;
            }

            // Fills {0} with AppName, so AppName must already be set when this callback reports
            // success.
            title_text.Text = Vernacular.Catalog.Format(
                Vernacular.Catalog.GetString("The application \"{0}\" would like to access your [product_name] account.",
                    "{0} is the name of a third party application using the Selbevio API"),
                AppName);
            view_flipper.DisplayedChild = 1;
        }

        public void OnOAuthStarted()
        {
            if(view_flipper == null) {
                return;
            }
            // Child 0 is displayed while the OAuth request runs.
            view_flipper.DisplayedChild = 0;
        }

        public void OnOAuthFinished(bool success)
        {
            if(view_flipper == null) {
                return;
            }

            if(!success) {
                // A failed OAuth request returns to child 1, the one shown after the metadata
                // loaded, instead of finishing the activity.
                view_flipper.DisplayedChild = 1;
                return;
            }

            // On success the activity ends with code 100 and whatever TokenKey and TokenSecret
            // hold at this point.
            Intent data = new Intent();
            data.PutExtra(AUTHORIZATION_EXTRA_KEY, TokenKey);
            data.PutExtra(AUTHORIZATION_EXTRA_SECRET, TokenSecret);
            Finish(true, data);
        }
    }
}
