/*
 * Holds one static implementation for each type argument T and rejects replacing it unless
 * ImplementationMutable is set. ImplementationReady subscribers run on the main thread when an
 * implementation is assigned.
 */
using System;

using Hyena;

namespace Syroza.Selbevio
{
	public abstract class ImplementationContainer <T> where T : class
	{
		static T implementation;
		static Action implementation_ready;

		protected ImplementationContainer ()
		{
		}

		public static bool ImplementationMutable { get; set; }

		public static T Implementation {
			get { return implementation; }
			set {
				if (implementation != null && !ImplementationMutable)
					throw new Exception ("ImplementationContainer already contains an instance");

				implementation = value;
				ThreadAssist.ProxyToMainIfNotNull (implementation_ready, (handler) => handler ());
			}
		}

		public static event Action ImplementationReady {
			add {
				implementation_ready += value;
				// A late subscriber is still called if an implementation is already present, so it
				// does not miss readiness.
				if (implementation != null)
					ThreadAssist.ProxyToMain (value);
			}
			remove {
				implementation_ready -= value;
			}
		}

		protected static void AssertImplementation ()
		{
			 if (implementation == null)
				throw new InvalidOperationException ("ImplementationContainer does not contain an instance");
		}

		/// <summary>
		/// Clears only the instance; subscribers and the mutable flag stay as they were.
		/// </summary>
		internal static void ResetForUnitTests ()
		{
			implementation = null;
		}
	}
}
