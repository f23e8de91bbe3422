/*
 * Presenter for a user's followers list or following list. The constructor looks up the user from
 * the key, picks a title and empty text by list type, configures the view and then starts loading.
 * The paged Load override asks the web service for 20 users at a time with the "location" extra.
 * Any list type other than the followers value is treated as following.
 */
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI.Presenters
{
	public class UsersPresenter : ListModelPresenter<User, IUsersView>
	{
		public const string FOLLOWERS_FLAG_VALUE = "followers";
		public const string FOLLOWING_FLAG_VALUE = "following";

		readonly User user;
		readonly string list_type;

		public UsersPresenter (string user_key, string list_type, IUsersView view) : base (view, false)
		{
			user = ModelFactory.GetInstance<User> ((ObjectKey)user_key);
			this.list_type = list_type;

			string empty_text;
			string title;
			switch (list_type) {
				case FOLLOWERS_FLAG_VALUE:
					title = SelbevioCatalog.GetFollowingTitle (user.Name);
					// The empty text depends on whether the user is the signed-in user and on the
					// user's LanguageGender.
					SelbevioCatalog.GetFollowingEmptyText (user.Name, user == Session.CurrentUser, user.LanguageGender, out empty_text);
					break;
				
				case FOLLOWING_FLAG_VALUE:
				default:
					title = SelbevioCatalog.GetFollowsTitle (user.Name);
					SelbevioCatalog.GetFollowersEmptyText (user.Name, user == Session.CurrentUser, user.LanguageGender, out empty_text);
					break;
			}

			view.HeaderView.Title = title;
			view.SetEmptyText (empty_text, null);
			// The badge is hidden only when the signed-in user views their own following list.
			// Their own followers list, or anyone else's list, shows it.
			view.ShowFollowingBadge (user != Session.CurrentUser || list_type != FOLLOWING_FLAG_VALUE);

			Load ();
		}

		/// <summary>
		/// index is passed straight to the service as the start position, with a fixed count of 20.
		/// The switch repeats the constructor's choice, so an unknown list type loads following.
		/// </summary>
		protected override ListModel<User> Load (SelbevioResultCallback<ListModel<User>> callback, int index = 0, bool useCache = false)
		{
			const int count = 20;

			switch (list_type) {
				case FOLLOWERS_FLAG_VALUE:
					return SelbevioServices.WebService.GetUserFollowers (callback, (ObjectKey)user,
						index, count, inCommon: null, inNetwork: null, sort: null, extras: "location");
				
				case FOLLOWING_FLAG_VALUE:
				default:
					return SelbevioServices.WebService.GetUserFollowing (callback, (ObjectKey)user,
						index, count, interleave: null, inCommon: null, activityFilter: null, sort: null, extras: "location");
				}
		}

		/// <summary>
		/// Tapping a row opens the user view for that user.
		/// </summary>
		protected override void view_ItemActivated (object sender, int index, int section, User item)
		{
			NavigationManager.Navigate (typeof (IUserView), item);
		}

		/// <summary>
		/// Row actions have no effect in this list.
		/// </summary>
		protected override void view_ItemActionActivated (object sender, int index, int section, User item, object userData)
		{
		}

		protected override bool SupportsScrollLoad {
			get { return true; }
		}
	}
}
