/*
 * Shows the contents of one editorial topic as a list. The constructor wraps the given key with a
 * fixed object type and starts loading. Load asks the session for the topic with its contents
 * extras, then returns an empty model at once. The asynchronous callback fills the list and the
 * view's header. Activating an item navigates to that item's content.
 */
using System;

using Hyena;
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI;

namespace Syroza.Selbevio.UI.Presenters
{
	public class AutomotiveTopicPresenter : ListModelPresenter<EditorialCollectionItem, IAutomotiveTopicView> {
		private const string TAG = "AutomotiveTopicPresenter";
		protected TypedObjectKey topic_key;

		public AutomotiveTopicPresenter (IAutomotiveTopicView view, ObjectKey key) : base (view, false) {
			topic_key = new TypedObjectKey () { Key = key, Type = (ObjectType) "edc" };
			Load ();
		}

		protected override ListModel<EditorialCollectionItem> Load (SelbevioResultCallback<ListModel<EditorialCollectionItem>> callback, int index = 0, bool useCache = false) {
			var extras = new JsonObject () {
				{ "field", "contents" },
				{ "extras", SelbevioService.GetTopicExtras (true) }
			};
			var args = new JsonArray () { extras };

			Session.ObjectModels.GetWithExtras<Topic> (topic_key, args, (topicWithExtras) => {
				// The topic request can finish after the presenter is disposed, so the view and
				// list are left alone in that case.
				if (Disposed) {
					return;
				}

				// On a failed or null result the error is only logged, and the list keeps whatever
				// it held before.
				if (topicWithExtras == null || topicWithExtras.HasErrors) {
					Log.Error (TAG, "Failed to load topic for key: {0}", topic_key);
					return;
				}
                
                SetList (topicWithExtras.Contents);
                View.TopicHeader = topicWithExtras.Headline;
			});

			// This empty model is what callers get right away. The real items arrive later through
			// SetList in the callback, and the callback parameter is never invoked here.
			return new ListModel<EditorialCollectionItem> ();
		}


		protected override void view_ItemActionActivated (object sender, int index, int section, EditorialCollectionItem item, object userData)
		{
		}

		protected override void view_ItemActivated (object sender, int index, int section, EditorialCollectionItem item) {
			NavigationManager.Navigate (item.Content);
		}

		/// <summary>
		/// Both paging hooks are off because the whole list comes from the single topic request.
		/// </summary>
		protected override bool SupportsScrollLoad {
			get { return false; }
		}

		protected override bool SupportsDragLoad {
			get { return false; }
		}
	}
}
