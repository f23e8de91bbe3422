/*
 * Event arguments that carry a batch of messages and can be enumerated directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Syroza.Selbevio.Ipc.Messages;

namespace Syroza.Selbevio.Ipc {
	public class MessagesAvailableEventArgs : EventArgs, IEnumerable<Message> {
		/// <summary>
		/// Stores the caller's list itself, so later changes to that list show through Messages.
		/// </summary>
		public MessagesAvailableEventArgs (List<Message> messages)
		{
			Messages = messages;
		}

		public MessagesAvailableEventArgs (params Message [] args) : this (new List<Message> (args)) {}

		public List<Message> Messages { get; private set; }
		/// <summary>
		/// Both accessors throw on an empty list.
		/// </summary>
		public Message FirstMessage { get {return Messages[0]; } }
		public Message LastMessage { get {return Messages[Messages.Count - 1]; } }

		public IEnumerator<Message> GetEnumerator ()
		{
			return Messages.GetEnumerator ();
		}

		IEnumerator IEnumerable.GetEnumerator ()
		{
			return GetEnumerator ();
		}
	}
}
