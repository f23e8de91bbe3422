/*
 * Mobile carriers, each tagged with a MappedValue string; Unknown is 0 and the default.
 */
using Hyena;

namespace Syroza.Selbevio.MobileCarrier
{
    public enum MobileCarrierType {
        [MappedValue("UNKNOWN")]
        Unknown,
        [MappedValue("")]
        None,
        [MappedValue("TELUS")]
        Telus,
        [MappedValue("AT&T")]
        Att,
        [MappedValue("T-MOBILE")]
        TMobile,
        [MappedValue("KOODO")]
        Koodo,
        [MappedValue("VERIZON")]
        Verizon,
        [MappedValue("SPRINT")]
        Sprint
    }
    
    /// <summary>
    /// Holds a string constant for Telus; being const, its value is compiled into each caller.
    /// </summary>
    public static class MobileCarrierMccs
    {
        public const string Telus = "302";
    }
}
