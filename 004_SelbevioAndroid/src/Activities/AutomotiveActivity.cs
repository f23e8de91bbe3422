/*
 * Runs the landscape screen shown while a MySpin connection is up. OnCreate registers this
 * activity as the session's connection listener, sends dialogs to the car display, marks the app
 * as in the foreground, and installs the navigation fragment before it builds the presenter.
 * OnStart and OnStop forward to MySpinSession, while OnResume and OnPause set and clear the app's
 * foreground state. When the connection drops, OnConnectionStateChanged pauses playback, puts the
 * phone dialog manager back, starts GeneralFragmentActivity at a chosen initial view, and finishes
 * this activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Syroza.Selbevio;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using System;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.Fragments;
using System.Collections.Generic;
using Android.Support.V4.App;
using Com.Selbevio.Myspin;
using Syroza.Selbevio.Player;
using Hyena;

namespace Selbevio.Android.Activities
{
    [Activity(Label = "AutomotiveActivity", ScreenOrientation = global::Android.Content.PM.ScreenOrientation.Landscape, NoHistory = true, Theme = "@style/Theme.Automotive")]
    public class AutomotiveActivity : global::Android.Support.V7.App.ActionBarActivity, IMySpinConnectionStateListener, IAutomotiveAppView
    {
        /// <summary>
        /// Tag passed to Log.Info.
        /// </summary>
        private const string TAG = "AutomotiveActivity";
        private AutomotiveAppPresenter presenter;
        private AutomotiveNavigationFragment navigation_fragment;

        /// <summary>
        /// Intent extra key; the value written under it is the assembly-qualified name of the view
        /// type to open first.
        /// </summary>
        public const string ADD_FRAGMENT_KEY = "shouldReplaceFragmentContainerWithThisType";

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            // Registers this activity as the IMySpinConnectionStateListener, which is how
            // OnConnectionStateChanged gets called.
            Com.Selbevio.Myspin.MySpinSession.Instance.RegisterApplication(this.Application, this);

            // Dialogs go to the car display while this screen is up; OnConnectionStateChanged puts
            // the phone's dialog manager back.
            ImplementationContainer<DialogManagerImplementationBase>.Implementation = new Selbevio.Android.UI.AndroidAutomotiveDialogManager();
            // OnResume sets the same two values again and OnPause clears them, so foreground state
            // follows whether this screen is showing.
            Selbevio.Android.Application.Instance.SetForeground(true);
            Selbevio.Android.Application.Instance.ForegroundActivity = this;

            var inflater = global::Android.Views.LayoutInflater.From(this);
            // Inflated with no parent and attachToRoot false, then set as the whole content view.
            var root_view = inflater.Inflate(Resource.Layout.automotive_view, null, false);
            this.SetContentView(root_view);

            SetupNavigation();

            // Built last, because NavigationActivated and SetNavigationSections dereference
            // navigation_fragment, which SetupNavigation assigns.
            presenter = new AutomotiveAppPresenter(this);
        }

        /// <summary>
        /// Hides any inherited member of the same name. Add and remove forward to the fragment, so
        /// they need SetupNavigation to have run first.
        /// </summary>
        public new event EventHandler<TopLevelScopeArgs> NavigationActivated
        {
            add { navigation_fragment.NavigationActivated += value; } 
            remove { navigation_fragment.NavigationActivated -= value; }
        }

        void SetupNavigation()
        {            
            var transaction = SupportFragmentManager.BeginTransaction();
            navigation_fragment = new AutomotiveNavigationFragment();
            // Commit only schedules the transaction, so the fragment's View can still be null for
            // a while; SetNavigationVisibility checks for that.
            transaction.Replace(Resource.Id.drawer_view_frame, navigation_fragment, "AutomotiveNavigationFragment");
            transaction.Commit();
        }

        protected override void OnDestroy ()
        {
            // The presenter is released before the base teardown.
            presenter.Dispose();
            base.OnDestroy ();
        }


        public void SetConnectionStatus(bool isConnected)
        {
            if (navigation_fragment != null)
            {
                navigation_fragment.SetConnectionStatus(isConnected);
            }
        }

        public void SetNavigationVisibility(bool visible)
        {
            // Fragment.View stays null until the fragment has created its view, and the call does
            // nothing until then.
            if (navigation_fragment.View != null)
            {
                navigation_fragment.View.Visibility = visible ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Gone;
            }
        }

        public override void OnBackPressed()
        {
            //Do nothing for now.
        }

        public event EventHandler DidNavigate;

        public void SetIsAuthenticated(bool isAuthenticated)
        {
            //NOP on Android.
        }

        public void DisplayNotAuthenticatedView()
        {
            //NOP on Android.
        }

        public void SetNavigationSections(List<string> sections)
        {
            navigation_fragment.SetNavigationSections(sections);
        }

        public void SetNowPlayingEnabled(bool enabled)
        {
            //NOP on Android.
        }

        protected override void OnStart()
        {
            base.OnStart();
            MySpinSession.Instance.OnStart();

            //In case we come back to the screen, we don't want to show the protocol prompt again.
            Session.AlertAutomotiveConnectionStatusChanged(MySpinSession.Instance.IsConnected);
        }

        protected override void OnStop()
        {
            MySpinSession.Instance.OnStop();
            base.OnStop();
        }

        protected override void OnResume() 
        {
            // State is set before base.OnResume, while OnPause clears it after base.OnPause.
            Selbevio.Android.Application.Instance.ForegroundActivity = this;
            Selbevio.Android.Application.Instance.SetForeground(true);

            base.OnResume();
        }

        protected override void OnPause()
        {
            base.OnPause();
            Selbevio.Android.Application.Instance.ForegroundActivity = null;
            Selbevio.Android.Application.Instance.SetForeground(false);
        }

        public void OnConnectionStateChanged (bool isConnected)
        {
            Log.Info(TAG, "OnConnectionStateChanged : " + isConnected);

            // Only a disconnect is handled here; a connect notification only gets logged.
            if (!isConnected)
            {
                FrontendPlaybackControlProxy.Instance.Pause();
                Session.AlertAutomotiveConnectionStatusChanged(false);

                ImplementationContainer<DialogManagerImplementationBase>.Implementation = new Selbevio.Android.UI.AndroidDialogManager();

                Intent new_intent = new Intent(this, typeof(GeneralFragmentActivity));
                // Authenticated users start at the navigation manager's initial view, and everyone
                // else starts at IIntroView.
                Type initial_view_type = Session.IsAuthenticated ? NavigationManager.GetInitialNavigationViewType() : typeof(IIntroView);
                new_intent.PutExtra(ADD_FRAGMENT_KEY, initial_view_type.AssemblyQualifiedName);
                this.StartActivity(new_intent);
                // The activity is also declared NoHistory, so it does not stay on the back stack.
                this.Finish();
            }
        }

    }
}
