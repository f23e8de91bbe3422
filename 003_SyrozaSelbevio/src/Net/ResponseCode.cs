/*
 * Service response codes with explicit values; Undefined is -1, so default(ResponseCode) is 0,
 * which names no member.
 */
namespace Syroza.Selbevio.Net
{
    public enum ResponseCode {
        Undefined = -1,
        HighAdDebt = 484,
        EmailAlreadyRegistered = 488,
        InvalidEmail = 496,
        InvalidDeviceId = 499,
        PlaylistSomeDuplicates = 392,
        PlaylistAllDuplicates = 391,
    }
}
