/*
 * Live radio stream kinds; None is 0 and means no live stream.
 */
namespace Syroza.Selbevio.Data
{
    public enum LiveRadioStreamType
    {
        None,
        Triton,
    }
}
