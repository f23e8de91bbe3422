/*
 * Audio info kinds: None is 0, then buffering start and end.
 */
namespace Syroza.Selbevio.Player
{
    public enum AudioInfoDetail
    {
        None,
        BufferingStart,
        BufferingEnd,
    }
}
