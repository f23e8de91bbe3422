/*
 * Carries a new sleep timer setting, assigned after construction.
 */
using System;

namespace Syroza.Selbevio.UI.Views
{
	public class SleepTimerSettingChangedEventArgs : EventArgs
	{
		public SleepTimerSettingChangedEventArgs()
		{
		}
			
		public SleepTimerSetting Setting { get; set; }
	}
}
