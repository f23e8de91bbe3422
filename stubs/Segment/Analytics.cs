// Stand-in of Segment's analytics SDK for Xamarin (namespace Segment): with no analytics service
// to reach, the client keeps every identify, track and screen call it is given, in order, and logs
// each (standard error, as the device's log).
using System.Collections.Generic;

using Segment.Model;

namespace Segment {

	public static class Analytics {

		public static Client Client { get; private set; }

		public static void Initialize (string writeKey)
		{
			Client = new Client (writeKey);
		}
	}

	public class Client {

		readonly List<Message> sent = new List<Message> ();

		public Client (string writeKey)
		{
			WriteKey = writeKey;
		}

		public string WriteKey { get; private set; }

		public IList<Message> Sent {
			get { lock (sent) { return sent.ToArray (); } }
		}

		public void Identify (string userId, Traits traits, Options options)
		{
			Add (new Message ("identify", userId, null, traits, options));
		}

		public void Track (string userId, string eventName, Properties properties, Options options)
		{
			Add (new Message ("track", userId, eventName, properties, options));
		}

		public void Screen (string userId, string name, Properties properties, Options options)
		{
			Add (new Message ("screen", userId, name, properties, options));
		}

		void Add (Message message)
		{
			lock (sent) {
				sent.Add (message);
			}
			System.Console.Error.WriteLine ("D/Segment: {0} {1}", message.Type, message.Name ?? message.UserId);
		}
	}
}
