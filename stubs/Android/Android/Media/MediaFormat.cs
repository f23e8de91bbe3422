// Stand-in of the Android platform: android.media.MediaFormat, a map of format keys.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Java.Nio;

namespace Android.Media {

	[Register ("android/media/MediaFormat", DoNotGenerateAcw=true)]
	public sealed class MediaFormat : Java.Lang.Object {

		public const string KeyMime = "mime";
		public const string KeySampleRate = "sample-rate";
		public const string KeyChannelCount = "channel-count";

		readonly Dictionary<string, object> map = new Dictionary<string, object> ();

		public static MediaFormat CreateAudioFormat (string mime, int sampleRate, int channelCount)
		{
			var format = new MediaFormat ();
			format.map [KeyMime] = mime;
			format.map [KeySampleRate] = sampleRate;
			format.map [KeyChannelCount] = channelCount;
			return format;
		}

		// A missing key throws, as unboxing a missing Integer does in Java.
		public int GetInteger (string name)
		{
			object value;
			// A missing key raises a plain RuntimeException here, where a device throws its
			// subclass NullPointerException.
			if (!map.TryGetValue (name, out value))
				throw new Java.Lang.RuntimeException ("no key " + name);
			return (int) value;
		}

		public void SetByteBuffer (string name, ByteBuffer bytes)
		{
			map [name] = bytes;
		}

		public override string ToString ()
		{
			return "{" + string.Join (", ", map.Select (p => p.Key + "=" + p.Value)) + "}";
		}
	}
}
