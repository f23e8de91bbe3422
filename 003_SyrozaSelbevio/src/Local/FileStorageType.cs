/*
 * Where files are kept: Internal is 0 and the default, External is 1.
 */
namespace Syroza.Selbevio.Local
{
    public enum FileStorageType
    {
        Internal,
        External,
    }
}
