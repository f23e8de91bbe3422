/*
 * Shows the albums in heavy rotation, either across the people the signed-in user follows or for
 * one other user loaded by key. Paged loads go through the web service with a fixed page size.
 * Each time the list reaches Loaded it also decides whether to show a banner that suggests
 * following people. A change to the signed-in user's following count triggers a reload.
 */
using System;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
	public class HeavyRotationPresenter : ListModelPresenter<ObjectModel, IHeavyRotationView>
	{
		private readonly int count;
		readonly User navigation_user;
		/// <summary>
		/// True only for the signed-in user. In that case the request asks for the network-wide
		/// list and the empty text fits that scope.
		/// </summary>
		readonly bool friends_hr_scope;
		private bool banner_visible;
		/// <summary>
		/// Makes sure the banner handlers are attached at most once and detached in Dispose only if
		/// they were attached.
		/// </summary>
		bool banner_added;

		public HeavyRotationPresenter (string user_key, IHeavyRotationView view, int count = 10) : base (view, true)
		{
			this.count = count;

			if (String.IsNullOrEmpty (user_key)) {
				navigation_user = Session.CurrentUser;
				UpdateTitle (navigation_user);
				friends_hr_scope = true;

				if (Session.CurrentUser != null) {
					Session.CurrentUser.PropertyChanged += OnUserPropertyChanged;
				}
			} else {
				navigation_user = ModelFactory.Load<User> (new TypedObjectKey {
					Type = ObjectType.User,
					Key = user_key
				}, UpdateTitle);
				friends_hr_scope = false;
			}
			SetBannerVisible (false);

			Load ();
		}

		public override void Dispose ()
		{
			if (banner_added) {
				View.FindPeopleActivated -= FindPeopleActivated;
				View.DismissBannerActivated -= DismissBannerActivated;
			}

			if (Session.CurrentUser != null) {
				Session.CurrentUser.PropertyChanged -= OnUserPropertyChanged;
			}

			base.Dispose ();
		}

		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
		{
			string empty_text, empty_subtext;
			// navigation_user can still be null while another user's model is loading; the current
			// user is the fallback for the empty text.
			var user = navigation_user ?? Session.CurrentUser;
			if (friends_hr_scope) {
				SelbevioCatalog.GetHeavyRotationNetworkEmptyText (out empty_text, out empty_subtext);
			} else {
				SelbevioCatalog.GetHeavyRotationEmptyText (user.Name, user == Session.CurrentUser, user.LanguageGender, out empty_text, out empty_subtext);
			}
			View.SetEmptyText (empty_text, empty_subtext);

			// index and count set the page, so a scroll load asks for the next count items
			// starting at index.
			return SelbevioServices.WebService.GetHeavyRotation (callback, navigation_user, GetHeavyRotation_Type.Albums, friends_hr_scope, index: index, count: count, useCache: useCache);
		}

		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
		{
			NavigationManager.Navigate (typeof(ISourceListView), item);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
		{
			// Heavy Rotation and other tiles always have ctx buttons.
			View.ShowSourceMenu (item as Source, index, userData);
		}

		#region Drag-loading

		protected override bool SupportsDragLoad {
			get { return true; }
		}

		protected override bool SupportsScrollLoad {
			get { return true; }
		}

		#endregion

		void UpdateTitle (User nav_user)
		{
			if (Disposed) {
				return;
			}

			if (nav_user == null) {
				return;
			}

			if (View == null) {
				return;
			}

			View.HeaderView.Title = SelbevioCatalog.GetHeavyRotationTitle (nav_user.Name, nav_user == Session.CurrentUser, nav_user.LanguageGender);
		}

		/// <summary>
		/// The banner appears only in the Loaded state. Loading or empty states hide it.
		/// </summary>
		protected override void SetViewState (ListViewState state)
		{
			base.SetViewState (state);

			if (state == ListViewState.Loaded) {
				UpdateBanner ();
			} else if (banner_visible) {
				SetBannerVisible (false);
			}
		}

		/// <summary>
		/// The banner handlers are attached the first time it is shown, and stay attached while it
		/// is hidden.
		/// </summary>
		void SetBannerVisible (bool visible)
		{
			banner_visible = visible;
			if (!visible) {
				View.SetBannerVisible (false);
				return;
			}

			if (!banner_added) {
				View.FindPeopleActivated += FindPeopleActivated;
				View.DismissBannerActivated += DismissBannerActivated;
				banner_added = true;
			}

			View.SetBannerText (Vernacular.Catalog.GetString ("Discover the best of [product_name]."),
                Vernacular.Catalog.GetString ("Top Albums is the music popular with the people you follow. As you follow friends, artists, and other music lovers, you’ll start to see the albums they’re playing the most."),
                Vernacular.Catalog.GetString ("Choose listeners to follow."));
			View.SetBannerVisible (true);
		}

		void UpdateBanner ()
		{
			if (Disposed) {
				return;
			}

			// The banner appears only for the signed-in user's own network view, and only while
			// the session still allows it. Dismissing it turns that setting off.
			if (!Session.ShouldShowHeavyRotationBanner || navigation_user != Session.CurrentUser || !friends_hr_scope) {
				SetBannerVisible (false);
			} else {
				SetBannerVisible (true);
			}
		}

		void DismissBannerActivated (object sender, EventArgs args)
		{
			Session.UpdateShowHeavyRotationBanner (false);
			SetBannerVisible (false);
		}

		void FindPeopleActivated (object sender, EventArgs args)
		{
			NavigationManager.Navigate (typeof(ISuggestedUsersView));
		}

		void OnUserPropertyChanged (object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (Disposed) {
				return;
			}

			// Following more or fewer people changes the network heavy rotation, so the list is
			// reloaded.
			if (e.PropertyName == "FollowingCount") {
				Reload ();
			}
		}
	}
}
