/*
 * Checks that QueryParameters builds query strings with sorted keys and percent-encoded values,
 * and that it joins lists with commas. Other cases cover dropping empty values on request, parsing
 * the query of a Uri, and laying out a multipart form body with a file part.
 */
using System;
using System.Text;

using Hyena.Net;
using Xunit;

namespace Selbevio.Tests
{
	public class QueryParametersTests
	{
		[Fact]
		public void EncodesSortedPairs ()
		{
			// The arguments alternate key and value.
			var query = new QueryParameters ("z", "a b&c=d", "a", true, "m", 12, "u", "é~");

			// Keys come out sorted and true as "true". Space, & and = are encoded as %20, %26 and
			// %3D, é as its UTF-8 bytes %C3%A9, and ~ is left as is.
			Assert.Equal ("a=true&m=12&u=%C3%A9~&z=a%20b%26c%3Dd", query.BuildQueryString ());
			Assert.Equal ("a b&c=d", new QueryParameters (HttpUtilities.ParseQueryString (query.BuildQueryString ()))["z"]);
		}

		[Fact]
		public void WritesAListAsItsItemsJoinedByCommas ()
		{
			var keys = new System.Collections.Generic.List<Syroza.Data.ObjectKey> { new Syroza.Data.ObjectKey ("s2"), new Syroza.Data.ObjectKey ("s3") };
			var query = new QueryParameters ("users", keys, "services", new [] { "selbevio" }, "extras", new Hyena.Json.JsonArray { "BASE" });

			// The ObjectKey list becomes s2,s3 with the comma encoded as %2C, and the one-item
			// string array becomes selbevio. The JsonArray is written as its JSON text ["BASE"],
			// then encoded.
			Assert.Equal ("extras=%5B%22BASE%22%5D&services=selbevio&users=s2%2Cs3", query.BuildQueryString ());
		}

		[Fact]
		public void OmitEmptyDropsNullAndEmptyValues ()
		{
			// The leading true drops pairs whose value is null or empty; without it, in the next
			// line, they are written as "a=" and "b=".
			var query = new QueryParameters (true, "a", null, "b", "", "c", "x");

			Assert.Equal ("c=x", query.BuildQueryString ());
			Assert.Equal ("a=&b=&c=x", new QueryParameters ("a", null, "b", "", "c", "x").BuildQueryString ());
		}

		[Fact]
		public void ReadsQueryOfUri ()
		{
			// A + in the query decodes to a space, while %2B decodes to a literal +.
			var query = QueryParameters.FromUri (new Uri ("http://localhost/cb?oauth_token=t%2B1&oauth_verifier=v+2"));

			Assert.Equal ("t+1", query["oauth_token"]);
			Assert.Equal ("v 2", query["oauth_verifier"]);
			Assert.False (query.ContainsKey ("other"));
		}

		[Fact]
		public void BuildsMultipartBody ()
		{
			var file = new FileData (new byte [] { 0, 255 }, "image", "me.jpg", "image/jpeg");

			var body = new QueryParameters ("method", "upload").BuildMultiPartQueryString ("XX", file);

			var expected = Encoding.UTF8.GetBytes ("--XX\r\nContent-Disposition: form-data; name=\"method\"\r\n\r\nupload\r\n" +
				"--XX\r\nContent-Disposition: form-data; name=\"image\"; filename=\"me.jpg\"\r\nContent-Type: image/jpeg\r\n\r\n");
			// Each part starts with the boundary line and its headers. The file part's raw bytes
			// follow the blank line after its headers, and the body closes with the boundary plus
			// "--".
			Assert.Equal (expected, body[..expected.Length]);
			Assert.Equal (new byte [] { 0, 255 }, body[expected.Length..(expected.Length + 2)]);
			Assert.EndsWith ("\r\n--XX--\r\n", Encoding.UTF8.GetString (body));
		}
	}
}
