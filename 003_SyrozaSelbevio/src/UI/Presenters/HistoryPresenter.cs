/*
 * Shows a user's play history as a paged list. The user is the signed-in user when no key is
 * given, or a user loaded by key. Once the user is known, the header title and empty texts are
 * set. Pages come from the web service with the fixed count and requested index.
 */
using System;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.Localization;

namespace Syroza.Selbevio.UI.Presenters
{
	public class HistoryPresenter : ListModelPresenter<ObjectModel, IHistoryView>
	{
		private int count;
		readonly User user;

		public HistoryPresenter (string user_key, IHistoryView view, int count = 10) : base (view, false)
		{
			this.count = count;

			// Only null selects the signed-in user; an empty key goes to the model loader.
			if (user_key == null) {
				user = Session.CurrentUser;
				UpdateHeader (user);
			} else {
				// The header is set in the load callback. Until it fires, the user model may not
				// be filled.
				user = ModelFactory.Load<User> (new TypedObjectKey { Type = ObjectType.User, Key = user_key }, UpdateHeader);
			}

			Load ();
		}

		protected override ListModel<ObjectModel> Load (SelbevioResultCallback<ListModel<ObjectModel>> callback, int index = 0, bool useCache = false)
		{
			return SelbevioServices.WebService.GetPlayHistory (callback, user, count, index);
		}

		void UpdateHeader (User user)
		{
			if (Disposed) {
				return;
			}

			if (user == null) {
				return;
			}

			if (View == null) {
				return;
			}

			View.HeaderView.Title = SelbevioCatalog.GetHistoryTitle (user.Name, user == Session.CurrentUser, user.LanguageGender);
			string emptyText, emptySubtext;
			SelbevioCatalog.GetHistoryEmptyText (user.Name, user == Session.CurrentUser, user.LanguageGender, out emptyText, out emptySubtext);
			View.SetEmptyText (emptyText, emptySubtext);
		}

		protected override void view_ItemActivated (object sender, int index, int section, ObjectModel item)
		{
			NavigationManager.Navigate (item);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, ObjectModel item, object userData)
		{
			// Items that are not a Source get no context menu.
			if (item is Source) {
				View.ShowSourceMenu (item as Source, index, userData);
			}
		}

		protected override bool SupportsDragLoad {
			get { return true; }
		}

		protected override bool SupportsScrollLoad {
			get { return true; }
		}
	}
}
