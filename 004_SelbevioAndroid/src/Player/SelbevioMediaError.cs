/*
 * Wraps a MediaPlayer error and its extra code as an IAudioError whose description records both
 * values, which never asks to stop playback, and which reports its detail as unknown.
 */
using Android.Media;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
	internal class SelbevioMediaError : IAudioError
	{
	    public SelbevioMediaError(MediaError error, int what)
	    {
			this.Description = string.Format ("SelbevioMediaError: What={0}, Error={1}", what, error);
			this.StopPlayback = false;
			this.Info = TrackPlaybackInfoError.Unknown;
	    }    

		public string Description { get; private set; }

		public bool StopPlayback { get; private set; }

		public TrackPlaybackInfoError Info { get; private set; }		
	}
}
