/*
 * Gender options; Unspecified is 0, so it is the default value.
 */
namespace Syroza.Selbevio.Data {
    public enum Gender {
        Unspecified,
        Male,
        Female,
        PreferNotToSay,
    }
}
