/*
 * Event data telling whether a model load succeeded, fixed at construction.
 */
using System;

using Syroza.Data;

namespace Syroza.Selbevio.Data.Models
{
	public class ModelLoadedEventArgs : EventArgs
	{
		public ModelLoadedEventArgs(bool success)
		{
			Success = success;
		}
		
		public bool Success { get; private set; }
	}
}
