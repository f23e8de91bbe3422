/*
 * Shows whether the sleep timer is running and how many minutes remain. The display is refreshed
 * when the presenter is created and whenever the timer or the master player changes.
 */
using System;
using Syroza.Selbevio.Player;
using Syroza.Selbevio.UI.Views;
using Vernacular;

namespace Syroza.Selbevio.UI.Presenters
{
	public class SleepTimerStatusPresenter : Presenter<ISleepTimerStatusView>
	{
		public SleepTimerStatusPresenter (ISleepTimerStatusView view) : base (view, null)
		{
			SelbevioPlayerFrontend.SleepTimerChanged += StatusChanged;
			SelbevioPlayerFrontend.MasterPlayerChanged += StatusChanged;
			
			Update ();
		}

		public override void Dispose ()
		{
			SelbevioPlayerFrontend.SleepTimerChanged -= StatusChanged;
			SelbevioPlayerFrontend.MasterPlayerChanged -= StatusChanged;

			base.Dispose ();
		}

		void StatusChanged (object sender, EventArgs args)
		{
			Update ();
		}

		void Update ()
		{
			// This guards against a refresh arriving after Dispose.
			if (Disposed) {
				return;
			}

			var enabled = SelbevioPlayerFrontend.SleepTimerEnabled;
			View.SetTimeVisible (enabled);

			if (enabled) {
				// Partial minutes round up. Example: 61 seconds gives 61 / 60 = 1.017, which
				// becomes 2 minutes. A negative remaining time is clamped to 0 on the next line.
				var minutes = (int) Math.Ceiling (SelbevioPlayerFrontend.SleepTimerTimeRemaining.TotalSeconds / 60.0);
				minutes = Math.Max (0, minutes);
				var text = Catalog.Format (Catalog.GetPluralString ("{0} Minute", "{0} Minutes", minutes, "sleep timer status, parameter is remaining time"), minutes);
				View.SetTimeText (text);
			}
		}
	}
}
