/*
 * Adds a ToInt extension that casts an AutomotiveNavigationSection value straight to its int
 * value.
 */
using Hyena.Json;

using Syroza.Data;
using Syroza.Selbevio;
using Syroza.Selbevio.Localization;

public static class AutomotiveNavigationSectionExtensions
{
    public static int ToInt (this Syroza.Selbevio.Data.AutomotiveNavigationSection section)
    {
        return (int) section;
    }
}
