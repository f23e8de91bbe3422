/*
 * Offers a fixed set of sleep timer choices and applies the one the user picks. The list holds a
 * disabled "None" entry and entries from 15 to 120 minutes. Enabled choices set the player's
 * timer, unless the master player is elsewhere. The disabled entry turns the timer off. Each
 * outcome is confirmed with a toast.
 */
using System;
using System.Collections.Generic;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SleepTimerSettingsPresenter : Presenter<ISleepTimerSettingsView>
	{
		public SleepTimerSettingsPresenter (ISleepTimerSettingsView view) : base (view, null)
		{
			View.SetOptions (new List<SleepTimerSetting> {
				new SleepTimerSetting () {
					Label	= Catalog.GetString ("None"),
					Enabled	= false
				},
				S (15),
				S (20),
				S (30),
				S (45),
				S (60),
				S (90),
				S (120)
			});

			View.SettingChanged += SettingChanged;
		}

		public override void Dispose ()
		{
			View.SettingChanged -= SettingChanged;
			base.Dispose ();
		}

		/// <summary>
		/// Example: S(90) gives a pluralized label for 90 minutes, with Enabled set to true and
		/// Time set to 1:30:00.
		/// </summary>
		SleepTimerSetting S (int minutes)
		{
			return new SleepTimerSetting {
				Label	= Catalog.Format (Catalog.GetPluralString ("{0} minute", "{0} minutes", minutes, "Sleep timer setting, parameter is number of minutes"), minutes),
				Enabled	= true,
				Time	= TimeSpan.FromMinutes (minutes)
			};
		}

		void SettingChanged (object sender, SleepTimerSettingChangedEventArgs args)
		{
			var setting = args.Setting;

			if (setting.Enabled) {
				// When playback is mastered elsewhere, the timer is refused, and no timer is set
				// or changed.
				if (SelbevioPlayerFrontend.MasterStatus == MasterStatus.Elsewhere) {
					DialogManager.ShowToast (ToastType.Error,
					                         Catalog.GetString ("The sleep timer is not available when playing remotely."),
					                         true);
				} else {
					SelbevioPlayerFrontend.SetSleepTimer (setting.Time);
					DialogManager.ShowToast (ToastType.Success,
					                         Catalog.GetString ("Sleep timer set."),
					                         true);
				}
			} else {
				// Choosing "None" disables the timer even while playing remotely.
				SelbevioPlayerFrontend.DisableSleepTimer ();
				DialogManager.ShowToast (ToastType.Success,
				                         Catalog.GetString ("Sleep timer disabled."),
				                         true);
			}
		}
	}
}
