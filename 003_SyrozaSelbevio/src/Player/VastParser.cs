using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Syroza.Selbevio.Player {
	/// <summary>
	/// Reads a VAST ad response and picks the companion ad whose width and height equal one of the
	/// acceptable sizes, trying the sizes in order. The companion URL is its IFrameResource, the
	/// image URL its StaticResource; null when no companion of an acceptable size has one.
	/// </summary>
	public static class VastParser
	{
		public static Task<string> GetVastCompanionAdUrl (Uri vastUrl, Size [] acceptableSizes, bool followWrappers)
		{
			return GetCompanionResource (vastUrl, acceptableSizes, followWrappers, "IFrameResource");
		}

		public static Task<string> GetVastCompanionAdUrl (Stream vastXml, Size [] acceptableSizes)
		{
			return Task.FromResult (FindCompanionResource (XDocument.Load (vastXml), acceptableSizes, "IFrameResource"));
		}

		public static Task<string> GetVastAdImageUrl (Uri vastUrl, Size [] acceptableSizes, bool followWrappers)
		{
			return GetCompanionResource (vastUrl, acceptableSizes, followWrappers, "StaticResource");
		}

		public static Task<string> GetVastAdImageUrl (Stream vastXml, Size [] acceptableSizes)
		{
			return Task.FromResult (FindCompanionResource (XDocument.Load (vastXml), acceptableSizes, "StaticResource"));
		}

		/// <summary>
		/// With followWrappers, a wrapper response (one naming a VASTAdTagURI) is replaced by the
		/// response it points to; otherwise the wrapper's own companions are searched.
		/// </summary>
		static async Task<string> GetCompanionResource (Uri vastUrl, Size [] sizes, bool followWrappers, string resource)
		{
			XDocument document;
			using (var client = new HttpClient ()) {
				document = XDocument.Parse (await client.GetStringAsync (vastUrl));
			}

			var wrapped_uri = document.Descendants ("VASTAdTagURI").Select (e => e.Value.Trim ()).FirstOrDefault ();
			if (followWrappers && !String.IsNullOrEmpty (wrapped_uri)) {
				return await GetCompanionResource (new Uri (wrapped_uri), sizes, true, resource);
			}

			return FindCompanionResource (document, sizes, resource);
		}

		static string FindCompanionResource (XDocument document, Size [] sizes, string resource)
		{
			var companions = document.Descendants ("Companion")
				.Where (c => c.Element (resource) != null && !String.IsNullOrWhiteSpace (c.Element (resource).Value))
				.ToList ();

			foreach (var size in sizes) {
				var match = companions.FirstOrDefault (c => (int?)c.Attribute ("width") == size.Width && (int?)c.Attribute ("height") == size.Height);
				if (match != null) {
					return match.Element (resource).Value.Trim ();
				}
			}

			return null;
		}
	}
}
