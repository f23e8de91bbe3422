/*
 * Base for feed updates. The constructor reads the owner user and the date that every kind of
 * update shares. BuildUpdate reads update_type, chooses the subclass that parses the rest of the
 * JSON, and sets Type afterwards. Several update types share one subclass and differ only in Type,
 * for example AddTrackToMobile and AddTrackToLibrary both become AddTrackToCollectionUpdate.
 */
using System;
using Hyena;
using Hyena.Json;
using Syroza.Selbevio.Data.Models;
using Syroza.Selbevio.Net;

namespace Syroza.Selbevio.Data.Updates
{
	public abstract class Update : ServerModel
	{
		private const string TAG = "Update";
		private User owner;
	    private DateTime date;

		protected Update (JsonObject data)
		{
			object data_owner;
			if (data.TryGetValue("owner", out data_owner))
			{
				Owner = ModelFactory.Load<User>((JsonObject)data_owner);
			}
		    // The current Date is the fallback, so a missing date key leaves DateTime's default
		    // value.
		    Date = data.GetValueOrFallback<DateTime>(Date, "date");
		}

        /// <summary>
        /// BuildUpdate sets this only after the subclass constructor returns, so constructors still
        /// see the default value.
        /// </summary>
        public UpdateType Type { get; internal set; }
		public User Owner
		{
			get
			{
				return owner;
			}
			set
			{
				if (owner != value)
				{
					owner = value;
					NotifyPropertyChanged("Owner");
				}
			}
		}

        public DateTime Date
        {
            get { return date; }
            set
            {
                if (date != value)
                {
                    date = value;
                    NotifyPropertyChanged("Date");
                }
            }
        }

		public static Update BuildUpdate (JsonObject data)
		{
			object update_type;
			if (data.TryGetValue("update_type", out update_type) == false)
			{
				// A missing type is an error rather than a skip, so the caller gets an exception
				// instead of null.
				throw new SelbevioServiceException("<update>", "update does not contain update_type field", data);
			}
			Update update;
			// The JSON number arrives boxed as an int (a long only when it does not fit), so it is
			// converted rather than unboxed before the enum cast.
			var type = (UpdateType)System.Convert.ToInt64(update_type);
			switch (type)
			{
				case UpdateType.AddTrackToMobile:
				case UpdateType.AddTrackToLibrary:
				case UpdateType.AddTrackToLibraryFromMatchCollection:
					update = new AddTrackToCollectionUpdate(data);
					break;
				case UpdateType.AddTrackToPlaylist:
					update = new AddTrackToPlaylistUpdate(data);
					break;
				case UpdateType.CommentAddedToTrack:
				case UpdateType.CommentAddedToAlbum:
				case UpdateType.CommentAddedToArtist:
				case UpdateType.CommentAddedToPlaylist:
					update = new ReviewedItemUpdate(data);
					break;
				case UpdateType.UserFollowed:
					update = new UserFollowedUpdate(data);
					break;
				case UpdateType.UserSubscribed:
					update = new UserSubscribedUpdate(data);
					break;
				case UpdateType.UserJoined:
					update = new UserJoinedUpdate(data);
					break;
				// Unrecognized types are logged and produce null, which callers have to filter
				// out.
				default:
					Log.Error(TAG, "Unknown update type: {0}: {1}", type, data);
					return null;
			}
			update.Type = type;
			return update;
		}

	}

}
