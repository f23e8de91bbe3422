namespace Syroza.Selbevio.Player {
	public static class PlayerStatusExtensions {
		/// <summary>
		/// Buffering and contacting count as playing, so callers keep the session alive while the
		/// platform player reloads.
		/// </summary>
		public static bool IsPlaying (this PlayerStatus status)
		{
			// The InternalPlayer is reporting the status of the OS media player, which
			// the same object across track loads, etc., so we have to say it is playing.
			return status == PlayerStatus.Playing || IsBuffering (status);
		}

		public static bool IsBuffering (this PlayerStatus status)
		{
			return status == PlayerStatus.BufferingStarted ||
				status == PlayerStatus.BufferingStopped ||
				status == PlayerStatus.Contacting;
		}
	}
}
