/*
 * Carries a preset number, set after construction through the property.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public class PresetSelectedArgs : EventArgs
	{
		public PresetSelectedArgs ()
		{
		}

		public int Value { get; set; }
	}
}
