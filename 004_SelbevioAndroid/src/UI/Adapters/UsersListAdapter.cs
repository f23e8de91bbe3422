/*
 * Shows users as circular list items, each with its icon, name and location.
 */
using Android.Content;
using Android.Views;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Selbevio.Android.UI.Adapters
{
	public class UsersListAdapter : ModelListAdapter<User, ListItemView>
	{		
		public UsersListAdapter (Context context, ListModel<User> list)
			: base (context, list)
		{
		}

		protected override ListItemView CreateView (int position, View.IOnClickListener activated_listener, View.IOnClickListener action_activated_listener)
		{
			// Every row is a CircleListItemView, and PopulateView leaves the third text line null.
			return new CircleListItemView (Context, activated_listener, action_activated_listener);
		}
		
		protected override void PopulateView (User model, ListItemView view)
		{
			view.SetImageUri (model.IconUri);
			view.SetText (model.Name, model.Location, null);
		}
	}
}
