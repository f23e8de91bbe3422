/*
 * Extends ICollection with a Dump method, with and without a count.
 */
using System.Collections;
using System.Collections.Generic;

namespace Hyena.Json
{
	public interface IJsonCollection : ICollection
	{
		void Dump ();
		void Dump (int count);
	}
}
