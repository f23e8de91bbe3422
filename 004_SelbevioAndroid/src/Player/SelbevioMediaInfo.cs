using Android.Media;
using Syroza.Selbevio.Player;

namespace Selbevio.Android.Player
{
	// http://developer.android.com/reference/android/media/MediaPlayer.OnInfoListener.html
	// BUFFERING_START: The player was stalled due to insufficient data to continue playback. Playback will be paused until the buffer has been replenished.
	// BUFFERING_END: The player was resumed after being stalled due to insufficient data to continue playback. Playback has been resumed.
	internal class SelbevioMediaInfo : IAudioInfo
	{
	    /// <summary>
	    /// Only buffering start and end are told apart; every other info code becomes Unknown with
	    /// the raw values kept in Description.
	    /// </summary>
	    public SelbevioMediaInfo(MediaInfo what, int extra)
	    {
			this.Description = string.Format ("SelbevioMediaInfo: What={0}, Extra={1}", what, extra);

			switch (what)
			{
			case MediaInfo.BufferingStart:
				this.Detail = AudioInfoDetail.BufferingStart;
				break;
			case MediaInfo.BufferingEnd:
				this.Detail = AudioInfoDetail.BufferingEnd;
				break;
			default:
				this.Detail = AudioInfoDetail.None;
				break;
			}
	    }

		public string Description { get; private set; }

		public AudioInfoDetail Detail { get; private set; }    
	}
}
