/*
 * Shows the sources named in a comma-separated key string as a new-releases list. Tapping a source
 * opens it, and the item action opens its source menu.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class NotificationNewReleasesPresenter : ListModelPresenter<Source, INotificationNewReleasesView>
    {
        private IEnumerable<ObjectKey> object_keys;

        public NotificationNewReleasesPresenter(string objectKeys, INotificationNewReleasesView view)
            : base(view, false)
        {
            // Splits on commas without trimming, for example "a,b" gives two keys. Select is lazy,
            // so new ObjectKey instances are created each time the sequence is enumerated.
            this.object_keys = objectKeys.Split(',').Select(i => new ObjectKey(i));

            View.HeaderView.Title = Vernacular.Catalog.GetString("New Releases");

            Load();
        }

        protected override Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Source> Load(Syroza.Selbevio.Net.SelbevioResultCallback<Syroza.Selbevio.Data.Models.ListModel<Syroza.Selbevio.Data.Source>> callback, int index = 0, bool useCache = false)
        {
            // Asks for the keyed sources and prefers cached copies. No callback is passed, and the
            // method's own callback, index and useCache arguments are not used.
            return Session.ObjectModels.Get<Source>(object_keys, (Action<ListModel<Source>>)null, ObjectModelLoadBehavior.PreferCache);
        }

        protected override void view_ItemActivated(object sender, int index, int section, Source item)
        {
            if (item != null)
            {
                NavigationManager.Navigate(item);
            }
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, Source item, object data)
        {
            View.ShowSourceMenu(item, index, data);
        }
    }
}
