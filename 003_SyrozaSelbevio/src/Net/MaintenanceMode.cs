using System;
using System.Globalization;

using Hyena.Net;

namespace Syroza.Selbevio.Net
{
    /// <summary>
    /// The service's maintenance state as its last reply told it. Equal values compare equal, so
    /// a repeated state raises no change.
    /// </summary>
    public sealed record MaintenanceMode (MaintenanceModeType Type, DateTime ExpectedCompletion)
    {
        // A reply during maintenance carries the mode ("scheduled" or "unscheduled") and, when
        // known, the UTC time the service is expected back.
        const string ModeHeader = "X-Maintenance-Mode";
        const string ExpectedCompletionHeader = "X-Maintenance-Expected-Completion";

        public static readonly MaintenanceMode Empty = new MaintenanceMode (MaintenanceModeType.None, DateTime.MinValue);

        public static MaintenanceMode Reset ()
        {
            return Empty;
        }

        /// <summary>
        /// No reply, or one without the mode header, means no maintenance.
        /// </summary>
        public static MaintenanceMode FromResponse (IHttpWebResponse response)
        {
            MaintenanceModeType type;
            if (response == null || !Enum.TryParse (response.Headers [ModeHeader], true, out type)) {
                return Empty;
            }
            DateTime expected_completion;
            DateTime.TryParse (response.Headers [ExpectedCompletionHeader], CultureInfo.InvariantCulture,
                               DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out expected_completion);
            return new MaintenanceMode (type, expected_completion);
        }
    }
}
