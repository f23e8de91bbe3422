/*
 * Notification list fed as list items, with avatar and source events that each carry an int.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public interface INotificationsView : IListItemView<NotificationListItem>, IListView<NotificationListItem>, IHeaderedView
	{
		event EventHandler<global::Util.EventArgs<int>> AvatarActivated;
		event EventHandler<global::Util.EventArgs<int>> SourceActivated;
	}
}
