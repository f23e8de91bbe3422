/*
 * Source of the current UTC time behind an interface.
 */
namespace Syroza.Selbevio {
    using System;

    public interface IClockService {
        DateTime UtcNow { get; }
    }
}
