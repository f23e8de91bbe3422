/*
 * Audio information contract: an AudioInfoDetail kind plus a text description.
 */
namespace Syroza.Selbevio.Player
{
    public interface IAudioInfo
    {
        AudioInfoDetail Detail { get; }

        string Description { get; }
    }
}
