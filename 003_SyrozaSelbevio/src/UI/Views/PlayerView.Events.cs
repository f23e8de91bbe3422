/*
 * Two event-argument types, each carrying one flag fixed at construction.
 */
using System;
using Syroza.Selbevio.Data;
using Syroza.Selbevio.UI.Presenters;

namespace Syroza.Selbevio.UI.Views
{
	public class PlayerOpenedEventArgs : EventArgs
	{
		public PlayerOpenedEventArgs (bool isStartingPlayback)
		{
			IsStartingPlayback = isStartingPlayback;
		}

		public bool IsStartingPlayback { get; private set; }
	}

	public class PlayerCreatedEventArgs : EventArgs
	{
		/// <summary>
		/// The constructor's favorite argument becomes ShouldSetTrackFavorite.
		/// </summary>
		public PlayerCreatedEventArgs (bool favorite)
		{
			ShouldSetTrackFavorite = favorite;
		}

		public bool ShouldSetTrackFavorite { get; private set; }
	}
}
