/*
 * Subscribes to the web service's MaintenanceModeChanged when constructed, and shows a dialog for
 * the current mode each time the event fires. The mode is read from the service, not from the
 * event arguments, and a mode of None shows nothing.
 */
using System;

using Syroza.Selbevio.UI;

namespace Syroza.Selbevio.Net.Secret
{
    /// <summary>
    /// Tells the user when the service goes into maintenance, and until when for scheduled
    /// maintenance that has a completion time.
    /// </summary>
    public class MaintenanceModeMonitor
    {
        public MaintenanceModeMonitor ()
        {
            SelbevioServices.WebService.MaintenanceModeChanged += HandleMaintenanceModeChanged;
        }

        void HandleMaintenanceModeChanged (object sender, EventArgs args)
        {
            var mode = SelbevioServices.WebService.MaintenanceMode;
            if (mode.Type == MaintenanceModeType.Scheduled) {
                var until = mode.ExpectedCompletion.ToLocalTime ();
                // DateTime.MinValue marks an unknown completion time, so the dialog then shows
                // only its title. Otherwise the UTC time is shown as a local date and time.
                DialogManager.Show (Vernacular.Catalog.GetString ("Scheduled Maintenance"), mode.ExpectedCompletion == DateTime.MinValue ? null :
                    Vernacular.Catalog.Format (Vernacular.Catalog.GetString ("[product_name] will be unavailable until {0} at {1}."),
                        until.ToShortDateString (), until.ToShortTimeString ()));
            } else if (mode.Type == MaintenanceModeType.Unscheduled) {
                DialogManager.Show (Vernacular.Catalog.GetString ("Temporarily Unavailable"));
            }
        }
    }
}
