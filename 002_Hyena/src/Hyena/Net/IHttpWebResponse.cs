using System;
using System.IO;
using System.Net;

namespace Hyena.Net
{
	// Why and interface and not just abstract/extended?
	// It's nice to be able to isolate pieces, and the dependency tree
	// is small from IHttpWebResponse <- WebHeaders <- string, int, etc.
	// So we're not worried about the concreteness over the interface.
	public interface IHttpWebResponse
	{
		/// <summary>
		/// Read-only view of a response, with member names matching HttpWebResponse so a wrapper
		/// can forward them directly.
		/// </summary>
		String CharacterSet {get;}
		long ContentLength { get; }
		String ContentType { get; }
		
		WebHeaderCollection Headers {get;}
		Uri ResponseUri {get;}
		
		HttpStatusCode StatusCode {get;}
		String StatusDescription {get;}
				
		Stream GetResponseStream();
		void Close();
	}
}
