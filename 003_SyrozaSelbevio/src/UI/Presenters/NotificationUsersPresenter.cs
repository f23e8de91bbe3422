/*
 * Shows a list of users built from a comma-separated key string and lets each row open that user's
 * page or follow that user. The constructor splits the string into object keys, sets the header
 * title, subscribes to FollowActivated and then loads. Load fetches the users from the session's
 * object models, preferring cached copies, and keeps the list so that a follow tap can look up its
 * user by row index.
 */
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Commands;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.UI.Views;
using Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NotificationUsersPresenter : ListModelPresenter<User, INotificationUsersView>
    {
        ListModel<User> users;
        System.Collections.Generic.IEnumerable<ObjectKey> object_keys;
        
        public NotificationUsersPresenter(string objectKeys, string title, INotificationUsersView view) : base(view, false)
        {
            // The query is deferred, so the string is split when Load enumerates it. For example,
            // "a,b" yields two keys.
            object_keys = from i in objectKeys.Split(new [] { ',' })
                select new ObjectKey(i);
            View.HeaderView.Title = title;
            View.FollowActivated += view_FollowActivated;
            Load();
        }

        public override void Dispose()
        {
            View.FollowActivated -= view_FollowActivated;
            base.Dispose();
        }

        protected override ListModel<User> Load(Selbevio.Net.SelbevioResultCallback<ListModel<User>> callback, int index = 0, bool useCache = false)
        {
            users = Session.ObjectModels.Get<User>(object_keys, null, Local.ObjectModelLoadBehavior.PreferCache);
            return users;
        }

        protected override void view_ItemActivated(object sender, int index, int section, User item)
        {
            NavigationManager.Navigate(typeof(IUserView), item);
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, User item, object data)
        {
        }
        
        void view_FollowActivated(object sender, EventArgs<int> args)
        {
            int index = args.Value;
            // A follow is run only for an index inside the stored list, so a tap before Load has
            // stored users does nothing.
            if (users != null && users.Count > index) {
                var user = users[index];
                if (user != null) {
                    var command = new FollowCommand(user);
                    command.Execute();
                }
            }
        }
    }
}
