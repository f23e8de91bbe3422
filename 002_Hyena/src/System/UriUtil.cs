/*
 * An extension method that returns a Uri's PathAndQuery property.
 */
using System;

namespace System
{
	public static class UriUtil
	{
		public static string PathAndQuery (this Uri uri)
		{
			return uri.PathAndQuery;
		}
	}
}
