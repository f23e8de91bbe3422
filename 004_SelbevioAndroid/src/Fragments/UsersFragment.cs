/*
 * Lists users for a user key and a list type, both read from the fragment arguments and handed to
 * a UsersPresenter together with this view. CreateAdapter wraps a ListModel of users in a
 * UsersListAdapter bound to the hosting Activity.
 */
using Android.OS;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.Fragments
{
	public class UsersFragment : BaseListModelFragment<UsersListAdapter, User, ListItemView>, Syroza.Selbevio.UI.Views.IUsersView
	{
		public UsersFragment() : base()
		{
		}

		protected override void CreatePresenters(Bundle saveInstanceState)
		{
			base.CreatePresenters(saveInstanceState);

			// Missing arguments give null for both values, which are passed to the presenter
			// unchanged.
			var user_key = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_KEY);
			var list_type = Arguments == null ? null : Arguments.GetString(NavigationManager.EXTRAS_LIST_TYPE);
			
			this.AddPresenter(() => new UsersPresenter(user_key, list_type, this));
		}

		protected override UsersListAdapter CreateAdapter(ListModel<User> list)
		{
			// A new adapter is built for each list passed in, tied to the current Activity.
			return new UsersListAdapter(Activity, list);
		}

		public void ShowFollowingBadge (bool showFollowingBadge)
		{
			
		}
	}
}
