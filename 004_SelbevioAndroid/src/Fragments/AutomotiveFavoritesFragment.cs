/*
 * Shows favorites as a paged list through AutomotiveSourceListAdapter, with data from an
 * AutomotiveFavoritesPresenter. CreateView inflates the shared automotive header from the list's
 * ViewStub and gives it a fixed, localized "Favorites" title. It also sets the image shown when
 * there are no favorites. Scope changes are accepted and ignored.
 */
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Selbevio.Android.UI;
using Selbevio.Android.UI.Adapters;

using Syroza.Android;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Vernacular;

using SupportFragment = Android.Support.V4.App.Fragment;

namespace Selbevio.Android.Fragments
{
    public class AutomotiveFavoritesFragment : 
        BasePagingListModelFragment<AutomotiveSourceListAdapter, ObjectModel, ListItemView>, IFavoritesView
    {
        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.CreateView(inflater, container, savedInstanceState);

            var vs = rootView.FindViewById<ViewStub>(Resource.Id.list_header_stub);
            vs.LayoutResource = Resource.Layout.automotive_list_header;
            var childView = vs.Inflate();

            var headerTextView = childView.FindViewById<TextView>(Resource.Id.list_header_text);
            // The title is fixed here, so this header needs no setter afterwards.
            headerTextView.Text = Catalog.GetString("Favorites");

            SetEmptyImage(Resource.Drawable.automotive_empty_favorites);
            
            return rootView;
        }

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter(() => new AutomotiveFavoritesPresenter(this));
        }

        protected override AutomotiveSourceListAdapter CreateAdapter(ListModel<ObjectModel> list)
        {
            return new AutomotiveSourceListAdapter(Activity, list);
        }

        #region IBaseCollectionView implementation

        /// <summary>
        /// This does nothing. It is virtual, so a subclass can react to scope changes.
        /// </summary>
        public virtual void SetCurrentScope(ScopeAction scope)
        {
        }

        #endregion
    }
}
