/*
 * Event data for SettingChanged, naming the changed setting as a string.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class SettingChangedArgs : EventArgs
	{
		public string SettingName;
	}
}
