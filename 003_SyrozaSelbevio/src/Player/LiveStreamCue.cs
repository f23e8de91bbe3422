/*
 * Plain data holder for one live stream cue: song details, cue start time, duration and display
 * flag, cue type, and ad URLs for non-song cues. There is no logic; every member is a settable
 * auto-property.
 */
namespace Syroza.Selbevio.Player
{
	public class LiveStreamCue
	{
		public	string 				Artist { get; set; }
		public	string				Track { get; set; }
		public	string				Album { get; set; }
		public	string				ISRC { get; set; }
		public	string				RoviId { get; set; }
		public	long				CueTimeStart { get; set; }
		
		public	bool				CueDisplay { get; set; }
		public	string				ProgramId { get; set; }
		public	string				TrackId { get; set; }
		public	int					CueTimeDuration { get; set; }
		public	string				TrackCoverUrl { get; set; }
		public	LiveStreamCueType	CueType { get; set; }
		
		/* non-song control cue options */
		public	string				VastUrl { get; set; }
		public	string				IFrameResource { get; set; }
		public	string				VastAdImageUrl { get; set; }
	}
}
