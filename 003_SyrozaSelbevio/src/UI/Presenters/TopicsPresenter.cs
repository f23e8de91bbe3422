/*
 * Shows the browse page's grid of topics, each fetched with a set number of content items (5 by
 * default), with caching and drag-to-reload enabled by the base. Taps send a navigation metric
 * with the tile's grid position, then open the topic view. Item actions do nothing.
 */
using System.Collections.Generic;

using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TopicsPresenter : ListModelPresenter<Topic, ITopicsView>
    {
        private int contents_count;

        public TopicsPresenter(ITopicsView view, bool enableCaching = false, int contentsCount = 5) : base(view, enableCaching)
        {
            contents_count = contentsCount;
            
            if(view.HeaderView != null) {
                // Signed-in users get their own browse name as the title; otherwise the title is
                // "Stations".
                string headline = (Session.CurrentUser != null) ? Session.CurrentUser.GetBrowseName() : "Stations".Translate();
                view.HeaderView.Title = headline;
            }

            Load();
        }
        
        protected override bool SupportsDragLoad { get { return true; } }

        protected override ListModel<Topic> Load(SelbevioResultCallback<ListModel<Topic>> callback, int index = 0, bool useCache = false)
        {
            return SelbevioServices.WebService.GetTopics(callback, useCache, contents_count);
        }

        protected override void view_ItemActivated (object sender, int index, int section, Topic item)
        {
            // Grid position comes from the flat index. With 3 columns, index 7 gives col 7 % 3 = 1
            // and row 7 / 3 = 2. The metric's "index" field carries the column, not the flat
            // index.
            int col = index % View.ColumnCount;
            int row = index / View.ColumnCount;
            
            Session.Metrics.SendSegmentEvent (SegmentIOEventType.NavClicked, new Dictionary<string, object> {
                { "navName", item.Headline },
                { "navDisplayType", "Image" },
                { "index", col },
                { "rowIndex", row },
                { "colIndex", col },
                { "originatingUI", "Browse Page" },
                { "originatingContext", "Category" },
                { "originatingKey", item.ObjectKey.ToString () }
            });
            NavigationManager.Navigate (typeof(ITopicView), item);
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, Topic item, object userData) {
        }
    }
}
