/*
 * Keeps a lock-guarded table from integer type IDs to Message subclasses and builds messages from
 * raw fields. The built-in hello, goodbye, ping, pong and submit-log types are present from
 * construction. Callers add their own types through RegisterType. Derived factories call
 * CreateMessage after decoding a type ID, two ints and a JSON string.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
	public abstract class MessageFactory {
		/// <summary>
		/// Shared by RegisterType and CreateMessage, which both lock on this dictionary.
		/// </summary>
		private Dictionary<int, Type> message_types = new Dictionary<int, Type> {
			{ HelloMessage.InternalType, typeof (HelloMessage) },
			{ GoodbyeMessage.InternalType, typeof (GoodbyeMessage) },
			{ PingMessage.InternalType, typeof (PingMessage) },
			{ PongMessage.InternalType, typeof (PongMessage) },
			{ SubmitLogMessage.InternalType, typeof (SubmitLogMessage) }
		};

		protected MessageFactory () {}

		public void RegisterType (int typeId, Type type)
		{
			lock (message_types) {
				// The checks run in this order: a null or non-Message type fails first, then an ID
				// already in the table, then an ID outside 0 to INTERNAL_TYPE_OFFSET - 1.
				if (type == null || !type.IsSubclassOf (typeof (Message))) {
					throw new TypeRegisterException ("Type for Type ID {0} is not a subclass of Message", typeId);
				}

				if (message_types.ContainsKey (typeId)) {
					throw new TypeRegisterException ("Type ID {0} already registered to Type {1}", typeId, type);
				}

				if (typeId < 0 || typeId >= InternalMessage.INTERNAL_TYPE_OFFSET) {
					throw new TypeRegisterException ("0 <= Type ID < {0} not satisfied", InternalMessage.INTERNAL_TYPE_OFFSET);
				}

				message_types.Add (typeId, type);
			}
		}

		protected Message CreateMessage (int typeId, int intArg1, int intArg2, string jsonData)
		{
			lock (message_types) {
				Type type;
				if (!message_types.TryGetValue (typeId, out type)) {
					throw new TypeNotRegisteredException (typeId);
				}

				// The type needs a constructor accepting one string, which gets an empty string
				// here. The resulting Type must match the requested ID, or an InvalidCastException
				// is thrown.
				Message message = (Message)Activator.CreateInstance (type, String.Empty);
				if (message.Type != typeId) {
					throw new InvalidCastException ("Message TypeId mismatch");
				}

				message.IntArg1 = intArg1;
				message.IntArg2 = intArg2;
				message.JsonString = jsonData;

				return message;
			}
		}

		public class TypeRegisterException : InvalidOperationException
		{
			public TypeRegisterException (string message, params object [] args) : base (String.Format (message, args)) {}
		}

		public class TypeNotRegisteredException : KeyNotFoundException
		{
			public TypeNotRegisteredException (int typeId) : base (typeId.ToString ()) {}
		}
	}
}
