/*
 * Turns a list of collection types into rows with localized labels. SetList stores the caller's
 * list reference. Count and the indexer read from that list, and PopulateView maps each type to
 * its label. Storing a list does not notify the view, so the caller decides when rows are rebuilt.
 */
using System.Collections.Generic;

using Android.Content;
using Android.Views;

using Syroza.Selbevio.UI.Presenters;
using Selbevio.Android.UI;
using Vernacular;
using IList = Java.Util.IList;

namespace Selbevio.Android.UI.Adapters
{
    public class AutomotiveCollectionAdapter : 
        BaseListAdapter<AutomotiveCollectionPresenter.CollectionType, AutomotiveListItemView>
    {
        public AutomotiveCollectionAdapter(Context context) : base(context)
        {
        }

        protected override  AutomotiveListItemView CreateView(int position, 
															  View.IOnClickListener activated_listener, 
															  View.IOnClickListener action_activated_listener)
        {
            return new AutomotiveListItemView(Context, activated_listener, action_activated_listener, true);
        }
        
        /// <summary>
        /// Holds the list passed to SetList by reference, so later changes to that list appear in
        /// Count and the indexer.
        /// </summary>
        IList<AutomotiveCollectionPresenter.CollectionType> list;

        public void SetList(List<AutomotiveCollectionPresenter.CollectionType> types)
        {
            list = types;
        }

        protected override void PopulateView(AutomotiveCollectionPresenter.CollectionType item, AutomotiveListItemView view)
        {
            // Only Downloads, Favorites and Playlists get a label. Any other type leaves the
            // view's text unchanged.
            switch(item)
            {
                case AutomotiveCollectionPresenter.CollectionType.Downloads:
                    view.SetText(Catalog.GetString("Downloads"), null);
                    break;
                    
                case AutomotiveCollectionPresenter.CollectionType.Favorites:
                    view.SetText(Catalog.GetString("Favorites"), null);
                    break;
                    
                case AutomotiveCollectionPresenter.CollectionType.Playlists:
                    view.SetText(Catalog.GetString("Playlists"), null);
                    break;
            }
        }

        public override AutomotiveCollectionPresenter.CollectionType this[int position]
        {
            get
            {
                // Without a list, or with a position at or beyond Count, the indexer returns
                // Downloads. For example, with three types, position 3 gives Downloads.
                return list != null && position < list.Count ? 
                    list[position] : AutomotiveCollectionPresenter.CollectionType.Downloads;
            }
        }

        public override int Count 
        {
            get 
            { 
                // Without a list the adapter reports zero rows.
                return list != null ? list.Count : 0; 
            }
        }        
    }
}
