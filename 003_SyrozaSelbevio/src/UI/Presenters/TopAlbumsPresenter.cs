/*
 * Shows one page-capable list of top-charting albums from the web service, with a page size fixed
 * at construction and a default of 10. Tapping an item opens it, and the item action opens a
 * source menu for it.
 */
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TopAlbumsPresenter : ListModelPresenter<ObjectModel, ITopAlbumsView>
    {
        protected readonly int count;
        
        public TopAlbumsPresenter(ITopAlbumsView view, int count = 10) : base(view, false)
        {
            this.count = count;
            Load();
        }

        protected override ListModel<ObjectModel> Load(SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
        {
            // The chart type is fixed to Album, and the index and page size are forwarded
            // unchanged.
            return SelbevioServices.WebService.GetTopCharts(callback, "Album", index, count);
        }
        
        protected override void view_ItemActivated (object sender, int index, int section, ObjectModel album)
        {
            NavigationManager.Navigate (album);
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, ObjectModel album, object userData) {
            // An item that is not a Source is passed on as null.
            View.ShowSourceMenu(album as Source, index, userData);
        }
        
        protected override bool SupportsScrollLoad { get { return true; } }
    }
}
