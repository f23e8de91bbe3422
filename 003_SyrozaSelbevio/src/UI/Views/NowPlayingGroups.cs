/*
 * Now-playing sections in order: current source 0, queue 1, station 2.
 */
namespace Syroza.Selbevio.UI.Views
{
  public enum NowPlayingGroups
  {
    CurrentSource = 0,
    Queue = 1,
    Station = 2
  };
}
