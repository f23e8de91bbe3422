/*
 * Shows a full scrolling list of users who recently consumed the object named by key, fetched from
 * the web service in pages of 20, and opens a user's page on tap. Paging and display come from
 * ListModelPresenter, which calls the Load override with the index of the first user wanted.
 */
using Vernacular;

using Syroza.Selbevio.Localization;
using Util;
using Syroza.Selbevio.Local;

using Hyena;

using Syroza.Selbevio.Net;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Views;
using Syroza.Selbevio.Data.Models;
using Syroza.Data;

namespace Syroza.Selbevio.UI.Presenters
{
	public class RecentListenersPresenter : ListModelPresenter<User, IRecentListenersView>
	{
		private string key;
		
		public RecentListenersPresenter (IRecentListenersView view, string key) : base(view, false)
		{
			view.HeaderView.Title = Catalog.GetString("Listeners");
			
			this.key = key;
			// key is assigned before Load so that the first request already uses it.
			Load();
		}
	 
		protected override ListModel<User> Load (SelbevioResultCallback<ListModel<User>> callback, int index, bool useCache)
		{
			return SelbevioServices.WebService.GetRecentConsumers (callback, (ObjectKey)key, true, index, 20);
		}	
				
		protected override bool SupportsScrollLoad
		{
			get { return true; }
		}
		
		protected override void view_ItemActivated (object sender, int index, int section, User item)
		{
			NavigationManager.Navigate(item, null);
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, User item, object userData)
		{		
		}
	 }
}
