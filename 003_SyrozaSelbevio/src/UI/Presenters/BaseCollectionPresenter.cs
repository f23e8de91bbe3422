/*
 * Shared base for presenters of a user's collection list. It wires the view's personalized-radio,
 * banner-dismiss and learn-more events, plus the session's connection event, to abstract hooks
 * that subclasses fill in. Collection change events are subscribed only for the session's current
 * user. The radio button's enabled state is refreshed from service accessibility after each load,
 * each list update and each connection change. The banner is shown or hidden as the list state
 * moves, and Dispose removes every subscription the constructor made.
 */
using System;

using Hyena;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Net.Secret;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public abstract class BaseCollectionPresenter<TView> : ListModelScopePresenter<ObjectModel, TView> where TView : class, IBaseCollectionView {
		private const string TAG = "BaseCollectionPresenter";
		
		protected readonly User user;
		protected readonly Syroza.Selbevio.Data.Collection collection;

		/// <summary>
		/// A null user is logged and shown as an error toast, but construction continues:
		/// collection stays null while view and session events are still wired.
		/// </summary>
		public BaseCollectionPresenter (TView view, User user) : base (view, true) {

			this.user = user;
			if (this.user != null) {
				collection = this.user.Collection;
				// Change events are followed only for the current user's collection. Dispose tests
				// the same condition before unsubscribing.
				if (ReferenceEquals (this.user, Session.CurrentUser) && collection != null) {
					collection.CollectionChanged += new EventHandler<CollectionEventArgs> (collection_CollectionChanged);
				}
			} else {
				Log.Error (TAG, "User passed was null!");
				DialogManager.ShowToast (ToastType.Error, Vernacular.Catalog.GetString ("[product_name] encountered an error. Please try again later."), true);
			}
			
			View.PersonalizedRadioActivated += view_PersonalizedRadioActivated;
			Session.ConnectionStatusChanged += session_ConnectionStatusChanged;

			// Station text
			var stationName = user != null ? user.LockedStationName : string.Empty;
			// If there is no locked station name, the station name is built from the user's first
			// name, so the first name X gives "X FM". With a null user the name stays empty.
			if (string.IsNullOrEmpty (stationName) && user != null) {
				stationName = Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("{0} FM", "{0} is the user's first name"), user.FirstName);
			}
			

			// GetSecondaryStationText is abstract and runs here, inside the base constructor,
			// before a subclass constructor body has set its own fields.
			View.SetStationText (stationName, GetSecondaryStationText ());
			View.DismissBannerActivated += view_DismissBannerActivated;
			View.LearnMoreLinkActivated += view_LearnMoreLinkActivated;
		}

		public override void Dispose ()
		{
			if (collection != null && ReferenceEquals (user, Session.CurrentUser)) {
				collection.CollectionChanged -= collection_CollectionChanged;
			}
			Session.ConnectionStatusChanged -= session_ConnectionStatusChanged;
			View.PersonalizedRadioActivated -= view_PersonalizedRadioActivated;
			View.DismissBannerActivated -= view_DismissBannerActivated;
			View.LearnMoreLinkActivated -= view_LearnMoreLinkActivated;
			base.Dispose ();
		}

		private void session_ConnectionStatusChanged (object sender, ConnectionStatusArgs args)
		{
			UpdatePersonalizedRadioEnabled ();
		}

		protected abstract void collection_CollectionChanged(object sender, CollectionEventArgs e);

		void view_PersonalizedRadioActivated (object sender, EventArgs e)
		{
			OnPersonalizedRadioActivated ();
		}

		public abstract string GetSecondaryStationText ();
		public abstract void OnPersonalizedRadioActivated ();
		public abstract void OnLearnMoreLinkActivated ();

		void view_LearnMoreLinkActivated (object sender, EventArgs e)
		{
			OnLearnMoreLinkActivated ();
		}

		/// <summary>
		/// After the base load, the radio button is synced with the current service accessibility.
		/// </summary>
		protected override void Load() {
			base.Load ();
			UpdatePersonalizedRadioEnabled ();
		}

		protected virtual void UpdatePersonalizedRadioEnabled () {
			var show = Session.IsSelbevioServiceAccessible;
			View.SetPersonalizedRadioEnabled (show);
		}

		protected override void SetList (ListModel<ObjectModel> list, Source headerSource = null)
		{
			base.SetList (list, headerSource);
			UpdatePersonalizedRadioEnabled ();
		}

		/// <summary>
		/// When loading has finished, the subclass decides the banner through UpdateBanner. Any
		/// other state except LoadStarted hides a visible banner, and LoadStarted leaves it as it
		/// is.
		/// </summary>
		protected override void SetViewState(ListViewState state) {
			base.SetViewState(state);
			// the banner is thrown up when collections have finished loading
			if (state == ListViewState.Loaded) {
				UpdateBanner();
			} else if (View.IsBannerVisible && state != ListViewState.LoadStarted) {
				SetBannerVisible (false);
			}
		}

		protected abstract void UpdateBanner ();

		protected void SetBannerVisible(bool visible) {
			View.SetBannerVisible (visible);
		}

		/// <summary>
		/// Dismissing only hides the banner. Subclasses may override this to do more.
		/// </summary>
		protected virtual void view_DismissBannerActivated (object sender, EventArgs e)
		{
			SetBannerVisible (false);
		}
	}
}
