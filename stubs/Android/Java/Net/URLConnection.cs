// Stand-in of the Android platform: java.net.URLConnection. It keeps the request properties set
// before Connect; the response side belongs to the protocol's subclass.
using System.Collections.Generic;
using System.IO;

namespace Java.Net {

	public abstract class URLConnection : Java.Lang.Object {

		readonly List<KeyValuePair<string, string>> request_properties = new List<KeyValuePair<string, string>> ();

		protected URLConnection (URL url)
		{
			Url = url;
			DoInput = true;
		}

		public URL Url { get; private set; }
		public virtual bool DoInput { get; set; }
		public virtual bool DoOutput { get; set; }

		protected IList<KeyValuePair<string, string>> RequestProperties {
			get { return request_properties; }
		}

		/// <summary>
		/// Java throws once connected or on a null key; this stub appends any pair, at any time.
		/// </summary>
		public virtual void AddRequestProperty (string key, string value)
		{
			request_properties.Add (new KeyValuePair<string, string> (key, value));
		}

		public abstract void Connect ();

		public abstract string ContentEncoding { get; }
		public abstract int ContentLength { get; }
		public abstract string ContentType { get; }
		public abstract IDictionary<string, IList<string>> HeaderFields { get; }
		public abstract Stream InputStream { get; }
		public abstract Stream OutputStream { get; }
	}
}
