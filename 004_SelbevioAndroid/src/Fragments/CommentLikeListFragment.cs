/*
 * Lists the users who liked a comment. CommentLikeListPresenter gets the comment key and this
 * view, and the list base class shows its user list through the UsersListAdapter made in
 * CreateAdapter.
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
	/// <summary>
	/// The users who liked one comment; the comment's key comes from the fragment arguments.
	/// </summary>
	public class CommentLikeListFragment : BaseListModelFragment<UsersListAdapter, User, ListItemView>, Syroza.Selbevio.UI.Views.ICommentLikeListView
	{
		public CommentLikeListFragment () : base ()
		{
		}

		protected override void CreatePresenters (Bundle saveInstanceState)
		{
			base.CreatePresenters (saveInstanceState);

			// A missing argument bundle leaves the key null, and it is passed to the presenter as
			// it is.
			var comment_key = Arguments == null ? null : Arguments.GetString (NavigationManager.EXTRAS_KEY);
			this.AddPresenter (() => new CommentLikeListPresenter (comment_key, this));
		}

		protected override UsersListAdapter CreateAdapter (ListModel<User> list)
		{
			return new UsersListAdapter (Activity, list);
		}
	}
}
