/*
 * Paged list of sources from a PersonalTopAlbumsPresenter, created with the argument 8, and shown
 * through AutomotiveSourceListAdapter. It adds no header or empty image, so view creation and
 * paging come entirely from BasePagingListModelFragment.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

namespace Selbevio.Android.Fragments
{
    public class PersonalTopAlbumsFragment : BasePagingListModelFragment<AutomotiveSourceListAdapter, ObjectModel, ListItemView>, ITopAlbumsView
    {
        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter(() => new PersonalTopAlbumsPresenter(this, 8));
        }

        protected override AutomotiveSourceListAdapter CreateAdapter(ListModel<ObjectModel> list)
        {
            return new AutomotiveSourceListAdapter(Activity, list);
        }
    }
}
