/*
 * Shows one on/off row per push notification type, loaded from and saved to the device's settings
 * on the server. The settings field is the shared working copy. CreateListFromTypes rebuilds it
 * from a collection of types on every call, so each display refresh also replaces it. Toggling a
 * row or the toggle-all button sends a full list of enabled types to the server, then reloads.
 * When OS-level push is off, all rows show as off, and enabling anything opens the view's guide
 * dialog instead.
 */
using Syroza.Selbevio.Data.Updates;
using Syroza.Selbevio.MobileCarrier;
using Syroza.Selbevio.Net;
using Syroza.Selbevio.UI.Views;
using Vernacular;
using Hyena;
using Syroza.Selbevio.Data;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Syroza.Selbevio.UI.Presenters
{
	public class PushNotificationSettingsPresenter : ListPresenter<PushNotificationSetting, IPushNotificationSettingsView>
	{
		/// <summary>
		/// Null until the first rebuild; each rebuild replaces the list rather than editing it.
		/// </summary>
		private List<PushNotificationSetting> settings;
	 
		public PushNotificationSettingsPresenter (IPushNotificationSettingsView view) : base(view)
		{	
			View.HeaderView.Title = Catalog.GetString("Push Notifications");
			View.ToggleAllNotificationsActivated += view_ToggleAllNotificationsActivated;
			Load ();
		}
	 
		public override void  Dispose ()
		{
			View.ToggleAllNotificationsActivated -= view_ToggleAllNotificationsActivated;
			base.Dispose ();
		}
	
		protected override void Load ()
		{
			SelbevioServices.WebService.GetDeviceNotificationSettings (result => {
				if (Disposed)
				{
					return;
				}
				
				if (result != null && result.Success && result.Result != null) 
				{
					SetOptionsOnView(CreateListFromTypes(result.Result));
				} 
				else 
				{
					DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Error Getting Settings"), true);
					SetOptionsOnView(CreateListFromTypes(settings));
				}
				
				// Loaded is set on both paths, so the list leaves its loading state even after an
				// error.
				View.State = ListViewState.Loaded; 
			});
		}
	 
		protected override void view_ItemActivated (object sender, int index, int section, PushNotificationSetting item)
		{
			int i = settings.FindIndex(setting => setting.Type == item.Type);		
			if (index >= 0)
			{				
				PushNotificationSetting setting = settings[i];
				setting.Enabled = !settings[i].Enabled;
				
				// Turning a row on while OS push is off opens the guide and redraws. Because the
				// rebuild clears every type when OS push is off, all rows show as off again and
				// nothing is sent.
				if (setting.Enabled && !View.OSPushNotificationsEnabled)
				{
					DialogManager.Show(View.EnablePushNotificationsDialogGuide, true);	
					SetOptionsOnView(CreateListFromTypes(settings));
					
					return;
				}
				
				settings[i] = setting;	
				
				// The request carries the complete list of enabled types taken from the updated
				// working copy.
				List<NotificationType> enabledTypes = settings.Where(setting2 => setting2.Enabled)
					.Select(setting2 => setting2.Type)
					.ToList();
				
				// Backend is set up so that if someone wants notifications from twitter friends, they also get notifications from facebook friends. 
				// So, if that option gets turned on in the app, make sure to turn both on in the backend!
				if (enabledTypes.Contains(NotificationType.FacebookFriendJoined) && !enabledTypes.Contains(NotificationType.TwitterFriendJoined))
				{
					enabledTypes.Add(NotificationType.TwitterFriendJoined);
				}
				SelbevioServices.WebService.UpdateDeviceNotificationSettings (result => {
					if (Disposed)
					{
						return;
					}
					
					// Result is a bool here. Only true reloads from the server; anything else
					// shows a toast and redraws from the local copy.
					if (result != null && result.Result)
					{
						Load();			
					}
					else 
					{
						DialogManager.ShowToast(ToastType.Error, Catalog.GetString("Error Updating Settings"), true);
						SetOptionsOnView(CreateListFromTypes(settings));
					}
				}, enabledTypes);
			}
		}

		protected override void view_ItemActionActivated (object sender, int index, int section, PushNotificationSetting item, object userData)
		{		
		}

    	/// <summary>
    	/// Also picks the toggle-all caption: any enabled row offers turning all off, no enabled
    	/// row offers turning all on.
    	/// </summary>
    	private void SetOptionsOnView(List<PushNotificationSetting> settings) 
		{
			View.SetOptions(settings);
			if (settings.Any(setting => setting.Enabled))
       		{
				View.SetToggleAllNotificationsText(Catalog.GetString("Turn off all push notifications"));
			}
			else 
			{
				View.SetToggleAllNotificationsText(Catalog.GetString("Turn on all push notifications"));
			}
		}
		
		private void view_ToggleAllNotificationsActivated(object sender, EventArgs e)
		{			
			// OS push must be on first; otherwise only the guide dialog is shown and nothing is
			// sent.
			if (!View.OSPushNotificationsEnabled)
			{
				DialogManager.Show(View.EnablePushNotificationsDialogGuide, true);				
				return;
			}
			
			IEnumerable<NotificationType> enabledTypes = null;
			
			if (settings == null)
			{
				return;
			}
			
			// With no row enabled, every type is requested; with at least one enabled, an empty
			// list is sent to turn everything off.
			if (!settings.Any (setting => setting.Enabled))
			{
				List<PushNotificationSetting> newSettings = new List<PushNotificationSetting>(this.settings);
				
				NotificationType[] allTypes = (NotificationType[]) Enum.GetValues(typeof(NotificationType));
				
				// Passing every enum value through the rebuild also replaces the settings field.
				// Only the types that have a row come back out, so seven types are sent.
				enabledTypes = CreateListFromTypes(allTypes)
					.Select(setting => setting.Type);
				
				// Puts back the list as it was before that rebuild, so the working copy is
				// unchanged until Load replaces it.
				this.settings = newSettings;			
			}
			else
			{	
				enabledTypes = Enumerable.Empty<NotificationType>();
			}			
			
			// The result is not inspected; the list is reloaded from the server whether or not the
			// update succeeded.
			SelbevioServices.WebService.UpdateDeviceNotificationSettings (result => {
				if (!Disposed) 
				{
					Load ();
				}
			}, enabledTypes);
		}
		
		/// <summary>
		/// Reduces the settings to the Type of every entry, whatever its Enabled value; null
		/// becomes an empty list.
		/// </summary>
		private List<PushNotificationSetting> CreateListFromTypes (ICollection<PushNotificationSetting> settingCollection)
		{			
			if (settingCollection == null)
			{
				return CreateListFromTypes (new List<PushNotificationSetting>());
			}
			else 
			{
				return CreateListFromTypes (settingCollection.Select(setting => setting.Type)
					.ToList ());
			}			
		}
		
		/// <summary>
		/// Builds the seven fixed rows, marks each enabled when its type is in types, and stores
		/// the new list in settings before returning it. The passed collection may be modified: it
		/// is cleared when OS push is off, or gains FacebookFriendJoined when it has
		/// TwitterFriendJoined alone. For example {TwitterFriendJoined, UserFollowed} enables the
		/// follow row and the friends row.
		/// </summary>
		private List<PushNotificationSetting> CreateListFromTypes (ICollection<NotificationType> types)
		{
			types = types ?? new HashSet<NotificationType>();	
						
			// If someone wants notifications from twitter friends, they also get notifications from facebook friends. 
			if (View.OSPushNotificationsEnabled == false)
			{
				types.Clear();
			}
			else if (types.Contains(NotificationType.TwitterFriendJoined) && !types.Contains (NotificationType.FacebookFriendJoined))
			{
				types.Add(NotificationType.FacebookFriendJoined);
			}
			
			return (this.settings = new List<PushNotificationSetting> () {
				new PushNotificationSetting() {
					Type = NotificationType.UserFollowed,
					Enabled = types.Contains (NotificationType.UserFollowed),
					Label = Catalog.GetString ("Someone starts following me")
				},
				new PushNotificationSetting() {
					Type = NotificationType.SubscribedToPlaylist,
					Enabled = types.Contains (NotificationType.SubscribedToPlaylist),
					Label = Catalog.GetString ("Someone favorites one of my playlists")
				},
				new PushNotificationSetting() {
					Type = NotificationType.ReviewedPlaylist,
					Enabled = types.Contains (NotificationType.ReviewedPlaylist),
					Label = Catalog.GetString ("Someone comments on one of my playlists")
				},
				new PushNotificationSetting() {
					Type = NotificationType.CommentReply,
					Enabled = types.Contains (NotificationType.CommentReply),
					Label = Catalog.GetString ("Someone replies to one of my comments")		
				},
				new PushNotificationSetting() {	
					Type = NotificationType.AddedSongToPlaylist,
					Enabled = types.Contains (NotificationType.AddedSongToPlaylist),
					Label = Catalog.GetString ("Someone adds something to one of my playlists")
				},
			   new PushNotificationSetting() {	
					Type = NotificationType.ItemShared,
					Enabled = types.Contains (NotificationType.ItemShared),
					Label = Catalog.GetString ("Someone shares with me")									
				},
				new PushNotificationSetting() {
					Type = NotificationType.FacebookFriendJoined,
					Enabled = types.Contains (NotificationType.FacebookFriendJoined),
					Label = Catalog.GetString ("One of my Facebook or Twitter friends joins [product_name]")
				}
			});
		}
	 }
}
