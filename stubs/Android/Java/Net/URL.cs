// Stand-in of the Android platform: java.net.URL. OpenConnection gives an HttpURLConnection for
// http and https addresses.
using System;

namespace Java.Net {

	public class URL : Java.Lang.Object {

		readonly Uri uri;

		public URL (string spec)
		{
			uri = new Uri (spec);
		}

		public virtual URLConnection OpenConnection ()
		{
			if (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps)
				throw new NotSupportedException ("Unsupported protocol: " + uri.Scheme);
			return new HttpURLConnection (this);
		}

		public override string ToString ()
		{
			return uri.AbsoluteUri;
		}
	}
}
