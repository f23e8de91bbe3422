/*
 * Shows the user's playlists as a paged list through AutomotivePlaylistsListAdapter, fed by an
 * AutomotivePlaylistsPresenter, under a fixed, localized "Playlists" header. The scope menu gets
 * its titles from MenuTitleForScopeAction. The Owned scope uses whatever title was last passed to
 * SetOwnedMenuTitle, and every other scope uses the shared catalog title. ReloadData makes the
 * existing adapter rebind its rows without replacing the list.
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

using Syroza.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Localization;
using Syroza.Selbevio.UI;
using Syroza.Selbevio.UI.Presenters;
using Syroza.Selbevio.UI.Views;

using Vernacular;

namespace Selbevio.Android.Fragments
{
    public class AutomotivePlaylistsFragment : BasePagingListModelFragment<AutomotivePlaylistsListAdapter, 
                                                                            Playlist, ListItemView>, IPlaylistsView
    {
        /// <summary>
        /// Null until SetOwnedMenuTitle is called, so the Owned menu title is null before then.
        /// </summary>
        string owned_title;

        protected override View CreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var rootView = base.CreateView(inflater, container, savedInstanceState);

            var vs = rootView.FindViewById<ViewStub>(Resource.Id.list_header_stub);
            vs.LayoutResource = Resource.Layout.automotive_list_header;
            var childView = vs.Inflate();
            var headerTextView = childView.FindViewById<TextView>(Resource.Id.list_header_text);
            headerTextView.Text = Catalog.GetString("Playlists");
            
            SetEmptyImage(Resource.Drawable.automotive_empty_playlists);
            
            return rootView;
        }

        protected override void CreatePresenters(Bundle savedInstanceState)
        {
            base.CreatePresenters(savedInstanceState);
            AddPresenter(() => new AutomotivePlaylistsPresenter(this));
        }

        protected override AutomotivePlaylistsListAdapter CreateAdapter(ListModel<Playlist> list)
        {
            return new AutomotivePlaylistsListAdapter(Activity, list);
        }
        
        /// <summary>
        /// For example, Owned returns owned_title, while any other action is looked up through
        /// SelbevioCatalog.GetScopeActionTitle.
        /// </summary>
        public override string MenuTitleForScopeAction(ScopeAction action)
        {
            return action == ScopeAction.Owned ? 
                owned_title : SelbevioCatalog.GetScopeActionTitle(action);
        }
        
        public void SetOwnedMenuTitle(string title)
        {
            owned_title = title;
        }
        
        public void SetCurrentScope(ScopeAction scope)
        {
        }
        
        /// <summary>
        /// This has no effect while no adapter exists. Otherwise NotifyDataSetChanged makes the
        /// list redraw its rows from the current data.
        /// </summary>
        public void ReloadData()
        {
            if (Adapter != null)
            {
                Adapter.NotifyDataSetChanged();
            }
        }
    }
}
