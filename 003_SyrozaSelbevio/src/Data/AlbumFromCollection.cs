using System;
using System.Collections.Generic;
using Syroza.Data;
using Syroza.Selbevio.Data.Models;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// Album entry taken from the user's collection. Its own key differs from the catalog album
	/// key, which is kept in AlbumKey and used as the root key.
	/// </summary>
	public class AlbumFromCollection : Album
	{
		private ObjectKey album_key;

		public AlbumFromCollection (ObjectKey key) : base (key)
		{
		}

		public AlbumFromCollection (Hyena.Json.JsonObject data) : base (data)
		{
		}

		[Obsolete ("Moq", true)]
		protected AlbumFromCollection () : base ()
		{
		}

		protected override void CopyData (Hyena.Json.JsonObject data)
		{
			base.CopyData (data);
			AlbumKey = data.GetKey (AlbumKey, "albumKey");
		}

		public override ObjectKey RootObjectKey
		{
			get
			{
				return AlbumKey;
			}
		}

		/// <summary>
		/// When tracks are loaded, offline playability is decided from the collection's own
		/// ItemTrackKeys, not from the album's full track list.
		/// </summary>
		protected override bool CalculateFullyOfflinePlayable ()
		{
			if (HasLoadedTracks
			    && ItemTrackKeys != null
			    && ItemTrackKeys.Length > 0)
			{
				bool inspected_any_streaming_track = false;
				foreach (var track_key in ItemTrackKeys)
				{
					// Tracks are looked up in the shared model cache by key. Any key without a
					// loaded Track makes the result false rather than guessing.
					Track track = ModelFactory.GetInstance<ObjectModel> (track_key) as Track;
					if (track == null)
					{
						// the album has a track key that isn't loaded,
						// so we can't be sure that it is fully playable
						// offline
						return false;
					}

					if (!track.CanStream)
						continue;

					inspected_any_streaming_track = true;
					if (!Session.OfflineAudio.CanStreamTrack (track.ObjectKey))
						return false;
				}

				// If every listed track is non-streaming, the result is false.
				return inspected_any_streaming_track;
			}

			return base.CalculateFullyOfflinePlayable ();
		}

		/// <summary>
		/// This mirrors Album.IsFullySetAvailableOffline but works over ItemTrackKeys. It also
		/// treats any unloaded track as not available.
		/// </summary>
		public override bool IsFullySetAvailableOffline
		{
			get
			{
				if (IsFullyOfflinePlayable)
				{
					return true;
				}
				else if (HasLoadedTracks
				    && ItemTrackKeys != null
				    && ItemTrackKeys.Length > 0)
				{
					// full album is in the app
					bool inspected_any_streaming_track = false;
					foreach (var track_key in ItemTrackKeys)
					{
						Track track = ModelFactory.GetInstance<ObjectModel> (track_key) as Track;
						if (track == null)
						{
							// the album has a track key that isn't loaded,
							// so we can't be sure that it is fully playable
							// offline
							return false;
						}

						if (!track.CanStream)
							continue;

						inspected_any_streaming_track = true;
						if (!track.IsFullyOfflinePlayable
						    && !Session.OfflineSync.SyncEngine.WillSyncKey (track.ObjectKey))
						{
							return false;
						}
					}

					// If we're here, all the streaming tracks are in the app
					// and thus we consider this album to be available offline
					// (all non-streaming tracks will not be synced or 
					// available offline, so we don't care if they exist)
					return inspected_any_streaming_track;
				}
				else if (ItemTrackKeys != null
				    && ItemTrackKeys.Length > 0)
				{
					// album doesn't have tracks loaded but track keys
					// are set
					foreach (var track_key in ItemTrackKeys)
					{
						bool can_stream = Session.OfflineAudio.CanStreamTrack (track_key);
						bool sync_engine_will_sync = Session.OfflineSync.SyncEngine.WillSyncKey (track_key);
						if (!can_stream && !sync_engine_will_sync)
							return false;
					}

					return true;
				}
				else
				{
					return base.IsFullySetAvailableOffline;
				}
			}
		}

		[SelbevioField ("albumKey")]
		public virtual ObjectKey AlbumKey
		{
			get
			{
				return album_key;
			}
			set
			{
				if (value != album_key)
				{
					album_key = value;
					NotifyPropertyChanged ("AlbumKey");
				}
			}
		}

		#region ObjectModel IObjectModelWithReflectionProperties Members

		private new static Dictionary<string, ObjectModelReflectionProperty> object_model_properties;
		public static new Dictionary<string, ObjectModelReflectionProperty> ObjectModelProperties
		{
			get
			{
				// The table extends Album's table, which already includes Source's entries, by
				// adding AlbumKey. It is cached separately from Album's own copy.
				return object_model_properties ?? (object_model_properties = new Dictionary<string, ObjectModelReflectionProperty> (Album.ObjectModelProperties) {
					{ "AlbumKey", new ObjectModelReflectionProperty ("AlbumKey", typeof(AlbumFromCollection), typeof(ObjectKey), delegate (ObjectModel o, object v) { ((AlbumFromCollection)o).AlbumKey = (ObjectKey)v; }, delegate (ObjectModel o) { return ((AlbumFromCollection)o).AlbumKey; }, "albumKey") },
				});
			}
		}

		#endregion
	}
}
