// Stand-in of Segment's analytics SDK for Xamarin (namespace Segment.Model): the dictionaries and
// options a call carries, kept as given.
using System.Collections.Generic;

namespace Segment.Model {

	public class Dict : Dictionary<string, object> {
	}

	public class Properties : Dict {
	}

	public class Traits : Dict {
	}

	public class Context : Dict {
	}

	/// <summary>
	/// Only context and anonymous id can be set here; the SDK's Options also takes integrations and
	/// a timestamp.
	/// </summary>
	public class Options {

		public Context Context { get; private set; }

		public string AnonymousId { get; private set; }

		public Options SetContext (Context context)
		{
			Context = context;
			return this;
		}

		public Options SetAnonymousId (string anonymousId)
		{
			AnonymousId = anonymousId;
			return this;
		}
	}

	public class Message {

		public Message (string type, string userId, string name, Dict data, Options options)
		{
			Type = type;
			UserId = userId;
			Name = name;
			Data = data;
			Options = options;
		}

		public string Type { get; private set; }
		public string UserId { get; private set; }
		public string Name { get; private set; }
		public Dict Data { get; private set; }
		public Options Options { get; private set; }
	}
}
