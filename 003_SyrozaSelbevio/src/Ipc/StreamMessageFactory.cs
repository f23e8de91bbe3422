/*
 * Serialises messages to a fixed binary record and parses them back.
 */
using System;
using System.IO;
using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
	public class StreamMessageFactory : MessageFactory {
		public StreamMessageFactory () {}

		/// <summary>
		/// Reads fields in the exact order Write emits them: type, UTC ticks, sender, two ints,
		/// JSON. Any reordering breaks compatibility.
		/// </summary>
		public Message Read (BinaryReader reader, out string sender)
		{
			int typeId = reader.ReadInt32 ();
			DateTime timestamp = new DateTime (reader.ReadInt64 (), DateTimeKind.Utc);
			sender = reader.ReadString ();
			int intArg1 = reader.ReadInt32 ();
			int intArg2 = reader.ReadInt32 ();
			string jsonData = reader.ReadString ();

			Message message = CreateMessage (typeId, intArg1, intArg2, jsonData);
			// The timestamp is taken from the stream, replacing whatever CreateMessage produced.
			message.Timestamp = timestamp;
			return message;
		}

		public void Write (BinaryWriter writer, Message message, string sender)
		{
			writer.Write (message.Type);
			// Writes the time of sending, not the message's own Timestamp.
			writer.Write (DateTime.UtcNow.Ticks);
			writer.Write (sender);
			writer.Write (message.IntArg1);
			writer.Write (message.IntArg2);
			string jsonData = message.JsonString;
			// A null JSON string is written as empty, so it reads back as an empty string.
			writer.Write (jsonData == null ? String.Empty : jsonData);
		}
	}
}
