/*
 * Shows the items of one editorial topic. The topic is looked up by key through the object-model
 * store, with its contents requested as extras. Load returns an empty list at once, and the
 * contents arrive later through SetList, which also sets the header title to the topic's headline.
 * Tapping an item opens its content, and the item action opens a source menu for it.
 */
using System;
using System.Collections.Generic;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;

namespace Syroza.Selbevio.UI.Presenters
{
    public class TopicPresenter : ListModelPresenter<EditorialCollectionItem, ITopicView>
    {
        const string TAG = "TopicPresenter";
        
        private TypedObjectKey topic_key;

        public TopicPresenter(ITopicView view, ObjectKey key) : base(view, false)
        {
            // The key is wrapped with the fixed type "edc" that the object-model lookup is keyed
            // by.
            topic_key = new TypedObjectKey {
                Key = key,
                Type = "edc"
            };
            
            Load();
        }

        protected override ListModel<EditorialCollectionItem> Load(SelbevioResultCallback<ListModel<EditorialCollectionItem>> callback, int index = 0, bool useCache = false)
        {
            // Asks for the topic's "contents" field to be expanded using the topic extras from the
            // service.
            JsonObject extra_field = new JsonObject (new Dictionary<string, object> {
                { "field", "contents" },
                { "extras", SelbevioService.GetTopicExtras (true) }
            });
            
            var extras = new JsonArray { extra_field };
            
            Session.ObjectModels.GetWithExtras<Topic>(topic_key, extras, topicWithExtras => {
                if(Disposed) {
                    return;
                }

                // On a null result or errors the failure is logged, and the list stays empty with
                // the title unchanged.
                if(topicWithExtras == null || topicWithExtras.HasErrors) {
                    Log.Error(TAG, "Failed to load topic for key: {0}", topic_key);
                    return;
                }
                
                SetList(topicWithExtras.Contents, null);
                View.HeaderView.Title = topicWithExtras.Headline;
            });
            
            // The base callback is never invoked here; this empty list is shown until SetList
            // replaces it.
            return new ListModel<EditorialCollectionItem>();
        }

        protected override void view_ItemActionActivated(object sender, int index, int section, EditorialCollectionItem item, object userData) {
            // Content that is not a Source is passed on as null.
            View.ShowSourceMenu(item.Content as Source, index, userData);
        }

        protected override void view_ItemActivated (object sender, int index, int section, EditorialCollectionItem item)
        {
            NavigationManager.Navigate (item.Content);
        }
    }
}
