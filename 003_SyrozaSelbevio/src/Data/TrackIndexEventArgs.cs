using System;

namespace Syroza.Selbevio.Data
{
	/// <summary>
	/// The index of the chosen track within its source.
	/// </summary>
	public class TrackIndexEventArgs : EventArgs
	{
		public TrackIndexEventArgs (int trackIndex)
		{
			TrackIndex = trackIndex;
		}

		public int TrackIndex { get; private set; }
	}
}
