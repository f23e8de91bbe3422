/*
 * Abstract grid fragment for mixed album and track items, built on the generic grid base with its
 * adapter, ObjectModel item type and grid item view. It tells the base it is not a main fragment
 * and shows no header, and it clears its presenter when the view is destroyed.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Views;

using Hyena.Data;
using PListModelsView = Syroza.Selbevio.UI.Views.IListModelView<Syroza.Selbevio.Data.ObjectModel>;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;
using Syroza.Util;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using ObjectModel = Syroza.Selbevio.Data.ObjectModel;

namespace Selbevio.Android.Fragments
{
    public abstract class AlbumsAndTracksGridFragment : BaseGridModelFragment<AlbumsAndTracksGridAdapter, ObjectModel, GridListItemView>,
        IAlbumsAndTracksListView
    {
        private AlbumsAndTracksListPresenter album_list_presenter;

        protected override bool IsMainFragment {
            get { return false; }
        }

        protected override bool ViewHasHeader {
            get { return false; }
        }

        protected override void DestroyView ()
        {
            // The presenter reference is dropped before base teardown runs, so nothing in this
            // fragment holds it past the view's lifetime.
            album_list_presenter = null;
            base.DestroyView ();
        }
    }
}
