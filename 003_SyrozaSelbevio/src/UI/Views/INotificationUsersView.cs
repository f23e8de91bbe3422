/*
 * Header-bearing user list whose follow event carries an int argument.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.UI.Views
{
	public interface INotificationUsersView : IListModelView<User>, IHeaderedView
	{
		event EventHandler<global::Util.EventArgs<int>> FollowActivated;
	}
}
