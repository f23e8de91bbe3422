/*
 * Maintenance mode kinds; None is 0 and the default.
 */
namespace Syroza.Selbevio.Net {
    public enum MaintenanceModeType {
        None,
        Scheduled,
        Unscheduled
    }
}
