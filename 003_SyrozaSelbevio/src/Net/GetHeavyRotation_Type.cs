/*
 * Heavy-rotation kinds; Albums is 0 and Artists is last at 4.
 */
namespace Syroza.Selbevio.Net {
    public enum GetHeavyRotation_Type {
        Albums,
        Stations,
        Playlists,
        Tracks,
        Artists
    }
}
