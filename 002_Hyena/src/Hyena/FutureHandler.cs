/*
 * Declares a callback that takes a Future and returns an optional TimeSpan, plus a one-method
 * cancel contract.
 */
using System;

namespace Hyena
{
	public delegate TimeSpan? FutureHandler<T> (Future<T> future);

	public interface ICancelable
	{
		void Cancel ();
	}
}
