/*
 * Headered user list that can show a following badge.
 */
namespace Syroza.Selbevio.UI.Views
{
    using Syroza;
    using Syroza.Data;
    using Syroza.Selbevio.Data;
    using Syroza.Selbevio.UI.Presenters;

    public interface IUsersView : IListModelView<User>, IHeaderedView
    {
        void ShowFollowingBadge(bool showFollowingBadge);
    }
}
