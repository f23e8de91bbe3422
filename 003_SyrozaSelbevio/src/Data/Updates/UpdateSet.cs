/*
 * Parses one page of the update feed: the last id, an optional user, and the updates built through
 * Update.BuildUpdate with unknown types dropped.
 */
using System.Linq;
using Android.OS;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.Data.Updates
{
	public class UpdateSet : ServerModel
	{
		public UpdateSet(JsonObject data)
		{
			const string TAG = "UpdateSet";
			// Any exception is logged and swallowed, and properties set before it keep their
			// values. For example, an entry without update_type makes BuildUpdate throw, so LastId
			// and User are kept but Updates stays null.
			try
			{
				this.LastId = data.GetValueOrFallback<long>(LastId, "last_id");
				object data_user;
				if (data.TryGetValue("user", out data_user) == true)
				{
					JsonObject user;
					// A null, non-object or empty user value leaves User unset.
					if (data_user != null && 
						(user=(data_user as JsonObject)) != null && 
						user.Count>0)
					{
						this.User = ModelFactory.Load<User>(user);
					}
				}
				
				object data_updates;
				if (data.TryGetValue("updates", out data_updates) == true)
				{
					this.Updates =
						((JsonArray) data_updates).Select(
							update => Update.BuildUpdate((JsonObject) update)).Where(update => update != null).ToArray();
				}
			} catch (System.Exception ex)
			{
				Log.Error(TAG, ex, "Error parsing UpdateSet");	
			}
		}

		private long last_id;
		private User user;
		private Update[] updates;

		public long LastId
		{
			get
			{
				return last_id;
			}
			set
			{
				if (last_id != value)
				{
					last_id = value;
					NotifyPropertyChanged("LastId");
				}
			}
		}
		public User User
		{
			get
			{
				return user;
			}
			set
			{
				if (user != value)
				{
					user = value;
					NotifyPropertyChanged("User");
				}
			}
		}
		public Update[] Updates
		{
			get
			{
				return updates;
			}
			set
			{
				if (updates != value)
				{
					updates = value;
					NotifyPropertyChanged("Updates");
				}
			}
		}

	}
}
