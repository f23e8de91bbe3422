/*
 * A static wrapper that forwards TryParse to Version.TryParse.
 */
using System;

namespace System
{
	public class VersionUtil
	{
		public VersionUtil ()
		{
		}
		
		public static bool TryParse (string input, out Version result)
		{
			return Version.TryParse (input, out result);
		}
	}
}
