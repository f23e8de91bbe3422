/*
 * Shows a compact strip of icons for the most recent listeners of the object named by a key, and
 * opens a user's page when one is tapped. The constructor fetches up to MAX_COUNT users starting
 * at index 0. The reply fills RecentListenersList, which both the item mapping and the tap handler
 * read. The view state is derived from that list after every reply.
 */
using System;
using Syroza.Data;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Local;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using System.Linq;
using Util;

namespace Syroza.Selbevio.UI.Presenters
{
    public class RecentListenersListItemPresenter : Presenter<IRecentListenersListItemView>
    {        
		private const int MAX_COUNT = 30;
		private string Key { get; set; }
		private ListModel<User> RecentListenersList { get; set; }
		
		public RecentListenersListItemPresenter(IRecentListenersListItemView view, string key) : base(view)
		{			
			Key = key;
			Load ();			
			view.UserSelected += view_UserSelected;
        }
		
		public override void Dispose()
		{
			View.UserSelected -= view_UserSelected;
			base.Dispose();
		}		
		
		private void Load()
		{					
            SelbevioServices.WebService.GetRecentConsumers(OnRecentConsumersLoaded, (ObjectKey)Key, true, 0, MAX_COUNT);			
		}		
		
		private void OnRecentConsumersLoaded(SelbevioResult<ListModel<User>> result)
		{
            if (Disposed)
            {
                return;
            }
			
			if (result != null && result.Success && result.Result != null)
			{	
				// Kept only on a successful reply; after a failed one, the earlier list (or null)
				// stays in place.
				RecentListenersList = result.Result;
				// Each item carries only the user's icon. A null user yields a null item at the
				// same position, so indexes still line up with the list for taps.
				var items = RecentListenersList.Select(user => CreateListItem(user)).ToList();				
				View.SetUserListItems(items);
			}			
			
			View.RecentListenersState = GetState();
		}
		
		private void view_ListenerActivated(object sender, int index)
		{
			if (RecentListenersList != null && RecentListenersList.Count > index)
			{
				User view = RecentListenersList[index];				
				NavigationManager.Navigate(view, null);
			}
		}
				
		private ListItem CreateListItem(User user)
		{
			if (user == null) 
			{
				return null;
			}
			
			return new ListItem()
			{
				IconUri = user.IconUri
			};
		}
		
		/// <summary>
		/// A null list (nothing loaded, or the first fetch failed) maps to Error, zero users maps
		/// to Empty, and otherwise the state is Loaded.
		/// </summary>
		private ListViewState GetState()
		{
			if (RecentListenersList == null)
			{
				return ListViewState.Error;
			}
			else if (RecentListenersList.Count == 0)
			{
				return ListViewState.Empty;
			}
			else if (RecentListenersList.Count > 0)
			{
				return ListViewState.Loaded;
			}
			else
			{
				return ListViewState.Loading;
			}
		}

		private void view_UserSelected (object sender, global::Util.EventArgs<int> args)
		{	
			// The index is checked against the loaded list, so a tap made while no list is held
			// does nothing.
			int index = args.Value;
			if (RecentListenersList != null && index < RecentListenersList.Count)		
			{			
				User user = RecentListenersList[index];
				NavigationManager.Navigate(user, null);			
			}
		}
	 }
	
}
