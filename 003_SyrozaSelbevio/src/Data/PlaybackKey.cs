/*
 * Identifies one playback entry by four values: the object to play, the source it came from, its
 * sequencer position, and whether it may stream. Equality covers all four. The struct converts
 * implicitly to its ObjectKey, and to and from a JsonObject for storage.
 */
using System;
using System.Collections.Generic;
using Hyena.Json;
using Syroza.Data;

namespace Syroza.Selbevio.Data
{
	public struct PlaybackKey
	{
		private ObjectKey object_key;
		private ObjectKey parent_source_key;
		private int sequencer_index;
		private bool can_stream;
		
		/// <summary>
		/// The default instance has index 0 and CanStream false, unlike the constructor, whose
		/// canStream defaults to true.
		/// </summary>
		public static readonly PlaybackKey Empty = new PlaybackKey ();

		public PlaybackKey (ObjectKey key, ObjectKey parentKey, int index, bool canStream = true)
		{
			object_key = key;
			sequencer_index = index;
			can_stream = canStream;
			parent_source_key = parentKey;
		}
		
		public ObjectKey ObjectKey {
			get { return object_key; }
		}

		public ObjectKey ParentSourceKey {
			get { return parent_source_key; }
		}
		
		public int SequencerIndex {
			get { return sequencer_index; }
		}
		
		public bool CanStream {
			get { return can_stream; }
		}
		
		public override string ToString ()
		{
			return String.Format ("{0}:{1}:{2}:{3}", ObjectKey, ParentSourceKey, SequencerIndex, CanStream);
		}
		
		public override bool Equals (object obj)
		{
			if (!(obj is PlaybackKey)) {
				return false;
			}
			
			var o = (PlaybackKey)obj;
			return o.ObjectKey == ObjectKey && o.ParentSourceKey == ParentSourceKey &&
				o.SequencerIndex == SequencerIndex && o.CanStream == CanStream;
		}
		
		/// <summary>
		/// Leaves out ParentSourceKey, which stays consistent because keys that are equal under
		/// Equals still hash the same. Example: with object hash h, index 2 and CanStream true, the
		/// result is (h*31 ^ 2)*31 ^ true.GetHashCode().
		/// </summary>
		public override int GetHashCode ()
		{
			int hash = ObjectKey.GetHashCode ();
		    hash = hash * 31 ^ SequencerIndex.GetHashCode ();
			hash = hash * 31 ^ CanStream.GetHashCode ();
			return hash;
		}

		public static bool operator == (PlaybackKey a, PlaybackKey b)
		{
			return a.Equals (b);
		}
		
		public static bool operator != (PlaybackKey a, PlaybackKey b)
		{
			return !a.Equals (b);
		}
		
		/// <summary>
		/// Drops the parent key, the index and the stream flag.
		/// </summary>
		public static implicit operator ObjectKey (PlaybackKey key)
		{
			return key.ObjectKey;
		}
		
		/// <summary>
		/// Keys are written as their ToString text, and the conversion below reads them back
		/// through the string-to-ObjectKey conversion.
		/// </summary>
		public static explicit operator JsonObject (PlaybackKey key)
		{
			var obj = new JsonObject ();
			obj.Add ("ObjectKey", key.ObjectKey.ToString ());
			obj.Add ("ParentSourceKey", key.ParentSourceKey.ToString ());
			obj.Add ("SequencerIndex", key.SequencerIndex);
			obj.Add ("CanStream", key.CanStream);
			return obj;
		}
		
		/// <summary>
		/// A null object gives Empty; otherwise each field is read with GetValueOrDefault rather
		/// than being required.
		/// </summary>
		public static implicit operator PlaybackKey (JsonObject json)
		{
			if (json == null) {
				return Empty;
			}
			
			return new PlaybackKey (
				json.GetValueOrDefault<string> ("ObjectKey"),
				json.GetValueOrDefault<string> ("ParentSourceKey"),
				json.GetValueOrDefault<int> ("SequencerIndex"),
				json.GetValueOrDefault<bool> ("CanStream")
			);
		}
	}
}
