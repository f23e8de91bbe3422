/*
 * Recent listener items with their own list state; UserSelected reports the chosen user as an int.
 */
using System;
using System.Collections.Generic;

namespace Syroza.Selbevio.UI.Views
{
	public interface IRecentListenersListItemView : IView
	{
		void SetUserListItems(IList<ListItem> userListItems);
		ListViewState RecentListenersState { get; set; }
		event EventHandler<global::Util.EventArgs<int>> UserSelected;
	}
}
