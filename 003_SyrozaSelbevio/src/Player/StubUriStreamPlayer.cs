/*
 * Implements IUriStreamPlayer without any playback: both times stay zero, IsPlaying is always
 * false, playing and pausing do nothing, and none of its events is raised.
 */
using System;

namespace Syroza.Selbevio.Player
{
	public class StubUriStreamPlayer : IUriStreamPlayer
	{
		public StubUriStreamPlayer ()
		{
		}

		public TimeSpan Duration
		{
			get
			{
				return TimeSpan.Zero;
			}
		}

		public TimeSpan Position
		{
			get
			{
				return TimeSpan.Zero;
			}
		}

		public event EventHandler PlaybackCompleted;

		public event EventHandler<UriStreamPlayerFailedEventArgs> PlaybackFailed;

		public event EventHandler PositionChanged;

		public void PlayFromUri (Uri uri)
		{
		}

		public void Play ()
		{
		}

		public void Pause ()
		{
		}

		public bool IsPlaying
		{
			get { return false; }
		}

		public event EventHandler StatusChanged;
	}
}
