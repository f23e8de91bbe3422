// Stand-in of the Android platform: android.media.RemoteControlClient, what a lock screen or
// remote shows of the playing media. It keeps its intent, state, flags and metadata; nothing
// shows them here.
using System.Collections.Generic;
using Android.App;
using Android.Graphics;
using Android.Runtime;

namespace Android.Media {

	/// <summary>
	/// Keeps the intent, play state, transport flags and metadata in members that only this class
	/// reads; an editor works on its own copy of the metadata until Apply swaps it in under a lock.
	/// </summary>
	[Register ("android/media/RemoteControlClient", DoNotGenerateAcw=true)]
	public class RemoteControlClient : Java.Lang.Object {

		readonly Dictionary<int, object> metadata = new Dictionary<int, object> ();

		public RemoteControlClient (PendingIntent mediaButtonIntent)
		{
			MediaButtonIntent = mediaButtonIntent;
		}

		internal PendingIntent MediaButtonIntent { get; private set; }

		internal RemoteControlPlayState PlaybackState { get; private set; }

		internal RemoteControlFlags TransportControlFlags { get; private set; }

		public virtual void SetPlaybackState (RemoteControlPlayState state)
		{
			PlaybackState = state;
		}

		public virtual void SetTransportControlFlags (RemoteControlFlags transportControlFlags)
		{
			TransportControlFlags = transportControlFlags;
		}

		// The editor starts from the current metadata unless startEmpty; Apply replaces it.
		public virtual MetadataEditor EditMetadata (bool startEmpty)
		{
			lock (metadata)
				return new MetadataEditor (this, startEmpty ? new Dictionary<int, object> () : new Dictionary<int, object> (metadata));
		}

		[Register ("android/media/RemoteControlClient$MetadataEditor", DoNotGenerateAcw=true)]
		public class MetadataEditor : Java.Lang.Object {

			readonly RemoteControlClient client;
			readonly Dictionary<int, object> values;

			internal MetadataEditor (RemoteControlClient client, Dictionary<int, object> values)
			{
				this.client = client;
				this.values = values;
			}

			public virtual MetadataEditor PutString (MetadataKey key, string value)
			{
				values [(int) key] = value;
				return this;
			}

			public virtual MetadataEditor PutLong (MetadataKey key, long value)
			{
				values [(int) key] = value;
				return this;
			}

			public virtual MetadataEditor PutBitmap (BitmapKey key, Bitmap bitmap)
			{
				values [(int) key] = bitmap;
				return this;
			}

			public virtual void Apply ()
			{
				lock (client.metadata) {
					client.metadata.Clear ();
					foreach (var pair in values)
						client.metadata [pair.Key] = pair.Value;
				}
			}
		}
	}
}
