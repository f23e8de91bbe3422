/*
 * Shows users in a list: CreatePresenters passes a key from the fragment arguments, with this
 * fragment as the view, to a RecentListenersPresenter, and CreateAdapter binds the user list model
 * to the host activity.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Selbevio.Android.UI.Adapters;

namespace Selbevio.Android.Fragments
{
    public class RecentListenersFragment : BaseListModelFragment<UsersListAdapter, User, Selbevio.Android.UI.ListItemView>, IRecentListenersView
    {
    protected override void CreatePresenters (global::Android.OS.Bundle saveInstanceState)
    {
      base.CreatePresenters (saveInstanceState);
      // The base presenters are created first, and a missing arguments bundle gives a null key.
      var user_key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
      AddPresenter (() => new RecentListenersPresenter (this, user_key));
    }

    protected override UsersListAdapter CreateAdapter (ListModel<User> list)
    {
      return new UsersListAdapter (Activity, list);
    }
    }
}
